<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns="http://schemas.microsoft.com/winfx/2006/xaml/presentation">
  <xsl:output method="xml" indent="yes" omit-xml-declaration="yes" />

  <!-- TestScript/Skill/TestItem/Question: the answer sheet, the right answers numbered as on the question sheet. -->
  <xsl:template match="/TestScript">
    <FlowDocument FontFamily="Verdana" FontSize="14" PagePadding="48">
      <Paragraph Background="Red" Foreground="White" FontSize="24"><Span><Run>Prüfung <xsl:value-of select="@DisplayTitle" />: Lösungen</Run></Span></Paragraph>
      <xsl:for-each select="Skill">
        <Paragraph FontSize="18" FontWeight="Bold"><xsl:value-of select="@DisplayTitle" /></Paragraph>
        <xsl:for-each select="TestItem/Question">
          <Paragraph FontWeight="Bold" Margin="0,12,0,4"><xsl:number level="any" count="Question" />. <xsl:value-of select="Text" /></Paragraph>
          <xsl:for-each select="Answer[not(@IsCorrect = 'False')]">
            <Paragraph Margin="24,0,0,4">✓ <xsl:value-of select="." /></Paragraph>
          </xsl:for-each>
        </xsl:for-each>
      </xsl:for-each>
    </FlowDocument>
  </xsl:template>
</xsl:stylesheet>

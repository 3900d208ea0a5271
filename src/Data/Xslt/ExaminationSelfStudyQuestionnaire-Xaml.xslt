<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns="http://schemas.microsoft.com/winfx/2006/xaml/presentation">
  <xsl:include href="Styles-Xaml.xslt" />
  <xsl:output method="xml" indent="yes" omit-xml-declaration="yes" />

  <!-- SkillQuestionnaire@SkillTitle/TestItem/Question{Text, Answer}: the questions of a skill to answer alone, the solutions after them. -->
  <xsl:template match="/SkillQuestionnaire">
    <FlowDocument FontFamily="Verdana" FontSize="14" PagePadding="48">
      <xsl:call-template name="Styles" />
      <xsl:call-template name="HeadLine1">
        <xsl:with-param name="theTitle" select="concat('Selbsttest: ', @SkillTitle)" />
      </xsl:call-template>
      <xsl:for-each select="TestItem/Question">
        <Paragraph FontWeight="Bold" Margin="0,12,0,4"><xsl:number level="any" count="Question" />. <xsl:value-of select="Text" /></Paragraph>
        <xsl:for-each select="Answer">
          <Paragraph Margin="24,0,0,4">
            <xsl:choose>
              <xsl:when test="../../@Type = 'Choise'">☐ <xsl:value-of select="." /></xsl:when>
              <xsl:otherwise>________________________________________</xsl:otherwise>
            </xsl:choose>
          </Paragraph>
        </xsl:for-each>
      </xsl:for-each>
      <Paragraph FontSize="18" FontWeight="Bold" Margin="0,24,0,4">Lösungen</Paragraph>
      <xsl:for-each select="TestItem/Question">
        <Paragraph Margin="0,4,0,0"><xsl:number level="any" count="Question" />. <xsl:for-each select="Answer[not(@IsCorrect = 'False')]"><xsl:if test="position() &gt; 1">; </xsl:if><xsl:value-of select="." /></xsl:for-each></Paragraph>
      </xsl:for-each>
    </FlowDocument>
  </xsl:template>
</xsl:stylesheet>

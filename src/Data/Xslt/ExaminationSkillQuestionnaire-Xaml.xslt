<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns="http://schemas.microsoft.com/winfx/2006/xaml/presentation">
  <xsl:include href="Styles-Xaml.xslt" />
  <xsl:output method="xml" indent="yes" omit-xml-declaration="yes" />

  <!-- SkillQuestionnaire@SkillTitle/TestItem/Question{Text, Answer}: every test item of a skill with its right answers. -->
  <xsl:template match="/SkillQuestionnaire">
    <FlowDocument FontFamily="Verdana" FontSize="14" PagePadding="48">
      <xsl:call-template name="Styles" />
      <xsl:call-template name="HeadLine1">
        <xsl:with-param name="theTitle" select="concat('Fragenkatalog: ', @SkillTitle)" />
      </xsl:call-template>
      <xsl:for-each select="TestItem">
        <Paragraph Foreground="Gray" Margin="0,12,0,0">Frage <xsl:value-of select="@Id" />, <xsl:value-of select="@Category" /></Paragraph>
        <xsl:for-each select="Question">
          <Paragraph FontWeight="Bold" Margin="0,0,0,4"><xsl:value-of select="Text" /> (<xsl:value-of select="@TargetValue" /> Punkte)</Paragraph>
          <xsl:for-each select="Answer">
            <Paragraph Margin="24,0,0,4">
              <xsl:choose>
                <xsl:when test="@IsCorrect = 'False'">☐ </xsl:when>
                <xsl:otherwise>✓ </xsl:otherwise>
              </xsl:choose>
              <xsl:value-of select="." />
            </Paragraph>
          </xsl:for-each>
        </xsl:for-each>
      </xsl:for-each>
    </FlowDocument>
  </xsl:template>
</xsl:stylesheet>

<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns="http://schemas.microsoft.com/winfx/2006/xaml/presentation">
  <xsl:include href="Styles-Xaml.xslt" />
  <xsl:output method="xml" indent="yes" omit-xml-declaration="yes" />

  <!-- TestItem{Question/Text, Question/Answer, Usage/Test}: the page of one test item with its data and the tests using it. -->
  <xsl:template match="/TestItem">
    <FlowDocument FontFamily="Verdana" FontSize="14" PagePadding="48">
      <xsl:call-template name="Styles" />
      <xsl:call-template name="HeadLine1">
        <xsl:with-param name="theTitle" select="concat('Prüfungsfrage ', @Id)" />
      </xsl:call-template>
      <Paragraph Foreground="Gray"><xsl:value-of select="@SkillTitle" />, <xsl:value-of select="@Category" />; Stichworte: <xsl:value-of select="@KeyWords" />; Version <xsl:value-of select="@Version" />, <xsl:value-of select="@Author" /></Paragraph>
      <xsl:for-each select="Question">
        <Paragraph FontWeight="Bold" Margin="0,12,0,4"><xsl:value-of select="Text" /> (<xsl:value-of select="@TargetValue" /> Punkte)</Paragraph>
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
      <Paragraph FontWeight="Bold" Margin="0,12,0,4">Verwendet in</Paragraph>
      <xsl:for-each select="Usage/Test">
        <Paragraph Margin="24,0,0,4"><xsl:value-of select="." /></Paragraph>
      </xsl:for-each>
      <xsl:if test="not(Usage)">
        <Paragraph Margin="24,0,0,4">keinem Test</Paragraph>
      </xsl:if>
    </FlowDocument>
  </xsl:template>
</xsl:stylesheet>

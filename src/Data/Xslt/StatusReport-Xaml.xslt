<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns="http://schemas.microsoft.com/winfx/2006/xaml/presentation">
  <xsl:output method="xml" indent="yes" omit-xml-declaration="yes" />

  <!-- StatusReport/Item{Text, ForegroundColor, FontSize, FontWeight[, BackgroundColor]}: one paragraph a progress line. -->
  <xsl:template match="/StatusReport">
    <FlowDocument FontFamily="Verdana" PagePadding="24">
      <xsl:for-each select="Item">
        <Paragraph Margin="0" Foreground="{ForegroundColor}" FontSize="{FontSize}" FontWeight="{FontWeight}">
          <xsl:if test="BackgroundColor">
            <xsl:attribute name="Background"><xsl:value-of select="BackgroundColor" /></xsl:attribute>
          </xsl:if>
          <xsl:value-of select="Text" />
        </Paragraph>
      </xsl:for-each>
    </FlowDocument>
  </xsl:template>
</xsl:stylesheet>

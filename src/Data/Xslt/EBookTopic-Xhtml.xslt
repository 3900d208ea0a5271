<?xml version="1.0" encoding="utf-8"?>
<!-- Themenseite des eBooks: Topic[@DisplayTitle] mit der Buchseite (Section), deren Verweise auf "<UniformArtefactIdentifier>.html" zeigen. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns="http://www.w3.org/1999/xhtml" xmlns:wpf="http://schemas.microsoft.com/winfx/2006/xaml/presentation" exclude-result-prefixes="wpf">
  <xsl:output method="xml" encoding="utf-8" />

  <xsl:template match="/Topic">
    <html xml:lang="de">
      <head>
        <title><xsl:value-of select="@DisplayTitle" /></title>
      </head>
      <body>
        <xsl:apply-templates select="wpf:Section" />
      </body>
    </html>
  </xsl:template>

  <xsl:template match="wpf:Paragraph"><p><xsl:apply-templates /></p></xsl:template>
  <xsl:template match="wpf:Paragraph[contains(@Tag, '.')]"><p><a href="{@Tag}"><xsl:apply-templates /></a></p></xsl:template>
  <xsl:template match="wpf:Span[contains(@Tag, '.')]"><a href="{@Tag}"><xsl:apply-templates /></a></xsl:template>
  <xsl:template match="wpf:List"><ul><xsl:apply-templates /></ul></xsl:template>
  <xsl:template match="wpf:ListItem"><li><xsl:apply-templates /></li></xsl:template>
  <xsl:template match="wpf:LineBreak"><br /></xsl:template>
  <xsl:template match="wpf:Table"><table><xsl:apply-templates select=".//wpf:TableRow" /></table></xsl:template>
  <xsl:template match="wpf:TableRow"><tr><xsl:apply-templates /></tr></xsl:template>
  <xsl:template match="wpf:TableCell"><td><xsl:apply-templates /></td></xsl:template>
</xsl:stylesheet>

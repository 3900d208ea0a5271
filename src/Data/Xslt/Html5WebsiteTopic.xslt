<?xml version="1.0" encoding="utf-8"?>
<!-- Thema der HTML5-Website: Topic[@DisplayTitle] mit der Buchseite (Section), deren Verweise auf "<UniformArtefactIdentifier>.html" zeigen. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns:wpf="http://schemas.microsoft.com/winfx/2006/xaml/presentation" exclude-result-prefixes="wpf">
  <xsl:output method="html" encoding="utf-8" />

  <xsl:template match="/Topic">
    <xsl:text disable-output-escaping="yes">&lt;!DOCTYPE html&gt;</xsl:text>
    <html lang="de">
      <head>
        <title><xsl:value-of select="@DisplayTitle" /></title>
      </head>
      <body>
        <nav><a href="index.html">Inhalt</a> | <a href="ControlPanel.html">Übersicht</a></nav>
        <article>
          <xsl:apply-templates select="wpf:Section" />
        </article>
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

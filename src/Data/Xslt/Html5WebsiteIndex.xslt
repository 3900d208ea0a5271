<?xml version="1.0" encoding="utf-8"?>
<!-- Inhalt der HTML5-Website aus dem Dokumentenbaum: Kapitel und Abschnitte mit ihren markierten Themen (Topic[@IsSelected='True']). -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8" />

  <xsl:template match="/Documents">
    <xsl:text disable-output-escaping="yes">&lt;!DOCTYPE html&gt;</xsl:text>
    <html lang="de">
      <head>
        <title>Inhalt</title>
      </head>
      <body>
        <h1>Inhalt</h1>
        <xsl:for-each select="Chapter[.//Topic[@IsSelected='True']]">
          <h2><xsl:value-of select="@DisplayTitle" /></h2>
          <xsl:for-each select="Section[Topic[@IsSelected='True']]">
            <h3><xsl:value-of select="@DisplayTitle" /></h3>
            <ul>
              <xsl:for-each select="Topic[@IsSelected='True']">
                <li><a href="{@UniformArtefactIdentifier}.html"><xsl:value-of select="@DisplayTitle" /></a></li>
              </xsl:for-each>
            </ul>
          </xsl:for-each>
        </xsl:for-each>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>

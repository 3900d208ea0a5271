<?xml version="1.0" encoding="utf-8"?>
<!-- Übersicht der HTML5-Website aus dem Dokumentenbaum: je Kapitel eine aufklappbare Liste seiner markierten Themen. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8" />

  <xsl:template match="/Documents">
    <xsl:text disable-output-escaping="yes">&lt;!DOCTYPE html&gt;</xsl:text>
    <html lang="de">
      <head>
        <title>Übersicht</title>
      </head>
      <body>
        <nav>
          <a href="index.html">Inhalt</a>
          <xsl:for-each select="Chapter[.//Topic[@IsSelected='True']]">
            <details>
              <summary><xsl:value-of select="@DisplayTitle" /></summary>
              <xsl:for-each select=".//Topic[@IsSelected='True']">
                <p><a href="{@UniformArtefactIdentifier}.html"><xsl:value-of select="@DisplayTitle" /></a></p>
              </xsl:for-each>
            </details>
          </xsl:for-each>
        </nav>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>

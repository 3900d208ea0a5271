<?xml version="1.0" encoding="utf-8"?>
<!-- Kapitelseite des eBooks: Chapter[@ChapterTitle] aus dem Dokumentenbaum mit seinen markierten Themen. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns="http://www.w3.org/1999/xhtml">
  <xsl:output method="xml" encoding="utf-8" />

  <xsl:template match="/Chapter">
    <html xml:lang="de">
      <head>
        <title><xsl:value-of select="@ChapterTitle" /></title>
      </head>
      <body>
        <h1><xsl:value-of select="@ChapterTitle" /></h1>
        <ul>
          <xsl:for-each select=".//Topic[@IsSelected='True']">
            <li><a href="{@UniformArtefactIdentifier}.html"><xsl:value-of select="@DisplayTitle" /></a></li>
          </xsl:for-each>
        </ul>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>

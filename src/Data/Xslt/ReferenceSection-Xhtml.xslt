<?xml version="1.0" encoding="utf-8"?>
<!-- Literaturverzeichnis eines XHTML-Dokuments (ReferenceFactory): Quellen mit Nummer, dann weiterführende Literatur. -->
<xsl:stylesheet version="1.0"
                xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
                xmlns="http://www.w3.org/1999/xhtml">

  <xsl:output method="xml" omit-xml-declaration="yes" indent="no" />

  <xsl:template match="/References">
    <div class="Bibliography">
      <xsl:if test="NormalizedReference[@Type='Citation']">
        <h2><span>Quellen</span></h2>
        <xsl:apply-templates select="NormalizedReference[@Type='Citation']" />
      </xsl:if>
      <xsl:if test="NormalizedReference[@Type='FurtherReading']">
        <h2><span>Weiterführende Literatur</span></h2>
        <xsl:apply-templates select="NormalizedReference[@Type='FurtherReading']" />
      </xsl:if>
    </div>
  </xsl:template>

  <xsl:template match="NormalizedReference">
    <p class="Absatz">
      <xsl:if test="@Type='Citation'">
        <span><xsl:value-of select="concat(ReferenceDisplayLabel, ' ')" /></span>
      </xsl:if>
      <xsl:choose>
        <xsl:when test="string(ReferenceLink) != ''">
          <a class="UniformDocumentIdentifier" href="{ReferenceLink}"><span><xsl:value-of select="ReferenceDisplayTitle" /></span></a>
        </xsl:when>
        <xsl:otherwise>
          <span><xsl:value-of select="ReferenceDisplayTitle" /></span>
        </xsl:otherwise>
      </xsl:choose>
      <xsl:if test="string(ReferenceDetails) != ''">
        <span><xsl:value-of select="concat(' (', ReferenceDetails, ')')" /></span>
      </xsl:if>
    </p>
  </xsl:template>

</xsl:stylesheet>

<?xml version="1.0" encoding="utf-8"?>
<!-- The comments of the case studies (Fallbeispiel/Kommentar/Bemerkung). -->
<xsl:stylesheet version="1.0"
                xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
                xmlns="http://schemas.microsoft.com/winfx/2006/xaml/presentation">
  <xsl:import href="InformationList-Xaml.xslt" />

  <xsl:variable name="theTitle">Kommentare</xsl:variable>

  <xsl:template match="*" mode="Entries">
    <xsl:apply-templates select="Fallbeispiel/Kommentar/Bemerkung" mode="Entry" />
  </xsl:template>

</xsl:stylesheet>

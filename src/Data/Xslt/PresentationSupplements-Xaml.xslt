<?xml version="1.0" encoding="utf-8"?>
<!-- Präsentation eines Fallbeispiels, Folie Anmerkungen. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">

  <xsl:import href="Presentation-Xaml.xslt" />

  <xsl:variable name="thePart" select="'Anmerkungen'" />

</xsl:stylesheet>

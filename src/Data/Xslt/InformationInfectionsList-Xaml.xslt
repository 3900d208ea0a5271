<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0"
                xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
                xmlns="http://schemas.microsoft.com/winfx/2006/xaml/presentation">
  <xsl:import href="InformationList-Xaml.xslt" />

  <xsl:variable name="theTitle">Infektionen</xsl:variable>
  <xsl:variable name="theItemIdentifier">Information.List.Supplement-Infections::</xsl:variable>
  <xsl:variable name="theDetails"></xsl:variable>

</xsl:stylesheet>

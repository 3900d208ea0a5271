<?xml version="1.0" encoding="utf-8"?>
<!-- Disposition (Fallbeispiel, Training, Übung) als FlowDocument: die Darstellung des Fallbeispiels. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">

  <xsl:import href="ScreenplayStudy-Xaml.xslt" />

</xsl:stylesheet>

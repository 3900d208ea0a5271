<?xml version="1.0" encoding="utf-8"?>
<!-- Liste der Belastungsfaktoren (XmlXsltPair mit den Daten "StressFactors"), jeder mit Link auf sein Datenblatt. -->
<xsl:stylesheet version="1.0"
                xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
                xmlns="http://schemas.microsoft.com/winfx/2006/xaml/presentation"
                xmlns:x="http://schemas.microsoft.com/winfx/2006/xaml">

  <xsl:include href="Styles-Xaml.xslt" />

  <xsl:output method="xml" omit-xml-declaration="yes" indent="no" />

  <xsl:template match="/*">
    <FlowDocument FontFamily="Verdana" FontSize="14" PagePadding="48">
      <xsl:call-template name="Styles" />
      <Section>
        <xsl:call-template name="HeadLine1">
          <xsl:with-param name="theTitle" select="'Belastungsfaktoren'" />
        </xsl:call-template>
        <xsl:for-each select="StressFactor">
          <xsl:sort select="@Title" />
          <xsl:call-template name="LinkParagraph">
            <xsl:with-param name="theUniformDocumentIdentifier" select="concat('StressFactor::', @Title)" />
            <xsl:with-param name="theText" select="@Title" />
          </xsl:call-template>
        </xsl:for-each>
      </Section>
    </FlowDocument>
  </xsl:template>

</xsl:stylesheet>

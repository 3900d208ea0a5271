<?xml version="1.0" encoding="utf-8"?>
<!-- Datenblatt eines Notfallorts (MedicalRecordProvider.GetExtendedLocationByTitle): der Ort und die Drehbücher der Fallbeispiele dort. -->
<xsl:stylesheet version="1.0"
                xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
                xmlns="http://schemas.microsoft.com/winfx/2006/xaml/presentation"
                xmlns:x="http://schemas.microsoft.com/winfx/2006/xaml">

  <xsl:include href="Styles-Xaml.xslt" />

  <xsl:output method="xml" omit-xml-declaration="yes" indent="no" />

  <xsl:template match="/Notfallort">
    <FlowDocument FontFamily="Verdana" FontSize="14" PagePadding="48">
      <xsl:call-template name="Styles" />
      <Section>
        <xsl:call-template name="HeadLine1">
          <xsl:with-param name="theTitle" select="concat('Notfallort: ', @Titel)" />
        </xsl:call-template>
        <xsl:call-template name="HeadLine2">
          <xsl:with-param name="theTitle" select="'Fallbeispiele an diesem Ort'" />
        </xsl:call-template>
        <xsl:choose>
          <xsl:when test="Scripts/Script">
            <xsl:for-each select="Scripts/Script">
              <xsl:call-template name="LinkParagraph">
                <xsl:with-param name="theUniformDocumentIdentifier" select="@UniformDocumentIdentifier" />
                <xsl:with-param name="theText" select="concat('Drehbuch: ', @Title)" />
              </xsl:call-template>
            </xsl:for-each>
          </xsl:when>
          <xsl:otherwise>
            <xsl:call-template name="Text">
              <xsl:with-param name="theText" select="'keine'" />
            </xsl:call-template>
          </xsl:otherwise>
        </xsl:choose>
      </Section>
    </FlowDocument>
  </xsl:template>

</xsl:stylesheet>

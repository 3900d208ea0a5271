<?xml version="1.0" encoding="utf-8"?>
<!-- Datenblatt eines Belastungsfaktors (StressFactorsProvider). -->
<xsl:stylesheet version="1.0"
                xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
                xmlns="http://schemas.microsoft.com/winfx/2006/xaml/presentation"
                xmlns:x="http://schemas.microsoft.com/winfx/2006/xaml">

  <xsl:include href="Styles-Xaml.xslt" />

  <xsl:output method="xml" omit-xml-declaration="yes" indent="no" />

  <xsl:template match="/StressFactor">
    <FlowDocument FontFamily="Verdana" FontSize="14" PagePadding="48">
      <xsl:call-template name="Styles" />
      <Section>
        <xsl:call-template name="HeadLine1">
          <xsl:with-param name="theTitle" select="concat('Belastungsfaktor: ', @Title)" />
        </xsl:call-template>
        <xsl:call-template name="Text">
          <xsl:with-param name="theText" select="concat('Gruppe: ', substring-before(substring-after($theClasses, concat(';', Class, '=')), ';'))" />
        </xsl:call-template>
        <xsl:call-template name="Text">
          <xsl:with-param name="theText" select="concat('Priorität: ', @Priority)" />
        </xsl:call-template>
        <xsl:call-template name="HeadLine2">
          <xsl:with-param name="theTitle" select="'Anwendbar, wenn'" />
        </xsl:call-template>
        <xsl:choose>
          <xsl:when test="Conditions/Condition">
            <List MarkerStyle="Disc">
              <xsl:for-each select="Conditions/Condition">
                <ListItem><Paragraph><xsl:value-of select="." /></Paragraph></ListItem>
              </xsl:for-each>
            </List>
          </xsl:when>
          <xsl:otherwise>
            <xsl:call-template name="Text">
              <xsl:with-param name="theText" select="'bei jedem Fallbeispiel'" />
            </xsl:call-template>
          </xsl:otherwise>
        </xsl:choose>
      </Section>
    </FlowDocument>
  </xsl:template>

  <!-- Die Gruppen wie StressFactorsProvider.GetStressFactorGroupDisplayText. -->
  <xsl:variable name="theClasses">;Announcement=Meldung;Bystander=Mimen;Equipment=Ausrüstung;Location=Notfallort;MultipleEmergency=Verletzung/Erkrankung/Vergiftung;Patient=Patient;Weather=Wetter;</xsl:variable>

</xsl:stylesheet>

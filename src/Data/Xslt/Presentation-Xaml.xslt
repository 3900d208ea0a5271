<?xml version="1.0" encoding="utf-8"?>
<!-- Präsentation eines Fallbeispiels (Drehbuch, MedicalRecord): je Folie ein Teil des Drehbuchs, darunter die Links auf alle Folien
     (/Presentation/<Folie>, das Fenster zeigt die Folie). Die Folien-Stylesheets setzen thePart. -->
<xsl:stylesheet version="1.0"
                xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
                xmlns="http://schemas.microsoft.com/winfx/2006/xaml/presentation">

  <xsl:import href="ScreenplayStudy-Xaml.xslt" />

  <xsl:variable name="thePart" select="'Deckblatt'" />

  <xsl:template match="/">
    <FlowDocument FontFamily="Verdana" FontSize="14" PagePadding="48">
      <xsl:call-template name="Styles" />
      <xsl:apply-templates select="MedicalRecord" mode="Presentation" />
    </FlowDocument>
  </xsl:template>

  <xsl:template match="MedicalRecord" mode="Presentation">
    <xsl:variable name="thePatient" select="Actors/Actor[@Part = 'Patient']" />
    <Section>
      <xsl:call-template name="HeadLine1">
        <xsl:with-param name="theTitle" select="concat($thePart, ': ', SequenceSpecification/Study/Statement)" />
      </xsl:call-template>
      <xsl:choose>
        <xsl:when test="$thePart = 'Deckblatt'">
          <xsl:apply-templates select="SequenceSpecification/* | $thePatient/Specification/*" />
        </xsl:when>
        <xsl:when test="$thePart = 'Meldung'">
          <xsl:apply-templates select="Announcements/Announcement" />
        </xsl:when>
        <xsl:when test="$thePart = 'Situation'">
          <xsl:apply-templates select="Scene/*" />
        </xsl:when>
        <xsl:when test="$thePart = 'Befund'">
          <xsl:apply-templates select="$thePatient/Person | $thePatient/GarralioMan | $thePatient/Diagnostic" />
        </xsl:when>
        <xsl:when test="$thePart = 'Maßnahmen'">
          <xsl:apply-templates select="$thePatient/Treatment/*" />
        </xsl:when>
        <xsl:when test="$thePart = 'Anmerkungen'">
          <xsl:apply-templates select="$thePatient/Supplements/* | Comments" />
        </xsl:when>
        <xsl:when test="$thePart = 'Mimen'">
          <xsl:apply-templates select="$thePatient/Acting | Actors/Actor[@Part = 'Bystander']" />
        </xsl:when>
        <xsl:when test="$thePart = 'Material'">
          <xsl:apply-templates select="SequenceSummary/SequenceMaterial/*" />
        </xsl:when>
      </xsl:choose>
      <Paragraph Style="{{StaticResource Text}}" Margin="0,24,0,0">
        <xsl:call-template name="PresentationLink"><xsl:with-param name="theSlide" select="'Deckblatt'" /></xsl:call-template>
        <xsl:call-template name="PresentationLink"><xsl:with-param name="theSlide" select="'Meldung'" /></xsl:call-template>
        <xsl:call-template name="PresentationLink"><xsl:with-param name="theSlide" select="'Situation'" /></xsl:call-template>
        <xsl:call-template name="PresentationLink"><xsl:with-param name="theSlide" select="'Befund'" /></xsl:call-template>
        <xsl:call-template name="PresentationLink"><xsl:with-param name="theSlide" select="'Maßnahmen'" /></xsl:call-template>
        <xsl:call-template name="PresentationLink"><xsl:with-param name="theSlide" select="'Anmerkungen'" /></xsl:call-template>
        <xsl:call-template name="PresentationLink"><xsl:with-param name="theSlide" select="'Mimen'" /></xsl:call-template>
        <xsl:call-template name="PresentationLink"><xsl:with-param name="theSlide" select="'Material'" /></xsl:call-template>
      </Paragraph>
    </Section>
  </xsl:template>

  <!-- Die gezeigte Folie ohne Link, die anderen als Link /Presentation/<Folie>. -->
  <xsl:template name="PresentationLink">
    <xsl:param name="theSlide" />
    <xsl:choose>
      <xsl:when test="$theSlide = $thePart">
        <Span FontWeight="Bold"><xsl:value-of select="$theSlide" /></Span>
      </xsl:when>
      <xsl:otherwise>
        <xsl:call-template name="Link">
          <xsl:with-param name="theUniformDocumentIdentifier" select="concat('/Presentation/', $theSlide)" />
          <xsl:with-param name="theText" select="$theSlide" />
        </xsl:call-template>
      </xsl:otherwise>
    </xsl:choose>
    <xsl:if test="$theSlide != 'Material'">
      <Span xml:space="preserve"> | </Span>
    </xsl:if>
  </xsl:template>

</xsl:stylesheet>

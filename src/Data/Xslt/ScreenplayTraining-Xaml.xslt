<?xml version="1.0" encoding="utf-8"?>
<!-- Training (Drehbücher, Datenblätter) als FlowDocument: Titel, Qualifikation, Inhalt, der Platz der Hinweise (Section TrainingRemarks), die Sequenzen wie ein Fallbeispiel (ScreenplayStudy-Xaml.xslt) und die Übersicht. -->
<xsl:stylesheet version="1.0"
                xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
                xmlns="http://schemas.microsoft.com/winfx/2006/xaml/presentation"
                xmlns:x="http://schemas.microsoft.com/winfx/2006/xaml">

  <xsl:import href="ScreenplayStudy-Xaml.xslt" />

  <xsl:output method="xml" omit-xml-declaration="yes" indent="no" />

  <xsl:template match="/">
    <FlowDocument FontFamily="Verdana" FontSize="14" PagePadding="48">
      <xsl:call-template name="Styles" />
      <xsl:apply-templates select="Training/TrainingSpecification" />
      <xsl:apply-templates select="Training/MedicalRecords/MedicalRecord" />
      <xsl:apply-templates select="Training/TrainingSummary" />
    </FlowDocument>
  </xsl:template>

  <xsl:template match="TrainingSpecification">
    <Section>
      <xsl:call-template name="HeadLine1">
        <xsl:with-param name="theTitle" select="concat(TrainingType, ': ', TrainingTitle)" />
      </xsl:call-template>
      <xsl:if test="TrainingQualification">
        <xsl:call-template name="Text">
          <xsl:with-param name="theText" select="concat('Qualifikation: ', TrainingQualification)" />
        </xsl:call-template>
      </xsl:if>
      <xsl:call-template name="HeadLine2">
        <xsl:with-param name="theTitle" select="'Inhalt'" />
      </xsl:call-template>
      <xsl:for-each select="TableOfContent/TableOfContentEntry">
        <xsl:call-template name="Text">
          <xsl:with-param name="theText" select="." />
        </xsl:call-template>
      </xsl:for-each>
    </Section>
    <!-- Die Hinweise (InformationFileName) ersetzen den leeren Abschnitt TrainingRemarks. -->
    <xsl:if test="TrainingFiles">
      <xsl:call-template name="HeadLine2">
        <xsl:with-param name="theTitle" select="'Hinweise'" />
      </xsl:call-template>
      <Section Name="TrainingRemarks" />
    </xsl:if>
  </xsl:template>

  <xsl:template match="TrainingSummary">
    <Section BreakPageBefore="True">
      <xsl:call-template name="HeadLine1">
        <xsl:with-param name="theTitle" select="'Übersicht'" />
      </xsl:call-template>
      <xsl:apply-templates select="*" />
    </Section>
  </xsl:template>

  <xsl:template match="TrainingMaterial | TrainingActors | TrainingCoverage">
    <xsl:call-template name="HeadLine2">
      <xsl:with-param name="theTitle">
        <xsl:choose>
          <xsl:when test="self::TrainingMaterial">Material</xsl:when>
          <xsl:when test="self::TrainingActors">Mimen</xsl:when>
          <xsl:otherwise>Abdeckung</xsl:otherwise>
        </xsl:choose>
      </xsl:with-param>
    </xsl:call-template>
    <xsl:apply-templates select="*" />
  </xsl:template>

</xsl:stylesheet>

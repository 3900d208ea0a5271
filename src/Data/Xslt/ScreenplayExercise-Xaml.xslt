<?xml version="1.0" encoding="utf-8"?>
<!-- Übung (Drehbuch, Datenblätter) als FlowDocument: Titel, Qualifikation, Notfallort, Inhalt, der Platz der Hinweise (Section ExerciseRemarks), die Mimen wie ein Fallbeispiel (ScreenplayStudy-Xaml.xslt) und die Übersicht. -->
<xsl:stylesheet version="1.0"
                xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
                xmlns="http://schemas.microsoft.com/winfx/2006/xaml/presentation"
                xmlns:x="http://schemas.microsoft.com/winfx/2006/xaml">

  <xsl:import href="ScreenplayStudy-Xaml.xslt" />

  <xsl:output method="xml" omit-xml-declaration="yes" indent="no" />

  <xsl:template match="/">
    <FlowDocument FontFamily="Verdana" FontSize="14" PagePadding="48">
      <xsl:call-template name="Styles" />
      <xsl:apply-templates select="Exercise/ExerciseSpecification" />
      <xsl:apply-templates select="Exercise/MedicalRecords/MedicalRecord" />
      <xsl:apply-templates select="Exercise/ExerciseSummary" />
    </FlowDocument>
  </xsl:template>

  <xsl:template match="ExerciseSpecification">
    <Section>
      <xsl:call-template name="HeadLine1">
        <xsl:with-param name="theTitle" select="concat(ExerciseType, ': ', ExerciseTitle)" />
      </xsl:call-template>
      <xsl:if test="ExerciseQualification">
        <xsl:call-template name="Text">
          <xsl:with-param name="theText" select="concat('Qualifikation: ', ExerciseQualification)" />
        </xsl:call-template>
      </xsl:if>
      <xsl:if test="LocationScene">
        <xsl:call-template name="HeadLine2">
          <xsl:with-param name="theTitle" select="concat('Notfallort: ', LocationScene/@DisplayTitle)" />
        </xsl:call-template>
        <xsl:apply-templates select="LocationScene/Message" />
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
    <!-- Die Hinweise (InformationFileName) ersetzen den leeren Abschnitt ExerciseRemarks; die Datenblätter entfernen ihn samt Überschrift. -->
    <xsl:if test="ExerciseFiles">
      <xsl:call-template name="HeadLine2">
        <xsl:with-param name="theTitle" select="'Hinweise'" />
      </xsl:call-template>
      <Section Name="ExerciseRemarks" />
    </xsl:if>
  </xsl:template>

  <xsl:template match="ExerciseSummary">
    <Section BreakPageBefore="True">
      <xsl:call-template name="HeadLine1">
        <xsl:with-param name="theTitle" select="'Übersicht'" />
      </xsl:call-template>
      <xsl:apply-templates select="*" />
    </Section>
  </xsl:template>

  <xsl:template match="ExerciseMaterial | ExerciseActors | ExerciseCoverage">
    <xsl:call-template name="HeadLine2">
      <xsl:with-param name="theTitle">
        <xsl:choose>
          <xsl:when test="self::ExerciseMaterial">Material</xsl:when>
          <xsl:when test="self::ExerciseActors">Akteure</xsl:when>
          <xsl:otherwise>Abdeckung</xsl:otherwise>
        </xsl:choose>
      </xsl:with-param>
    </xsl:call-template>
    <xsl:apply-templates select="*" />
  </xsl:template>

  <!-- Der Notfallort einer Mime trägt den Anzeigetitel der Übung (DisplayTitle mit Zusatz), keinen Titel aus Notfallorte.xml: ohne Link. -->
  <xsl:template match="Scene/Location">
    <Paragraph Style="{{StaticResource HeadLine3}}">
      <Span><xsl:value-of select="concat('Notfallort: ', @Title)" /></Span>
    </Paragraph>
    <xsl:apply-templates select="*" />
  </xsl:template>

  <!-- Bilder des Notfallortes liegen bei der Übung (LocationSceneImageFilePath). -->
  <xsl:template match="Message[@LocationSceneImageFilePath]">
    <xsl:call-template name="Text">
      <xsl:with-param name="theText" select="." />
    </xsl:call-template>
    <BlockUIContainer>
      <Image Stretch="Uniform" MaxWidth="400" Source="{@LocationSceneImageFilePath}" />
    </BlockUIContainer>
  </xsl:template>

</xsl:stylesheet>

<?xml version="1.0" encoding="utf-8"?>
<!-- Übung (Drehbuch, Datenblätter) als FlowDocument: Titel, Qualifikation, Notfallort, Inhalt, der Platz der Hinweise (Section ExerciseRemarks), je Mime ein Abschnitt und die Übersicht. -->
<xsl:stylesheet version="1.0"
                xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
                xmlns="http://schemas.microsoft.com/winfx/2006/xaml/presentation"
                xmlns:x="http://schemas.microsoft.com/winfx/2006/xaml"
                xmlns:w="http://schemas.microsoft.com/winfx/2006/xaml/presentation"
                exclude-result-prefixes="w">

  <xsl:include href="Styles-Xaml.xslt" />

  <xsl:output method="xml" omit-xml-declaration="yes" indent="no" />

  <xsl:template match="/Exercise">
    <FlowDocument FontFamily="Verdana" FontSize="14" PagePadding="48">
      <xsl:call-template name="Styles" />
      <xsl:apply-templates select="ExerciseSpecification" />
      <xsl:apply-templates select="MedicalRecords/MedicalRecord" />
      <xsl:apply-templates select="ExerciseSummary" />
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
      <List MarkerStyle="None">
        <xsl:for-each select="TableOfContent/TableOfContentEntry">
          <ListItem><Paragraph Style="{{StaticResource Text}}"><xsl:value-of select="." /></Paragraph></ListItem>
        </xsl:for-each>
      </List>
    </Section>
    <!-- Die Hinweise (InformationFileName) ersetzen den leeren Abschnitt ExerciseRemarks; die Datenblätter entfernen ihn samt Überschrift. -->
    <xsl:if test="ExerciseFiles">
      <xsl:call-template name="HeadLine2">
        <xsl:with-param name="theTitle" select="'Hinweise'" />
      </xsl:call-template>
      <Section Name="ExerciseRemarks" />
    </xsl:if>
  </xsl:template>

  <xsl:template match="MedicalRecord">
    <Section BreakPageBefore="True">
      <xsl:call-template name="HeadLine1">
        <xsl:with-param name="theTitle" select="concat('Mime ', position(), ': ', SequenceSpecification/Study/Statement)" />
      </xsl:call-template>
      <xsl:apply-templates select="*" />
    </Section>
  </xsl:template>

  <xsl:template match="ExerciseSummary">
    <Section BreakPageBefore="True">
      <xsl:call-template name="HeadLine1">
        <xsl:with-param name="theTitle" select="'Übersicht'" />
      </xsl:call-template>
      <xsl:apply-templates select="*" />
    </Section>
  </xsl:template>

  <!-- Die Daten einer Sequenz: ein Element mit Title wird Überschrift, ein Text ohne Kindelemente Absatz, ein Verweis (Reference) Link; fertiges XAML (Zeichnungen) wird übernommen. -->
  <xsl:template match="*">
    <xsl:if test="@Title">
      <Paragraph Style="{{StaticResource HeadLine3}}"><xsl:value-of select="@Title" /></Paragraph>
    </xsl:if>
    <xsl:choose>
      <xsl:when test="not(*) and normalize-space(.) != '' and @Reference">
        <Paragraph Style="{{StaticResource Text}}">
          <xsl:call-template name="Link">
            <xsl:with-param name="theUniformDocumentIdentifier" select="@Reference" />
            <xsl:with-param name="theText" select="." />
          </xsl:call-template>
          <xsl:value-of select="@Postfix" />
        </Paragraph>
      </xsl:when>
      <xsl:when test="not(*) and normalize-space(.) != ''">
        <Paragraph Style="{{StaticResource Text}}"><xsl:value-of select="concat(., @Postfix)" /></Paragraph>
      </xsl:when>
      <xsl:otherwise>
        <xsl:apply-templates select="*" />
      </xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <!-- Bilder des Notfallortes liegen bei der Übung (LocationSceneImageFilePath). -->
  <xsl:template match="Message[@LocationSceneImageFilePath]">
    <Paragraph Style="{{StaticResource Text}}"><xsl:value-of select="." /></Paragraph>
    <BlockUIContainer>
      <Image Stretch="Uniform" MaxWidth="400" Source="{@LocationSceneImageFilePath}" />
    </BlockUIContainer>
  </xsl:template>

  <xsl:template match="w:*">
    <BlockUIContainer><xsl:copy-of select="." /></BlockUIContainer>
  </xsl:template>

</xsl:stylesheet>

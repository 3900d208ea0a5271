<?xml version="1.0" encoding="utf-8"?>
<!-- Training (Drehbücher, Datenblätter) als FlowDocument: Titel, Qualifikation, Inhalt, der Platz der Hinweise (Section TrainingRemarks), je Sequenz ein Abschnitt und die Übersicht. -->
<xsl:stylesheet version="1.0"
                xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
                xmlns="http://schemas.microsoft.com/winfx/2006/xaml/presentation"
                xmlns:x="http://schemas.microsoft.com/winfx/2006/xaml"
                xmlns:w="http://schemas.microsoft.com/winfx/2006/xaml/presentation"
                exclude-result-prefixes="w">

  <xsl:include href="Styles-Xaml.xslt" />

  <xsl:output method="xml" omit-xml-declaration="yes" indent="no" />

  <xsl:template match="/Training">
    <FlowDocument FontFamily="Verdana" FontSize="14" PagePadding="48">
      <xsl:call-template name="Styles" />
      <xsl:apply-templates select="TrainingSpecification" />
      <xsl:apply-templates select="MedicalRecords/MedicalRecord" />
      <xsl:apply-templates select="TrainingSummary" />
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
      <List MarkerStyle="None">
        <xsl:for-each select="TableOfContent/TableOfContentEntry">
          <ListItem><Paragraph Style="{{StaticResource Text}}"><xsl:value-of select="." /></Paragraph></ListItem>
        </xsl:for-each>
      </List>
    </Section>
    <!-- Die Hinweise (InformationFileName) ersetzen den leeren Abschnitt TrainingRemarks. -->
    <xsl:if test="TrainingFiles">
      <xsl:call-template name="HeadLine2">
        <xsl:with-param name="theTitle" select="'Hinweise'" />
      </xsl:call-template>
      <Section Name="TrainingRemarks" />
    </xsl:if>
  </xsl:template>

  <xsl:template match="MedicalRecord">
    <Section BreakPageBefore="True">
      <xsl:call-template name="HeadLine1">
        <xsl:with-param name="theTitle" select="concat('Sequenz ', position(), ': ', SequenceSpecification/Study/Statement)" />
      </xsl:call-template>
      <xsl:apply-templates select="*" />
    </Section>
  </xsl:template>

  <xsl:template match="TrainingSummary">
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

  <xsl:template match="w:*">
    <BlockUIContainer><xsl:copy-of select="." /></BlockUIContainer>
  </xsl:template>

</xsl:stylesheet>

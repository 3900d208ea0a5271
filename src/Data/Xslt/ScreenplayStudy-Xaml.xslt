<?xml version="1.0" encoding="utf-8"?>
<!-- Fallbeispiel (Drehbuch, Datenblatt; eingebunden auch Disposition und Versorgungsplan) als FlowDocument: je MedicalRecord ein Abschnitt
     mit Vorgaben, Meldung, Situation vor Ort, den Mimen, Kommentaren, Übersicht und Historie. -->
<xsl:stylesheet version="1.0"
                xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
                xmlns="http://schemas.microsoft.com/winfx/2006/xaml/presentation"
                xmlns:x="http://schemas.microsoft.com/winfx/2006/xaml"
                xmlns:w="http://schemas.microsoft.com/winfx/2006/xaml/presentation"
                exclude-result-prefixes="w">

  <xsl:include href="Styles-Xaml.xslt" />

  <xsl:output method="xml" omit-xml-declaration="yes" indent="no" />

  <!-- Ein Fallbeispiel (MedicalRecord) oder die Sequenzen eines Trainings oder einer Übung. -->
  <xsl:template match="/">
    <FlowDocument FontFamily="Verdana" FontSize="14" PagePadding="48">
      <xsl:call-template name="Styles" />
      <xsl:apply-templates select="//MedicalRecord" />
    </FlowDocument>
  </xsl:template>

  <xsl:template match="MedicalRecord">
    <Section>
      <xsl:if test="position() > 1">
        <xsl:attribute name="BreakPageBefore">True</xsl:attribute>
      </xsl:if>
      <xsl:call-template name="HeadLine1">
        <xsl:with-param name="theTitle" select="concat(@Class, ': ', SequenceSpecification/Study/Statement)" />
      </xsl:call-template>
      <xsl:apply-templates select="Errors" />
      <xsl:apply-templates select="SequenceSpecification" />
      <xsl:apply-templates select="Announcements" />
      <xsl:apply-templates select="Scene" />
      <xsl:apply-templates select="Actors/Actor" />
      <xsl:apply-templates select="Comments" />
      <xsl:apply-templates select="SequenceSummary" />
      <xsl:apply-templates select="History" />
    </Section>
  </xsl:template>

  <!-- Abschnitte mit fester Überschrift. -->
  <xsl:template match="Errors | SequenceSpecification | Announcements | Scene | Comments | SequenceSummary | History | Actor">
    <xsl:call-template name="HeadLine2">
      <xsl:with-param name="theTitle">
        <xsl:call-template name="Heading" />
      </xsl:with-param>
    </xsl:call-template>
    <xsl:apply-templates select="*" />
  </xsl:template>

  <xsl:template match="Specification | Keywords | GarralioMan | Person | Acting | Diagnostic | Results | Findings | Treatment | Supplements | Material | Coverage | Remarks | Glossary | Abbreviations | AbcdeActions | SequenceCoverage | SequenceMaterial | LocationScene | LocationPatient">
    <Paragraph Style="{{StaticResource HeadLine3}}">
      <Span><xsl:call-template name="Heading" /></Span>
    </Paragraph>
    <xsl:apply-templates select="*" />
  </xsl:template>

  <xsl:template name="Heading">
    <xsl:choose>
      <xsl:when test="self::Errors">Fehler</xsl:when>
      <xsl:when test="self::SequenceSpecification">Vorgaben</xsl:when>
      <xsl:when test="self::Announcements">Meldung</xsl:when>
      <xsl:when test="self::Scene">Situation vor Ort</xsl:when>
      <xsl:when test="self::Comments">Kommentare</xsl:when>
      <xsl:when test="self::SequenceSummary">Übersicht</xsl:when>
      <xsl:when test="self::History">Historie</xsl:when>
      <xsl:when test="self::Actor[@Part = 'Patient']">Patient</xsl:when>
      <xsl:when test="self::Actor">
        <xsl:value-of select="concat('Statist: ', @Title)" />
      </xsl:when>
      <xsl:when test="self::Specification">Vorgaben zum Patienten</xsl:when>
      <xsl:when test="self::Keywords">Schlüsselwörter</xsl:when>
      <xsl:when test="self::GarralioMan">Verletzungen und Erkrankungen</xsl:when>
      <xsl:when test="self::Person">Person</xsl:when>
      <xsl:when test="self::Acting">Darstellung und Rolle</xsl:when>
      <xsl:when test="self::Diagnostic">Befund</xsl:when>
      <xsl:when test="self::Results">Vitalfunktionen</xsl:when>
      <xsl:when test="self::Findings">Befunde</xsl:when>
      <xsl:when test="self::Treatment">Versorgung</xsl:when>
      <xsl:when test="self::Supplements">Ergänzungen</xsl:when>
      <xsl:when test="self::Material">Material</xsl:when>
      <xsl:when test="self::Coverage">Abdeckung</xsl:when>
      <xsl:when test="self::Remarks">Anmerkungen</xsl:when>
      <xsl:when test="self::Glossary">Glossar</xsl:when>
      <xsl:when test="self::Abbreviations">Abkürzungen</xsl:when>
      <xsl:when test="self::AbcdeActions">ABCDE-Schema</xsl:when>
      <xsl:when test="self::SequenceCoverage">Abdeckung</xsl:when>
      <xsl:when test="self::SequenceMaterial">Material gesamt</xsl:when>
      <xsl:when test="self::LocationScene">Situation</xsl:when>
      <xsl:when test="self::LocationPatient">beim Patienten</xsl:when>
    </xsl:choose>
  </xsl:template>

  <!-- Eine Liste (Element mit Title und Aussagen). -->
  <xsl:template match="*[@Title][Statement]">
    <Paragraph Style="{{StaticResource Text}}" FontWeight="Bold">
      <Span><xsl:value-of select="@Title" /></Span>
    </Paragraph>
    <xsl:apply-templates select="*" />
  </xsl:template>

  <!-- Eine Aussage: Präfix, Wert (ein Verweis wird Link), Postfix; unauffällige Werte grau. -->
  <xsl:template match="Statement">
    <Paragraph Style="{{StaticResource Text}}" Margin="24,0,0,0">
      <xsl:if test="@ValueDecoration = 'Inconspicuous'">
        <xsl:attribute name="Foreground">Gray</xsl:attribute>
      </xsl:if>
      <xsl:if test="@Prefix">
        <Span xml:space="preserve"><xsl:value-of select="concat(@Prefix, ' ')" /></Span>
      </xsl:if>
      <xsl:choose>
        <xsl:when test="@Reference">
          <xsl:call-template name="Link">
            <xsl:with-param name="theUniformDocumentIdentifier">
              <xsl:call-template name="Reference" />
            </xsl:with-param>
            <xsl:with-param name="theText" select="." />
          </xsl:call-template>
        </xsl:when>
        <xsl:when test="parent::StressFactors and . != 'keine'">
          <xsl:call-template name="Link">
            <xsl:with-param name="theUniformDocumentIdentifier" select="concat('StressFactor::', .)" />
            <xsl:with-param name="theText" select="." />
          </xsl:call-template>
        </xsl:when>
        <xsl:otherwise>
          <Span><xsl:value-of select="." /></Span>
        </xsl:otherwise>
      </xsl:choose>
      <xsl:if test="@Postfix">
        <Span xml:space="preserve"><xsl:value-of select="concat(' ', normalize-space(@Postfix))" /></Span>
      </xsl:if>
      <xsl:if test="@Number">
        <Span xml:space="preserve"><xsl:value-of select="concat(' (', @Number, ')')" /></Span>
      </xsl:if>
      <xsl:if test="@mSTaRT">
        <Span xml:space="preserve"><xsl:value-of select="concat(' [mSTaRT: ', @mSTaRT, ']')" /></Span>
      </xsl:if>
    </Paragraph>
  </xsl:template>

  <!-- Ein Verweis ohne Dokumenttyp ist der Pfad eines XHTML-Dokuments. -->
  <xsl:template name="Reference">
    <xsl:choose>
      <xsl:when test="contains(@Reference, '::')">
        <xsl:value-of select="@Reference" />
      </xsl:when>
      <xsl:otherwise>
        <xsl:value-of select="concat('XhtmlFilePath::', @Reference)" />
      </xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <xsl:template match="Announcement">
    <Paragraph Style="{{StaticResource Text}}">
      <Span FontWeight="Bold" xml:space="preserve"><xsl:value-of select="concat(@Title, ': ')" /></Span>
      <Span><xsl:value-of select="Message" /></Span>
    </Paragraph>
  </xsl:template>

  <xsl:template match="Weather">
    <Paragraph Style="{{StaticResource HeadLine3}}"><Span>Wetter</Span></Paragraph>
    <xsl:apply-templates select="Drawing" />
  </xsl:template>

  <xsl:template match="Scene/Location">
    <Paragraph Style="{{StaticResource HeadLine3}}">
      <Span xml:space="preserve">Notfallort: </Span>
      <xsl:call-template name="Link">
        <xsl:with-param name="theUniformDocumentIdentifier" select="concat('Location::', @Title)" />
        <xsl:with-param name="theText" select="@Title" />
      </xsl:call-template>
    </Paragraph>
    <xsl:if test="@Einsatzart">
      <xsl:call-template name="Text">
        <xsl:with-param name="theText" select="concat('Einsatzart: ', @Einsatzart)" />
      </xsl:call-template>
    </xsl:if>
    <xsl:apply-templates select="*" />
  </xsl:template>

  <xsl:template match="Message">
    <Paragraph Style="{{StaticResource Text}}">
      <xsl:choose>
        <xsl:when test="@Reference">
          <xsl:call-template name="Link">
            <xsl:with-param name="theUniformDocumentIdentifier">
              <xsl:call-template name="Reference" />
            </xsl:with-param>
            <xsl:with-param name="theText" select="." />
          </xsl:call-template>
        </xsl:when>
        <xsl:otherwise>
          <Span><xsl:value-of select="." /></Span>
        </xsl:otherwise>
      </xsl:choose>
    </Paragraph>
  </xsl:template>

  <xsl:template match="BodyPart">
    <Paragraph Style="{{StaticResource Text}}" Margin="24,0,0,0">
      <Span><xsl:value-of select="concat(@Code, ' (', @Defect, ')')" /></Span>
    </Paragraph>
  </xsl:template>

  <xsl:template match="Position">
    <Paragraph Style="{{StaticResource Text}}" FontWeight="Bold"><Span>Lagerung</Span></Paragraph>
    <Paragraph Style="{{StaticResource Text}}" Margin="24,0,0,0">
      <xsl:call-template name="Link">
        <xsl:with-param name="theUniformDocumentIdentifier" select="concat('XhtmlFilePath::', Reference)" />
        <xsl:with-param name="theText" select="Title" />
      </xsl:call-template>
    </Paragraph>
    <xsl:apply-templates select="Drawing" />
  </xsl:template>

  <!-- Anmerkungen, Glossar und Abkürzungen: Titel und Text. -->
  <xsl:template match="Remark | Entry | Abbreviation">
    <Paragraph Style="{{StaticResource Text}}" Margin="24,0,0,0">
      <Span FontWeight="Bold" xml:space="preserve"><xsl:value-of select="concat(@Title, ': ')" /></Span>
      <Span><xsl:value-of select="normalize-space(Text)" /></Span>
    </Paragraph>
  </xsl:template>

  <xsl:template match="Donut">
    <Paragraph Style="{{StaticResource Text}}">
      <Span>
        <xsl:choose>
          <xsl:when test="@SurveyType = 'Primary'">Erstuntersuchung: </xsl:when>
          <xsl:otherwise>Zweituntersuchung: </xsl:otherwise>
        </xsl:choose>
        <xsl:value-of select="@SurveyState" />
      </Span>
    </Paragraph>
    <xsl:apply-templates select="Drawing" />
  </xsl:template>

  <xsl:template match="Mstart">
    <Paragraph Style="{{StaticResource Text}}" FontWeight="Bold">
      <Span><xsl:value-of select="concat('mSTaRT: ', @Status)" /></Span>
    </Paragraph>
    <xsl:if test="normalize-space(.) != ''">
      <xsl:call-template name="Text">
        <xsl:with-param name="theText" select="." />
      </xsl:call-template>
    </xsl:if>
  </xsl:template>

  <xsl:template match="Version">
    <xsl:call-template name="Text">
      <xsl:with-param name="theText" select="concat(Release, ' vom ', Date, ', ', Author, ': ', Remark)" />
    </xsl:call-template>
  </xsl:template>

  <!-- Fertige WPF-Zeichnungen (Körperfigur, Wetter, Lagerung, ABCDE) werden übernommen. -->
  <xsl:template match="Drawing">
    <BlockUIContainer>
      <Viewbox Height="140" HorizontalAlignment="Left">
        <xsl:copy-of select="w:*" />
      </Viewbox>
    </BlockUIContainer>
  </xsl:template>

  <!-- Sonst: ein Text wird Absatz, ein Element mit Kindern wird durchlaufen. -->
  <xsl:template match="*">
    <xsl:choose>
      <xsl:when test="not(*) and normalize-space(.) != ''">
        <xsl:call-template name="Text">
          <xsl:with-param name="theText" select="." />
        </xsl:call-template>
      </xsl:when>
      <xsl:otherwise>
        <xsl:apply-templates select="*" />
      </xsl:otherwise>
    </xsl:choose>
  </xsl:template>

</xsl:stylesheet>

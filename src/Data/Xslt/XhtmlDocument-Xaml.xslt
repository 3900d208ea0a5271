<?xml version="1.0" encoding="utf-8"?>
<!-- XHTML-Dokument (Texte, Arbeitstechniken, San-Training) als FlowDocument: der Titel aus head/title, dann der Inhalt von body. -->
<xsl:stylesheet version="1.0"
                xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
                xmlns="http://schemas.microsoft.com/winfx/2006/xaml/presentation"
                xmlns:x="http://schemas.microsoft.com/winfx/2006/xaml"
                xmlns:h="http://www.w3.org/1999/xhtml"
                xmlns:w="http://schemas.microsoft.com/winfx/2006/xaml/presentation"
                exclude-result-prefixes="h w">

  <xsl:include href="Styles-Xaml.xslt" />

  <xsl:output method="xml" omit-xml-declaration="yes" indent="no" />

  <xsl:strip-space elements="h:html h:head h:body h:div h:ul h:ol h:li h:table h:tbody h:tr h:td h:th" />

  <xsl:template match="/h:html">
    <FlowDocument FontFamily="Verdana" FontSize="14" PagePadding="48">
      <xsl:call-template name="Styles" />
      <Section>
        <xsl:call-template name="HeadLine1">
          <xsl:with-param name="theTitle" select="h:head/h:title" />
        </xsl:call-template>
        <xsl:apply-templates select="h:body/*" />
      </Section>
    </FlowDocument>
  </xsl:template>

  <!-- Blöcke -->

  <!-- Die Überschrift erster Ordnung ist der Titel (head/title). -->
  <xsl:template match="h:h1" />

  <xsl:template match="h:h2">
    <Paragraph Style="{{StaticResource HeadLine2}}"><xsl:apply-templates /></Paragraph>
  </xsl:template>

  <xsl:template match="h:h3 | h:h4 | h:h5 | h:h6">
    <Paragraph Style="{{StaticResource HeadLine3}}"><xsl:apply-templates /></Paragraph>
  </xsl:template>

  <xsl:template match="h:p">
    <Paragraph Style="{{StaticResource Text}}"><xsl:apply-templates /></Paragraph>
  </xsl:template>

  <xsl:template match="h:div">
    <Section><xsl:apply-templates select="*" /></Section>
  </xsl:template>

  <xsl:template match="h:ul">
    <List MarkerStyle="Disc"><xsl:apply-templates select="h:li" /></List>
  </xsl:template>

  <xsl:template match="h:ol">
    <List MarkerStyle="Decimal"><xsl:apply-templates select="h:li" /></List>
  </xsl:template>

  <xsl:template match="h:li | h:td | h:th">
    <xsl:variable name="theElement">
      <xsl:choose>
        <xsl:when test="self::h:li">ListItem</xsl:when>
        <xsl:otherwise>TableCell</xsl:otherwise>
      </xsl:choose>
    </xsl:variable>
    <xsl:element name="{$theElement}">
      <xsl:if test="not(self::h:li)">
        <xsl:attribute name="Style">{StaticResource Cell}</xsl:attribute>
      </xsl:if>
      <xsl:choose>
        <xsl:when test="h:p | h:h2 | h:h3 | h:h4 | h:h5 | h:h6 | h:div | h:ul | h:ol | h:table | h:img | Drawing">
          <xsl:apply-templates select="*" />
        </xsl:when>
        <xsl:otherwise>
          <Paragraph Style="{{StaticResource Text}}"><xsl:apply-templates /></Paragraph>
        </xsl:otherwise>
      </xsl:choose>
    </xsl:element>
  </xsl:template>

  <xsl:template match="h:table">
    <Table Style="{{StaticResource Table}}">
      <TableRowGroup>
        <xsl:apply-templates select="h:tr | h:tbody/h:tr" />
      </TableRowGroup>
    </Table>
  </xsl:template>

  <xsl:template match="h:tr">
    <TableRow><xsl:apply-templates select="h:td | h:th" /></TableRow>
  </xsl:template>

  <!-- Bilder: ein Schritt einer Arbeitstechnik trägt den vollen Pfad in id, sonst gilt src. -->
  <xsl:template match="h:img">
    <BlockUIContainer>
      <Image Stretch="Uniform" MaxWidth="400">
        <xsl:attribute name="Source">
          <xsl:choose>
            <xsl:when test="@id"><xsl:value-of select="@id" /></xsl:when>
            <xsl:otherwise><xsl:value-of select="@src" /></xsl:otherwise>
          </xsl:choose>
        </xsl:attribute>
      </Image>
    </BlockUIContainer>
  </xsl:template>

  <!-- Zeichnungen (Lagerung, Lernfeld-Diagramm) bringen ihr XAML fertig mit. -->
  <xsl:template match="Drawing">
    <BlockUIContainer><xsl:copy-of select="w:*" /></BlockUIContainer>
  </xsl:template>

  <!-- Zeilen -->

  <xsl:template match="h:span">
    <Span><xsl:apply-templates /></Span>
  </xsl:template>

  <!-- Hinweise in Rot (Urheberrecht der Zeitungsausschnitte). -->
  <xsl:template match="h:span[contains(@style, 'color: red')]">
    <Span Foreground="Red"><xsl:apply-templates /></Span>
  </xsl:template>

  <xsl:template match="h:strong | h:b">
    <Bold><xsl:apply-templates /></Bold>
  </xsl:template>

  <xsl:template match="h:em | h:i">
    <Italic><xsl:apply-templates /></Italic>
  </xsl:template>

  <xsl:template match="h:br">
    <LineBreak />
  </xsl:template>

  <!-- Verweise mit Uniform Document Identifier werden Links; andere Anker bleiben Text. -->
  <xsl:template match="h:a[@class='UniformDocumentIdentifier']">
    <xsl:call-template name="Link">
      <xsl:with-param name="theUniformDocumentIdentifier" select="@href" />
      <xsl:with-param name="theText" select="normalize-space(.)" />
    </xsl:call-template>
  </xsl:template>

  <xsl:template match="h:a">
    <Span><xsl:value-of select="normalize-space(.)" /></Span>
  </xsl:template>

</xsl:stylesheet>

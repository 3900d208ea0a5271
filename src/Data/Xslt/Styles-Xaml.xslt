<?xml version="1.0" encoding="utf-8"?>
<!-- Gemeinsame Formate aller Dokumente: die Stylesheets rufen die Vorlage "Styles" im FlowDocument auf. -->
<xsl:stylesheet version="1.0"
                xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
                xmlns="http://schemas.microsoft.com/winfx/2006/xaml/presentation"
                xmlns:x="http://schemas.microsoft.com/winfx/2006/xaml">

  <xsl:template name="Styles">
    <FlowDocument.Resources>
      <!-- Seiten- und Spaltenbreite wie ohne Format (Auto); das Popup einer Lagerungsmarke setzt sie auf seine Breite. -->
      <Style>
        <xsl:attribute name="TargetType">FlowDocument</xsl:attribute>
        <Setter Property="PageWidth" Value="Auto" />
        <Setter Property="ColumnWidth" Value="Auto" />
      </Style>
      <Style x:Key="Text">
        <xsl:attribute name="TargetType">Paragraph</xsl:attribute>
        <Setter Property="FontSize" Value="14" />
        <Setter Property="Margin" Value="0,4,0,4" />
      </Style>
      <Style x:Key="HeadLine1">
        <xsl:attribute name="TargetType">Paragraph</xsl:attribute>
        <Setter Property="Background" Value="Red" />
        <Setter Property="Foreground" Value="White" />
        <Setter Property="FontSize" Value="24" />
        <Setter Property="FontWeight" Value="Bold" />
        <Setter Property="Padding" Value="6,2,6,2" />
      </Style>
      <Style x:Key="HeadLine2">
        <xsl:attribute name="TargetType">Paragraph</xsl:attribute>
        <Setter Property="Foreground" Value="DarkRed" />
        <Setter Property="FontSize" Value="18" />
        <Setter Property="FontWeight" Value="Bold" />
        <Setter Property="Margin" Value="0,12,0,4" />
      </Style>
      <Style x:Key="HeadLine3">
        <xsl:attribute name="TargetType">Paragraph</xsl:attribute>
        <Setter Property="FontSize" Value="16" />
        <Setter Property="FontWeight" Value="Bold" />
        <Setter Property="Margin" Value="0,8,0,4" />
      </Style>
      <Style x:Key="Remark">
        <xsl:attribute name="TargetType">Paragraph</xsl:attribute>
        <xsl:attribute name="BasedOn">{StaticResource Text}</xsl:attribute>
        <Setter Property="FontStyle" Value="Italic" />
        <Setter Property="Foreground" Value="DimGray" />
      </Style>
      <Style x:Key="Link">
        <xsl:attribute name="TargetType">Span</xsl:attribute>
        <Setter Property="Foreground" Value="Blue" />
        <Setter Property="TextDecorations" Value="Underline" />
      </Style>
      <Style x:Key="Table">
        <xsl:attribute name="TargetType">Table</xsl:attribute>
        <Setter Property="CellSpacing" Value="0" />
        <Setter Property="BorderBrush" Value="Gray" />
        <Setter Property="BorderThickness" Value="1" />
      </Style>
      <Style x:Key="Cell">
        <xsl:attribute name="TargetType">TableCell</xsl:attribute>
        <Setter Property="BorderBrush" Value="Gray" />
        <Setter Property="BorderThickness" Value="0.5" />
        <Setter Property="Padding" Value="4" />
      </Style>
    </FlowDocument.Resources>
  </xsl:template>

  <!-- Kopfzeile eines Dokuments: der Titel, den ValleVanDocument und ArtefactUidManagerDictionary lesen. -->
  <xsl:template name="HeadLine1">
    <xsl:param name="theTitle" />
    <Paragraph Style="{{StaticResource HeadLine1}}">
      <Span><xsl:value-of select="$theTitle" /></Span>
    </Paragraph>
  </xsl:template>

  <xsl:template name="HeadLine2">
    <xsl:param name="theTitle" />
    <Paragraph Style="{{StaticResource HeadLine2}}">
      <Span><xsl:value-of select="$theTitle" /></Span>
    </Paragraph>
  </xsl:template>

  <xsl:template name="Text">
    <xsl:param name="theText" />
    <Paragraph Style="{{StaticResource Text}}">
      <Span><xsl:value-of select="$theText" /></Span>
    </Paragraph>
  </xsl:template>

  <!-- Verweis: ValleVanDocument macht jede Span mit Tag zum Link auf das Dokument (Uniform Document Identifier). -->
  <xsl:template name="Link">
    <xsl:param name="theUniformDocumentIdentifier" />
    <xsl:param name="theText" />
    <Span Style="{{StaticResource Link}}" Tag="{$theUniformDocumentIdentifier}"><xsl:value-of select="$theText" /></Span>
  </xsl:template>

  <xsl:template name="LinkParagraph">
    <xsl:param name="theUniformDocumentIdentifier" />
    <xsl:param name="theText" />
    <Paragraph Style="{{StaticResource Text}}">
      <xsl:call-template name="Link">
        <xsl:with-param name="theUniformDocumentIdentifier" select="$theUniformDocumentIdentifier" />
        <xsl:with-param name="theText" select="$theText" />
      </xsl:call-template>
    </Paragraph>
  </xsl:template>

</xsl:stylesheet>

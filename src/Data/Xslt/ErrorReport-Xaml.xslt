<?xml version="1.0" encoding="utf-8"?>
<!-- Fehlerbericht: ErrorReport (ErrorReportXamlEngine) als FlowDocument. -->
<xsl:stylesheet version="1.0"
                xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
                xmlns="http://schemas.microsoft.com/winfx/2006/xaml/presentation"
                xmlns:wpf="http://schemas.microsoft.com/winfx/2006/xaml/presentation"
                exclude-result-prefixes="wpf">
  <xsl:output method="xml" indent="yes" omit-xml-declaration="yes" />

  <xsl:template match="/ErrorReport">
    <FlowDocument FontFamily="Verdana" FontSize="12" PagePadding="48">
      <Paragraph FontSize="24" FontWeight="Bold" Foreground="Crimson">Fehlerbericht</Paragraph>
      <BlockUIContainer>
        <Viewbox Width="100" Height="140" HorizontalAlignment="Left">
          <xsl:copy-of select="GarralioMan/Drawing/wpf:Canvas" />
        </Viewbox>
      </BlockUIContainer>
      <Section Name="ExceptionTrace">
        <Paragraph FontSize="16" FontWeight="Bold">Fehler</Paragraph>
        <xsl:for-each select="ExceptionTrace/Exception">
          <Paragraph>
            <Run FontWeight="Bold"><xsl:value-of select="Text" /></Run>
            <LineBreak />
            <Run Foreground="Gray"><xsl:value-of select="Type" /></Run>
          </Paragraph>
        </xsl:for-each>
      </Section>
      <Section Name="StackTrace" FontFamily="Consolas" FontSize="10">
        <Paragraph FontFamily="Verdana" FontSize="16" FontWeight="Bold">Aufrufliste</Paragraph>
        <xsl:for-each select="StackTrace/StackItem">
          <Paragraph Margin="0">
            <xsl:choose>
              <xsl:when test="Artefact/MethodName">
                <Run Foreground="Gray"><xsl:value-of select="Artefact/Namespace" /></Run>
                <Run FontWeight="Bold" Foreground="Crimson"><xsl:value-of select="Artefact/MethodName" /></Run>
                <Run><xsl:value-of select="Artefact/ArgumentList" /></Run>
              </xsl:when>
              <xsl:when test="@Origin = 'Application'">
                <Run Foreground="Crimson"><xsl:value-of select="Artefact/Signature" /></Run>
              </xsl:when>
              <xsl:otherwise>
                <Run Foreground="Gray"><xsl:value-of select="Artefact/Signature" /></Run>
              </xsl:otherwise>
            </xsl:choose>
          </Paragraph>
        </xsl:for-each>
      </Section>
    </FlowDocument>
  </xsl:template>
</xsl:stylesheet>

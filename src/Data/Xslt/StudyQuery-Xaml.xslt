<?xml version="1.0" encoding="utf-8"?>
<!-- Suche in den Fallbeispielen (StudyQueryFindings): Suchausdruck, Zahl der Treffer, je Fallbeispiel ein Link auf sein Datenblatt
     und, mit Details, die gefundenen Texte. -->
<xsl:stylesheet version="1.0"
                xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
                xmlns="http://schemas.microsoft.com/winfx/2006/xaml/presentation"
                xmlns:x="http://schemas.microsoft.com/winfx/2006/xaml">

  <xsl:include href="Styles-Xaml.xslt" />

  <xsl:output method="xml" omit-xml-declaration="yes" indent="no" />

  <xsl:template match="/StudyQueryFindings">
    <FlowDocument FontFamily="Verdana" FontSize="14" PagePadding="48">
      <xsl:call-template name="Styles" />
      <Section>
        <xsl:call-template name="HeadLine1">
          <xsl:with-param name="theTitle" select="concat('Suche: ', QueryData/Pattern)" />
        </xsl:call-template>
        <xsl:call-template name="Text">
          <xsl:with-param name="theText" select="concat(QueryData/Categorie, ' (', QueryData/Group, '): ', QueryData/Pattern)" />
        </xsl:call-template>
        <xsl:call-template name="Text">
          <xsl:with-param name="theText">
            <xsl:value-of select="concat(QueryData/NumberOfStudys, ' Fallbeispiele')" />
            <xsl:if test="QueryData/NumberOfFindings">
              <xsl:value-of select="concat(', ', QueryData/NumberOfFindings, ' Fundstellen')" />
            </xsl:if>
          </xsl:with-param>
        </xsl:call-template>
        <xsl:for-each select="Studys/Study">
          <xsl:call-template name="LinkParagraph">
            <xsl:with-param name="theUniformDocumentIdentifier" select="concat('StudyDataPage::', Title)" />
            <xsl:with-param name="theText" select="Title" />
          </xsl:call-template>
          <xsl:for-each select="Findings/Finding">
            <Paragraph Style="{{StaticResource Remark}}" Margin="24,0,0,0">
              <Span><xsl:value-of select="." /></Span>
            </Paragraph>
          </xsl:for-each>
        </xsl:for-each>
      </Section>
    </FlowDocument>
  </xsl:template>

</xsl:stylesheet>

<?xml version="1.0" encoding="utf-8"?>
<!-- Information manager: a list, table or view of one data set. The stylesheets named in
     Data\InformationManager\InformationManager.xml import this one and set the headline, the
     identifier prefix that makes each entry a link to its document (empty: no links) and whether
     the entries show their details. -->
<xsl:stylesheet version="1.0"
                xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
                xmlns="http://schemas.microsoft.com/winfx/2006/xaml/presentation">
  <xsl:include href="Styles-Xaml.xslt" />

  <xsl:output method="xml" indent="no" encoding="utf-8" />

  <xsl:variable name="theTitle">Informationen</xsl:variable>
  <xsl:variable name="theItemIdentifier" />
  <xsl:variable name="theDetails">True</xsl:variable>

  <xsl:template match="/">
    <FlowDocument FontFamily="Verdana" FontSize="12" PagePadding="40" ColumnWidth="10000">
      <xsl:call-template name="Styles" />
      <Section>
        <xsl:call-template name="HeadLine1">
          <xsl:with-param name="theTitle" select="$theTitle" />
        </xsl:call-template>
        <xsl:apply-templates select="/*" mode="Entries" />
      </Section>
    </FlowDocument>
  </xsl:template>

  <xsl:template match="*" mode="Entries">
    <xsl:apply-templates select="*" mode="Entry" />
  </xsl:template>

  <xsl:template match="*" mode="Entry">
    <xsl:variable name="aTitle">
      <xsl:apply-templates select="." mode="Title" />
    </xsl:variable>
    <Paragraph Margin="0,10,0,0">
      <xsl:choose>
        <xsl:when test="$theItemIdentifier != ''">
          <Span Tag="{concat($theItemIdentifier, $aTitle)}" Foreground="Blue" FontWeight="Bold">
            <xsl:value-of select="$aTitle" />
          </Span>
        </xsl:when>
        <xsl:otherwise>
          <Span FontWeight="Bold">
            <xsl:value-of select="$aTitle" />
          </Span>
        </xsl:otherwise>
      </xsl:choose>
    </Paragraph>
    <xsl:if test="$theDetails != ''">
      <xsl:apply-templates select="." mode="Details" />
    </xsl:if>
  </xsl:template>

  <!-- The title of an entry, as the information provider finds its items. -->
  <xsl:template match="*" mode="Title">
    <xsl:choose>
      <xsl:when test="@DisplayTitle"><xsl:value-of select="@DisplayTitle" /></xsl:when>
      <xsl:when test="@Title"><xsl:value-of select="@Title" /></xsl:when>
      <xsl:when test="@Titel"><xsl:value-of select="@Titel" /></xsl:when>
      <xsl:when test="Name"><xsl:value-of select="Name" /></xsl:when>
      <xsl:when test="LastName"><xsl:value-of select="concat(LastName, '-', FirstName)" /></xsl:when>
      <xsl:when test="Title"><xsl:value-of select="Title" /></xsl:when>
      <xsl:when test="DisplayTitle"><xsl:value-of select="DisplayTitle" /></xsl:when>
      <xsl:when test="File/Name"><xsl:value-of select="File/Name" /></xsl:when>
      <xsl:otherwise><xsl:value-of select="local-name()" /></xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <!-- The attributes and the text fields of an entry, one line each. -->
  <xsl:template match="*" mode="Details">
    <Paragraph Margin="20,0,0,0">
      <xsl:for-each select="@* | descendant-or-self::*[not(*) and namespace-uri() = '' and normalize-space(.) != '']">
        <Run><xsl:value-of select="concat(local-name(), ': ', .)" /></Run>
        <LineBreak />
      </xsl:for-each>
    </Paragraph>
  </xsl:template>

</xsl:stylesheet>

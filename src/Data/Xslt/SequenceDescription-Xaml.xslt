<?xml version="1.0" encoding="utf-8"?>
<!-- Beschreibung einer Sequenz (Training) oder Mime (Übung) beim Zusammenstellen: je Abschnitt seine Einträge (Training/Exercise.Create…SequenceDescription). -->
<xsl:stylesheet version="1.0"
                xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
                xmlns="http://schemas.microsoft.com/winfx/2006/xaml/presentation"
                xmlns:x="http://schemas.microsoft.com/winfx/2006/xaml">

  <xsl:include href="Styles-Xaml.xslt" />

  <xsl:output method="xml" omit-xml-declaration="yes" indent="no" />

  <xsl:template match="/SequenceDescription">
    <FlowDocument FontFamily="Verdana" FontSize="14" PagePadding="48">
      <xsl:call-template name="Styles" />
      <Section>
        <xsl:call-template name="HeadLine1">
          <xsl:with-param name="theTitle" select="concat(@Title, ': ', Section/List/Item[@Id = 'StoryBook'])" />
        </xsl:call-template>
        <xsl:for-each select="Section">
          <xsl:call-template name="HeadLine2">
            <xsl:with-param name="theTitle" select="@Title" />
          </xsl:call-template>
          <xsl:for-each select="List/Item | Errors/Error">
            <xsl:call-template name="Text">
              <xsl:with-param name="theText" select="." />
            </xsl:call-template>
          </xsl:for-each>
        </xsl:for-each>
      </Section>
    </FlowDocument>
  </xsl:template>

</xsl:stylesheet>

<?xml version="1.0" encoding="utf-8"?>
<!-- The guidance system strips (Praxisanleitungen): sections with their topics and subtopics,
     each a link to its document. -->
<xsl:stylesheet version="1.0"
                xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
                xmlns="http://schemas.microsoft.com/winfx/2006/xaml/presentation">
  <xsl:import href="InformationList-Xaml.xslt" />

  <xsl:variable name="theTitle">Praxisanleitungen</xsl:variable>

  <xsl:template match="Section" mode="Entry">
    <Paragraph Margin="0,10,0,0">
      <Span FontWeight="Bold"><xsl:value-of select="@DisplayTitle" /></Span>
    </Paragraph>
    <xsl:for-each select="Topic | Topic/SubTopic">
      <Paragraph Margin="20,0,0,0">
        <Span Tag="{@UniformDocumentIdentifier}" Foreground="Blue">
          <xsl:value-of select="concat(@DisplayTitle, ' ', @data-pictogram)" />
        </Span>
      </Paragraph>
    </xsl:for-each>
  </xsl:template>

</xsl:stylesheet>

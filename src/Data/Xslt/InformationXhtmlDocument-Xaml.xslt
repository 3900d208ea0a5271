<?xml version="1.0" encoding="utf-8"?>
<!-- An XHTML document of the information manager: its h1 as headline, its paragraphs as text. -->
<xsl:stylesheet version="1.0"
                xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
                xmlns:xhtml="http://www.w3.org/1999/xhtml"
                xmlns="http://schemas.microsoft.com/winfx/2006/xaml/presentation"
                exclude-result-prefixes="xhtml">
  <xsl:include href="Styles-Xaml.xslt" />

  <xsl:output method="xml" indent="no" encoding="utf-8" />

  <xsl:template match="/">
    <FlowDocument FontFamily="Verdana" FontSize="12" PagePadding="40" ColumnWidth="10000">
      <xsl:call-template name="Styles" />
      <Section>
        <xsl:call-template name="HeadLine1">
          <xsl:with-param name="theTitle" select="normalize-space(//xhtml:h1)" />
        </xsl:call-template>
        <xsl:for-each select="//xhtml:p">
          <Paragraph>
            <xsl:value-of select="." />
          </Paragraph>
        </xsl:for-each>
      </Section>
    </FlowDocument>
  </xsl:template>

</xsl:stylesheet>

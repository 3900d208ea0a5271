<?xml version="1.0" encoding="utf-8"?>
<!-- Information manager: the document of one item (Information.<Type>.<Id>::<item title>), with its
     fields, its picture (FilePath) and the drawings the information provider adds (WPF elements). -->
<xsl:stylesheet version="1.0"
                xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
                xmlns:wpf="http://schemas.microsoft.com/winfx/2006/xaml/presentation"
                xmlns="http://schemas.microsoft.com/winfx/2006/xaml/presentation"
                exclude-result-prefixes="wpf">
  <xsl:import href="InformationList-Xaml.xslt" />
  <xsl:output method="xml" indent="no" encoding="utf-8" />

  <xsl:template match="/">
    <FlowDocument FontFamily="Verdana" FontSize="12" PagePadding="40" ColumnWidth="10000">
      <Section>
        <Paragraph Background="Red" Foreground="White" FontSize="24">
          <xsl:apply-templates select="/*" mode="Title" />
        </Paragraph>
        <xsl:apply-templates select="/*" mode="Details" />
        <xsl:for-each select="/*/@FilePath">
          <BlockUIContainer>
            <Image Source="{.}" Stretch="None" HorizontalAlignment="Left" />
          </BlockUIContainer>
        </xsl:for-each>
        <xsl:for-each select="//wpf:*[not(parent::wpf:*)]">
          <BlockUIContainer>
            <xsl:copy-of select="." />
          </BlockUIContainer>
        </xsl:for-each>
      </Section>
    </FlowDocument>
  </xsl:template>

</xsl:stylesheet>

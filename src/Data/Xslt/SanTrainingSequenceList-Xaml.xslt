<?xml version="1.0" encoding="utf-8"?>
<!-- Ablaufplan (ErlangerModel-SequenceList.xml): die Module mit Unterrichtsform, Lernfeld und Stunden. -->
<xsl:stylesheet version="1.0"
                xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
                xmlns="http://schemas.microsoft.com/winfx/2006/xaml/presentation"
                xmlns:x="http://schemas.microsoft.com/winfx/2006/xaml">

  <xsl:include href="Styles-Xaml.xslt" />

  <xsl:output method="xml" omit-xml-declaration="yes" indent="no" />

  <xsl:template match="/*">
    <FlowDocument FontFamily="Verdana" FontSize="14" PagePadding="48">
      <xsl:call-template name="Styles" />
      <Section>
        <xsl:call-template name="HeadLine1">
          <xsl:with-param name="theTitle" select="'San-Training: Ablaufplan'" />
        </xsl:call-template>
        <Table Style="{{StaticResource Table}}">
          <TableRowGroup>
            <TableRow>
              <TableCell Style="{{StaticResource Cell}}"><Paragraph><Bold>Modul</Bold></Paragraph></TableCell>
              <TableCell Style="{{StaticResource Cell}}"><Paragraph><Bold>Unterrichtsform</Bold></Paragraph></TableCell>
              <TableCell Style="{{StaticResource Cell}}"><Paragraph><Bold>Lernfeld</Bold></Paragraph></TableCell>
              <TableCell Style="{{StaticResource Cell}}"><Paragraph><Bold>Stunden</Bold></Paragraph></TableCell>
            </TableRow>
            <xsl:for-each select="//Sequence">
              <TableRow>
                <TableCell Style="{{StaticResource Cell}}"><Paragraph><xsl:value-of select="@Title" /></Paragraph></TableCell>
                <TableCell Style="{{StaticResource Cell}}"><Paragraph><xsl:value-of select="@InstructionMethod" /></Paragraph></TableCell>
                <TableCell Style="{{StaticResource Cell}}"><Paragraph><xsl:value-of select="@InstructionField" /></Paragraph></TableCell>
                <TableCell Style="{{StaticResource Cell}}"><Paragraph><xsl:value-of select="@TeachingUnits" /></Paragraph></TableCell>
              </TableRow>
            </xsl:for-each>
          </TableRowGroup>
        </Table>
      </Section>
    </FlowDocument>
  </xsl:template>

</xsl:stylesheet>

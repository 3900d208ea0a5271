<?xml version="1.0" encoding="utf-8"?>
<!-- The positions list: one link per drawing, by its procedure title (the item title of the
     information provider's Positions items). -->
<xsl:stylesheet version="1.0"
                xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
                xmlns="http://schemas.microsoft.com/winfx/2006/xaml/presentation">
  <xsl:import href="InformationList-Xaml.xslt" />

  <xsl:variable name="theTitle">Lagerungen</xsl:variable>

  <xsl:template match="Position" mode="Entry">
    <Paragraph Margin="0,10,0,0">
      <Span FontWeight="Bold"><xsl:value-of select="@Title" /></Span>
    </Paragraph>
    <xsl:for-each select="Drawings/Drawing">
      <Paragraph Margin="20,0,0,0">
        <Span Tag="{concat('Information.List.Positions::', Procedure/Title)}" Foreground="Blue">
          <xsl:value-of select="Procedure/Title" />
        </Span>
      </Paragraph>
    </xsl:for-each>
  </xsl:template>

</xsl:stylesheet>

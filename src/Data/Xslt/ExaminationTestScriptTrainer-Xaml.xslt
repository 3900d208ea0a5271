<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns="http://schemas.microsoft.com/winfx/2006/xaml/presentation">
  <xsl:output method="xml" indent="yes" omit-xml-declaration="yes" />

  <!-- TestScript{GradingKeys/GradingKey/Grades/Grade, Skill/TestItem}: the trainer sheet, the grading key of each skill, then each item with its points, right answers and the tests using it. -->
  <xsl:template match="/TestScript">
    <FlowDocument FontFamily="Verdana" FontSize="14" PagePadding="48">
      <Paragraph Background="Red" Foreground="White" FontSize="24"><Span><Run>Prüfung <xsl:value-of select="@DisplayTitle" />: Prüferbogen</Run></Span></Paragraph>
      <xsl:for-each select="GradingKeys/GradingKey">
        <Paragraph FontSize="18" FontWeight="Bold"><xsl:value-of select="@DisplayTitle" /> (<xsl:value-of select="@ActualValue" /> Punkte)</Paragraph>
        <Table CellSpacing="0" BorderBrush="Gray" BorderThickness="1">
          <Table.Columns>
            <TableColumn Width="100" />
            <TableColumn Width="200" />
          </Table.Columns>
          <TableRowGroup>
            <TableRow FontWeight="Bold">
              <TableCell><Paragraph>Note</Paragraph></TableCell>
              <TableCell><Paragraph>Punkte</Paragraph></TableCell>
            </TableRow>
            <xsl:for-each select="Grades/Grade">
              <TableRow>
                <TableCell><Paragraph><xsl:value-of select="@Key" /></Paragraph></TableCell>
                <TableCell><Paragraph><xsl:value-of select="@StartValue" /> bis <xsl:value-of select="@EndValue" /></Paragraph></TableCell>
              </TableRow>
            </xsl:for-each>
          </TableRowGroup>
        </Table>
      </xsl:for-each>
      <xsl:for-each select="Skill">
        <Paragraph FontSize="18" FontWeight="Bold"><xsl:value-of select="@DisplayTitle" /></Paragraph>
        <xsl:for-each select="TestItem">
          <xsl:for-each select="Question">
            <Paragraph FontWeight="Bold" Margin="0,12,0,4"><xsl:number level="any" count="Question" />. <xsl:value-of select="Text" /> (<xsl:value-of select="@TargetValue" /> Punkte)</Paragraph>
            <xsl:for-each select="Answer[not(@IsCorrect = 'False')]">
              <Paragraph Margin="24,0,0,4">✓ <xsl:value-of select="." /></Paragraph>
            </xsl:for-each>
          </xsl:for-each>
          <Paragraph Margin="24,0,0,4" Foreground="Gray">Frage <xsl:value-of select="@Id" />, <xsl:value-of select="@Category" /><xsl:if test="Usage">; verwendet in: <xsl:for-each select="Usage/Test"><xsl:if test="position() &gt; 1">, </xsl:if><xsl:value-of select="." /></xsl:for-each></xsl:if></Paragraph>
        </xsl:for-each>
      </xsl:for-each>
    </FlowDocument>
  </xsl:template>
</xsl:stylesheet>

<?xml version="1.0" encoding="utf-8"?>
<!-- Parameter summary report: the configuration's metadata, then every reported parameter with its value. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" indent="yes" />
  <xsl:template match="/scannerconfig">
    <html>
      <head>
        <title>Parameter Report</title>
        <link rel="stylesheet" type="text/css" href="ReportTemplate/ConfigFormat.css" />
      </head>
      <body>
        <img src="ReportTemplate/PrintLogo.png" />
        <img src="Images/model.png" />
        <xsl:apply-templates select="metadata" />
        <xsl:apply-templates select="start_attrib_list | attrib_list/main-group | end_attrib_list" />
      </body>
    </html>
  </xsl:template>
  <xsl:template match="metadata">
    <table class="metadata">
      <xsl:for-each select="*">
        <tr>
          <th><xsl:value-of select="@desc" /></th>
          <td><xsl:for-each select="text() | model"><xsl:value-of select="." /><xsl:text> </xsl:text></xsl:for-each></td>
        </tr>
      </xsl:for-each>
    </table>
  </xsl:template>
  <xsl:template match="start_attrib_list | attrib_list/main-group | end_attrib_list">
    <xsl:if test=".//attribute[name != '']">
      <xsl:if test="main-group-title"><h2><xsl:value-of select="main-group-title" /></h2></xsl:if>
      <table class="params">
        <xsl:for-each select=".//attribute[name != '']">
          <tr>
            <td><xsl:value-of select="name" /></td>
            <td><xsl:value-of select="value_desc" /></td>
          </tr>
        </xsl:for-each>
      </table>
    </xsl:if>
  </xsl:template>
</xsl:stylesheet>

<?xml version="1.0" encoding="utf-8"?>
<!-- Parameter barcode report: the configuration's metadata, the barcodes to scan in order, and the parameters when captions are included. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" indent="yes" />
  <xsl:template match="/scannerconfig">
    <html>
      <head>
        <title>Barcode Report</title>
        <link rel="stylesheet" type="text/css" href="ReportTemplate/BarcodeFormat.css" />
      </head>
      <body>
        <img src="ReportTemplate/PrintLogo.png" />
        <img src="Images/model.png" />
        <table class="metadata">
          <xsl:for-each select="metadata/*">
            <tr>
              <th><xsl:value-of select="@desc" /></th>
              <td><xsl:for-each select="text() | model"><xsl:value-of select="." /><xsl:text> </xsl:text></xsl:for-each></td>
            </tr>
          </xsl:for-each>
        </table>
        <xsl:for-each select="barcode_list/param_barcode_info">
          <div class="barcode">
            <p><xsl:value-of select="barcode_number" /></p>
            <img src="{barcode_image}" />
          </div>
        </xsl:for-each>
        <xsl:if test=".//attribute[name != '']">
          <table class="params">
            <xsl:for-each select=".//attribute[name != '']">
              <tr>
                <td><xsl:value-of select="name" /></td>
                <td><xsl:value-of select="value_desc" /></td>
              </tr>
            </xsl:for-each>
          </table>
        </xsl:if>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>

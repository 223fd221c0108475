<?xml version="1.0" encoding="utf-8"?>
<!-- Disabled Devices: the records of the UXD XML as a table. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" indent="yes"/>
  <xsl:template match="/">
    <html>
      <head>
        <title>Disabled Devices</title>
        <link rel="stylesheet" href="assets/css/report.css"/>
      </head>
      <body>
        <h1>Disabled Devices</h1>
        <table>
          <xsl:for-each select="UXD/DISABLED_DEVICES/*">
            <tr>
              <th><xsl:value-of select="name()"/></th>
              <td>
                <xsl:choose>
                  <xsl:when test="*"><xsl:for-each select="*"><xsl:value-of select="name()"/>: <xsl:value-of select="."/><br/></xsl:for-each></xsl:when>
                  <xsl:otherwise><xsl:value-of select="."/></xsl:otherwise>
                </xsl:choose>
              </td>
            </tr>
          </xsl:for-each>
        </table>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>

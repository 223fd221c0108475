<?xml version="1.0" encoding="utf-8"?>
<!-- Installed Hotfixes: the records of the UXD XML as a table. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" indent="yes"/>
  <xsl:template match="/">
    <html>
      <head>
        <title>Installed Hotfixes</title>
        <link rel="stylesheet" href="assets/css/report.css"/>
      </head>
      <body>
        <h1>Installed Hotfixes</h1>
        <table>
          <tr><xsl:for-each select="UXD/INSTALLED_HOTFIXES/*[1]/*"><th><xsl:value-of select="name()"/></th></xsl:for-each></tr>
          <xsl:for-each select="UXD/INSTALLED_HOTFIXES/*">
            <tr><xsl:for-each select="*"><td><xsl:value-of select="."/></td></xsl:for-each></tr>
          </xsl:for-each>
        </table>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>

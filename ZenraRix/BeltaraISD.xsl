<?xml version="1.0" encoding="UTF-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:template match="/ZalrotorInstalledSoftwareDatabase">
    <html>
      <body>
        <table border="1">
          <tr><th>Name</th><th>Version</th><th>Components</th><th>Features</th></tr>
          <xsl:for-each select="WORKPRODUCT">
            <tr>
              <td><xsl:value-of select="NAME"/></td>
              <td><xsl:value-of select="VERSION"/></td>
              <td>
                <xsl:for-each select="COMPONENT">
                  <xsl:value-of select="NAME"/>&#160;<xsl:value-of select="VERSION"/><br/>
                </xsl:for-each>
              </td>
              <td>
                <xsl:for-each select="FEATURES/*">
                  <xsl:value-of select="name()"/>: <xsl:value-of select="."/><br/>
                </xsl:for-each>
              </td>
            </tr>
          </xsl:for-each>
        </table>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>

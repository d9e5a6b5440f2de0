<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" omit-xml-declaration="yes"/>
  <xsl:template match="/">
    <table>
      <tr><th>Destination</th><th>KB</th></tr>
      <xsl:for-each select="/*/t">
        <tr><td><a href="IPAddress.aspx?ip={@DstIP}"><xsl:value-of select="@DstIP"/></a></td><td><xsl:value-of select="@KB"/></td></tr>
      </xsl:for-each>
    </table>
  </xsl:template>
</xsl:stylesheet>

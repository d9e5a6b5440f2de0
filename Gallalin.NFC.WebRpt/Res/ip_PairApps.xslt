<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" omit-xml-declaration="yes"/>
  <xsl:template match="/">
    <table>
      <tr><th>Interface</th><th>Application</th><th>KB</th></tr>
      <xsl:for-each select="/*/a">
        <tr><td><a href="Interface.aspx?id_i={@InterfaceID}"><xsl:value-of select="@InterfaceID"/></a></td><td><a href="Application.aspx?id_a={@App}"><xsl:value-of select="@App"/></a></td><td><xsl:value-of select="@KB"/></td></tr>
      </xsl:for-each>
    </table>
  </xsl:template>
</xsl:stylesheet>

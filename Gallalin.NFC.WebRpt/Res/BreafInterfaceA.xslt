<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" omit-xml-declaration="yes"/>
  <xsl:template match="/">
    <table>
      <tr><th>Application</th><th>In, KB</th><th>Out, KB</th><th>Report</th></tr>
      <xsl:for-each select="/*/a">
        <tr><td><a id="open_app|ifIn={@InterfaceID}|App={@Application}" href="javascript:__doPostBack('open_app|ifIn={@InterfaceID}|App={@Application}','')"><xsl:value-of select="@Application"/></a></td><td><xsl:value-of select="@KB_in"/></td><td><xsl:value-of select="@KB_out"/></td><td><a href="Application.aspx?id_a={@Application}">application</a></td></tr>
      </xsl:for-each>
    </table>
  </xsl:template>
</xsl:stylesheet>

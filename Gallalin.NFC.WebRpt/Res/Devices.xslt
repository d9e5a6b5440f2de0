<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" omit-xml-declaration="yes"/>
  <xsl:template match="/">
    <table>
      <tr><th>Device / interface</th><th>In, KB</th><th>Out, KB</th><th>Report</th></tr>
      <xsl:for-each select="/*/d">
        <xsl:variable name="dev" select="@DeviceID"/>
        <tr><td><a id="open_dev|devID={$dev}" href="javascript:__doPostBack('open_dev|devID={$dev}','')"><xsl:value-of select="$dev"/></a></td><td colspan="3"><xsl:value-of select="@KB"/> KB</td></tr>
        <xsl:for-each select="/*/i[@DeviceID = $dev]">
          <tr><td><a id="open_if|ifIn={@InterfaceID}" href="javascript:__doPostBack('open_if|ifIn={@InterfaceID}','')"><xsl:value-of select="@InterfaceID"/></a></td><td><xsl:value-of select="@KB_in"/></td><td><xsl:value-of select="@KB_out"/></td><td><a href="Interface.aspx?id_i={@InterfaceID}">interface</a></td></tr>
        </xsl:for-each>
      </xsl:for-each>
    </table>
  </xsl:template>
</xsl:stylesheet>

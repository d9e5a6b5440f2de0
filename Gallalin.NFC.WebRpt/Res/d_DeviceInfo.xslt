<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" omit-xml-declaration="yes"/>
  <xsl:template match="/">
    <table>
      <tr><th>Device</th><th colspan="3"><xsl:value-of select="/root/dev/@id"/></th></tr>
      <tr><td>Location</td><td colspan="3"><xsl:value-of select="/root/dev/@location"/></td></tr>
      <tr><th>Interface</th><th>Name</th><th>Address</th><th>Report</th></tr>
      <xsl:for-each select="/root/ifs/if">
        <tr><td><a id="open_if|ifIn={@id}" href="javascript:__doPostBack('open_if|ifIn={@id}','')"><xsl:value-of select="@id"/></a></td><td><xsl:value-of select="@name"/></td><td><xsl:value-of select="@ip"/>/<xsl:value-of select="@msk"/></td><td><a href="Interface.aspx?id_i={@id}">interface</a></td></tr>
      </xsl:for-each>
    </table>
  </xsl:template>
</xsl:stylesheet>

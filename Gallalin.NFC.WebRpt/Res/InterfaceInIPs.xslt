<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" omit-xml-declaration="yes"/>
  <xsl:template match="/">
    <table>
      <tr><th>Source</th><th>Out interface</th><th>KB</th></tr>
      <xsl:for-each select="/*/s">
        <tr><td><a id="open_dsts|ifIn={@ifIn}|ifOut={@ifOut}|App={@App}|SrcIP={@SrcIP}" href="javascript:__doPostBack('open_dsts|ifIn={@ifIn}|ifOut={@ifOut}|App={@App}|SrcIP={@SrcIP}','')"><xsl:value-of select="@SrcIP"/></a></td><td><a href="Interface.aspx?id_i={@ifOut}"><xsl:value-of select="@ifOut"/></a></td><td><xsl:value-of select="@KB"/></td></tr>
      </xsl:for-each>
    </table>
  </xsl:template>
</xsl:stylesheet>

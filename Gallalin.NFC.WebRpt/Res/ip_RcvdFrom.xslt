<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" omit-xml-declaration="yes"/>
  <xsl:template match="/">
    <table>
      <tr><th>Received from</th><th>KB</th><th>Report</th></tr>
      <xsl:for-each select="/*/s">
        <tr><td><a id="open_dtls|Template=ip_PairApps|NextLevel=1|SrcIP={@SrcIP}|DstIP={@DstIP}" href="javascript:__doPostBack('open_dtls|Template=ip_PairApps|NextLevel=1|SrcIP={@SrcIP}|DstIP={@DstIP}','')"><xsl:value-of select="@SrcIP"/></a></td><td><xsl:value-of select="@KB"/></td><td><a href="IPAddress.aspx?ip={@SrcIP}">address</a></td></tr>
      </xsl:for-each>
    </table>
  </xsl:template>
</xsl:stylesheet>

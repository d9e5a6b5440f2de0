/*
 * A serializable checkpoint of uptime and in/out octet counters, and an OID/value string pair
 * whose strings start empty.
 */
namespace JALNERO.Network.SNMP
{
	using System;
	/// <summary>
	/// Summary description for dfSNMPResponseStructs.
	/// </summary>
  [Serializable]
	public class DFSNMPinterfaceCheckPoint
	{
		public long sys_uptime;
		public long InOctets;
		public long OutOctets;
	}

  public sealed class dfSNMPResponsePair
  {
    public string OID = "";
    public string Value = "";
  }
}

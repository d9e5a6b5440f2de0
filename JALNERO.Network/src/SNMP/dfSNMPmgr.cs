/*
 * Sends single SNMPv1 requests over UDP and hands the replies to dfSnmpParser. prvGet and prvSet
 * build the whole BER packet byte by byte from the community string and a dotted OID. Each then
 * opens a UDP socket with a 4-second receive timeout, sends to port 161 and reads one reply. The
 * public get, get-next and set methods call one of them and pass the bytes to dfSnmpParser; the Ex
 * variants turn prvGet's one-byte 0xFF failure marker into Error -1 and exceptions into Error -2.
 * No state is kept between calls.
 */
namespace JALNERO.Network.SNMP
{
	using System;
	using System.Net;
	using System.Net.Sockets;
	using System.Linq;
	using System.Text;
	using Gallalin.PRT.Net;

	public class DFSNMPMgr:IDisposable
	{
    /// <summary>
    /// There is nothing to release, because each request creates and disposes its own socket.
    /// </summary>
    void IDisposable.Dispose()
    {
    }

    private void Dispose()
    {
    }

    #region Internals

    /// <summary>
    /// Builds a GetRequest or GetNextRequest and sends it to host, which must be a literal address
    /// because IPAddress.Parse is used. Any exception, including the receive timeout, returns a
    /// one-byte array holding 0xFF instead of reply bytes.
    /// </summary>
    private byte[] prvGet(string request, string host, string community, string mibstring)
    {
      Byte   [] sndbuff		= new Byte [1024];
		  Byte   [] mib		  	= new Byte [1024];
      Int32  ilen;
		  // fixedlen counts every packet byte except the community and OID content: sequence
		  // header 2, version 3, community header 2, PDU header 2, request ID 6, error status 3,
		  // error index 3, two inner sequence headers 4, OID header 2, NULL 2, making 29.
		  Int32 	fixedlen= 29;


      Int32 commlen	= community.Length;
      String [] arcs	= mibstring.Split(new Char[] {'.'});
		  Int32 miblen   	= arcs.Length;
	
      Int32  mibindex		= 0;
      Int32 tempInt;
      int n;
      Int32 oidcount = miblen;

		  Int32 p				= 0;

      try
      {
		  for (tempInt=0; tempInt<oidcount; tempInt++)
		  {
			  // Arcs up to 127 take one byte. Larger arcs take base-128 bytes with the high bit on
			  // all but the last, and miblen counts the extra bytes. For example, 311 becomes 0x82
			  // 0x37.
			  n=	Convert.ToInt32(arcs[tempInt]);
			  if (n<=127)
			  {
				  mib[mibindex]	= Convert.ToByte(n);
				  mibindex++;
			  }
			  else
			  {
          for (int b = 28; b > 0; b -= 7)
            if ((n >> b) > 0) { mib[mibindex++] = Convert.ToByte(128 + ((n >> b) & 127)); miblen++; }
          mib[mibindex++] = Convert.ToByte(n & 127);
			  }
		  }
  
		  // The OID content is miblen - 1 bytes because the first two arcs share one byte. For
		  // 1.3.6.1.2.1.1.3.0 (9 arcs) and a six-character community, 29 + 6 + 8 = 43 bytes are
		  // sent.
		  ilen =fixedlen+commlen+miblen -1;

		  sndbuff[p++] = 0x30;
		  if (ilen>=255)
		  {
			  Byte   i1,i2;
			  i1 = Convert.ToByte((ilen-2)/256);
			  i2 = Convert.ToByte(ilen-2-i1*256);
			  sndbuff[p++] = i1;
			  sndbuff[p++] = i2;
		  }
		  else sndbuff[p++] = Convert.ToByte(ilen-2);

		  // Version INTEGER 0 marks SNMPv1.
		  sndbuff[p++] = 0x02;
		  sndbuff[p++] = 0x01;
		  sndbuff[p++] = 0x00;

		  sndbuff[p++] = 0x04;
		  sndbuff[p++] = Convert.ToByte(commlen);

      Byte[] byteCommunity;

      byteCommunity = Encoding.ASCII.GetBytes(community);
      for (tempInt = 0; tempInt < byteCommunity.Length; tempInt++)
		  {
			  sndbuff[p++] = byteCommunity[tempInt];
		  }

      // Any request text other than "get" produces a GetNextRequest.
      if (request=="get") 
			  sndbuff[p++] = 0xA0;
		  else 
			  sndbuff[p++] = 0xA1;

		  // PDU content is 12 bytes of request ID (1), error status (0) and error index (0), plus
		  // the varbind list's 2-byte header and 6 + miblen - 1 bytes.
		  sndbuff[p++] = Convert.ToByte(20+miblen-1);
		  sndbuff[p++] = 0x02;
		  sndbuff[p++] = 0x04;
		  sndbuff[p++] = 0x00;
		  sndbuff[p++] = 0x00;
		  sndbuff[p++] = 0x00;
		  sndbuff[p++] = 0x01;
		  sndbuff[p++] = 0x02;
		  sndbuff[p++] = 0x01;
		  sndbuff[p++] = 0x00;
		  sndbuff[p++] = 0x02;
		  sndbuff[p++] = 0x01;
		  sndbuff[p++] = 0x00;
		  sndbuff[p++] = 0x30;
		  sndbuff[p++] = Convert.ToByte(6+miblen-1);
		  sndbuff[p++] = 0x30;
		  sndbuff[p++] = Convert.ToByte(6+ miblen -1-2);
		  sndbuff[p++] = 0x06;
		  sndbuff[p++] = Convert.ToByte(miblen-1);
		  // 0x2b is the single byte for arcs 1.3 (40*1 + 3), so the OID must start with 1.3. The
		  // loop then copies the encoded bytes from index 2, skipping those two arcs.
		  sndbuff[p++] = 0x2b;

		  for (tempInt=2; tempInt<miblen; tempInt++)
		  {
			  sndbuff[p++] = mib[tempInt];
		  }
		  sndbuff[p++] = 0x05;
		  sndbuff[p++] = 0x00;

      using (Socket s=new Socket(AddressFamily.InterNetwork,SocketType.Dgram,ProtocolType.Udp))
      {
      s.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, 4000);

        IPEndPoint ep    = new IPEndPoint(IPAddress.Parse(host), 161);
        EndPoint   epRaw = ep;

        s.SendTo(sndbuff, ilen, SocketFlags.None, ep);

        byte[] in_buffer    = new Byte[2048];
        int iRawBytesCount = s.ReceiveFrom(in_buffer, ref epRaw);

        if (iRawBytesCount <= 0)
        {
          in_buffer[0] = 0xFF;
          return in_buffer.Take(1).ToArray();
        }
        return in_buffer.Take(iRawBytesCount).ToArray();
      }
      }
      catch (Exception ex)
      {
        sndbuff[0] = 0xFF;
        return sndbuff.Take(1).ToArray();
      }
	  }

		/// <summary>
		/// Builds the same packet as prvGet, but with a SetRequest PDU whose value is a one-byte
		/// INTEGER. The host is resolved through DNS and its first address is used. The reply
		/// overwrites sndbuff, and the full 1024-byte buffer is returned. On a socket error during
		/// receive only byte 0 becomes 0xFF; errors elsewhere, such as a failed lookup, reach the
		/// caller.
		/// </summary>
		private byte[] prvSet(string request, string host, string community, string mibstring, byte inValue)
		{
      Byte[] sndbuff = new Byte[1024];
      Byte[] mib = new Byte[1024];

      int ilen;
      int fixedlen = 30;

      Int32 commlen = community.Length;
      String[] arcs = mibstring.Split(new Char[] { '.' });
      Int32 miblen = arcs.Length;

      Int32 mibindex = 0;
      int tempInt;
      int n;
      Int32 oidcount = miblen;

		  Int32 p				= 0;

		  for (tempInt=0; tempInt<oidcount; tempInt++)
		  {
			  n=	Convert.ToInt32(arcs[tempInt]);
			  if (n<=127)
			  {
				  mib[mibindex]	= Convert.ToByte(n);
				  mibindex++;
			  }
			  else
			  {
          for (int b = 28; b > 0; b -= 7)
            if ((n >> b) > 0) { mib[mibindex++] = Convert.ToByte(128 + ((n >> b) & 127)); miblen++; }
          mib[mibindex++] = Convert.ToByte(n & 127);
			  }
		  }
  
		  ilen =fixedlen+commlen+miblen -1;

		  sndbuff[p++] = 0x30;
			sndbuff[p++] = Convert.ToByte(ilen-2);

		  sndbuff[p++] = 0x02;
		  sndbuff[p++] = 0x01;
		  sndbuff[p++] = 0x00;

		  sndbuff[p++] = 0x04;
		  sndbuff[p++] = Convert.ToByte(commlen);

      byte[] byteCommunity = Encoding.ASCII.GetBytes(community);
      for (tempInt = 0; tempInt < byteCommunity.Length; tempInt++)
      {
        sndbuff[p++] = byteCommunity[tempInt];
      }

		  sndbuff[p++] = 0xa3;
			sndbuff[p++] = Convert.ToByte(21+miblen-1);
		  sndbuff[p++] = 0x02;
		  sndbuff[p++] = 0x04;
		  sndbuff[p++] = 0x00;
		  sndbuff[p++] = 0x00;
		  sndbuff[p++] = 0x00;
		  sndbuff[p++] = 0x01;
		  sndbuff[p++] = 0x02;
		  sndbuff[p++] = 0x01;
		  sndbuff[p++] = 0x00;
		  sndbuff[p++] = 0x02;
		  sndbuff[p++] = 0x01;
		  sndbuff[p++] = 0x00;
		  sndbuff[p++] = 0x30;
			// This and the varbind length are one more than in prvGet because the value takes 3
			// bytes instead of NULL's 2.
		  sndbuff[p++] = Convert.ToByte(6+miblen-1+1);
		  sndbuff[p++] = 0x30;
			sndbuff[p++] = Convert.ToByte(6 + miblen - 1 - 2 + 1);
		  sndbuff[p++] = 0x06;
		  sndbuff[p++] = Convert.ToByte(miblen-1);
		  sndbuff[p++] = 0x2b;

		  for (tempInt=2; tempInt<miblen; tempInt++)
		  {
			  sndbuff[p++] = mib[tempInt];
		  }
		  sndbuff[p++] = 0x02;
		  sndbuff[p++] = 0x01;
		  sndbuff[p++] = inValue;


      using (Socket s=new Socket(AddressFamily.InterNetwork,SocketType.Dgram,ProtocolType.Udp))
      {
			s.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, 4000);

      IPHostEntry hostInfo = System.Net.Dns.Resolve(host);

      IPEndPoint hep = new IPEndPoint(hostInfo.AddressList[0], 161);
      EndPoint ep = hep;

      s.SendTo(sndbuff, ilen, SocketFlags.None, hep);

      try
      {
        s.ReceiveFrom(sndbuff, ref ep);
      }

      catch (SocketException)
      {
        sndbuff[0] = 0xFF;
      }
      }
      return sndbuff;
		}

	  #endregion
		//////////////////////////////////////////////////////////////////////////////////

    public dfSNMPResponse snmpGetEx(string inHost, string inCommunity, string inName)
    {
      // Error -1 means prvGet returned its 0xFF marker; -2 means dfSnmpParser threw.
      try
      {
        byte[] byteRes = prvGet("get", inHost, inCommunity, inName);
        if (byteRes.Length == 1 && byteRes[0] == 0xFF)
        {
          return new dfSNMPResponse() {Error = -1};
        }
        return dfSnmpParser.ParseResponseEx(byteRes);
      }
      catch(Exception ex)
      {
        return new dfSNMPResponse() {Error = -2};
      }
    }

    public dfSNMPResponse snmpGetNextEx(string inHost, string inCommunity, string inName)
    {
      try
      {
        byte[] byteRes = prvGet("get_next", inHost, inCommunity, inName);
        if (byteRes.Length == 1 && byteRes[0] == 0xFF)
        {
          return new dfSNMPResponse() {Error = -1};
        }
        else
        {
          return dfSnmpParser.ParseResponseEx(byteRes);
        }
      }
      catch(Exception ex)
      {
        return new dfSNMPResponse() { Error = -2 };
      }
    }


    public string snmpGet(string inHost, string inCommunity, string inName)
    {
      try
      {
        // prvGet's 0xFF marker goes to ParseResponse unchanged; only an exception returns "snmp
        // error".
        byte[] byteRes = prvGet("get", inHost, inCommunity, inName);

        string strPostfix;
        return(dfSnmpParser.ParseResponse(byteRes, out strPostfix));
      }
      catch(Exception ex)
      {
        return("snmp error");
      }
    }

    public string snmpGetNext(string inHost, string inCommunity, string inName, out string outName)
    {
      // There is no catch here, so an exception from ParseResponseEx reaches the caller; outName
      // gets the OID the reply carries.
      byte[] byteRes = prvGet("get_next", inHost, inCommunity, inName);
      outName = "";
      dfSNMPResponse rs = dfSnmpParser.ParseResponseEx(byteRes);
      outName = rs.OID;
      return rs.Value;
    }


	  public string snmpSet(string inHost, string inCommunity, string inName, byte inValue)
		{
      // ParseResponse receives prvSet's full 1024-byte buffer, and nothing here catches
      // exceptions.
      byte[] byteRes = prvSet("set", inHost, inCommunity, inName,inValue);

			string strPostfix;
			return(dfSnmpParser.ParseResponse(byteRes, out strPostfix));
		}
	}
}

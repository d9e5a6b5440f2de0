using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Gallalin.PRT.Net
{
    /// <summary>
    /// store result from the snmp response
    /// </summary>
    public sealed class dfSNMPResponse
    {
        public int RequestID = 0;
        /// <summary>
        /// string representation of SNMP MIB oid.
        /// </summary>
        public string OID = "";
        /// <summary>
        /// value returned from the remote device. need to be postprocessed according to data type
        /// </summary>
        public string Value = "";
        /// <summary>
        /// error returned from the remote device. value of 0 == ALL ok
        /// </summary>
        public int Error = 0;
        /// <summary>
        /// error index returned from the remote device.  value of 0 == ALL ok
        /// </summary>
        public int ErrorIndex = 0;
    }
    /// <summary>
    /// utilitues to parase responses from the snmp agents
    /// </summary>
    public struct dfSnmpParser
    {
        /// <summary>
        /// make a list of the network layers supported by the network device as text
        /// </summary>
        /// <param name="inValue">byte value of the layer state</param>
        /// <returns></returns>
        public static List<string> GetFunctionLayers(string inValue)
        {
            List<string> lst = new List<string>();
            Int32 valInt = 0;
            try
            {
                valInt = System.Convert.ToInt32(inValue);
                if ((valInt | 0x01) == valInt) lst.Add("physical");
                if ((valInt | 0x02) == valInt) lst.Add("datalink/subnetwork");
                if ((valInt | 0x04) == valInt) lst.Add("internet");
                if ((valInt | 0x08) == valInt) lst.Add("end-to-end");
                if ((valInt | 0x10) == valInt) lst.Add("level 5");
                if ((valInt | 0x20) == valInt) lst.Add("level 6");
                if ((valInt | 0x40) == valInt) lst.Add("applications");
                return lst;
            }
            catch (Exception)
            { }
            return lst;
        }
        private static bool HasBytes(byte[] buf, int offset, int count)
        {
            return offset >= 0 && count >= 0 && offset <= buf.Length - count;
        }
        /// <summary>
        /// parses snmp response payload. fills mib and oid. returns value of snmp agent
        /// </summary>
        /// <param name="response">byte array of the response payload</param>
        /// <param name="outMib">string representation of the SNMP mib</param>
        /// <returns>value of the agent in string format. need to be postporcessed according to data type</returns>
        public static string ParseResponse(byte[] response, out string outMib)
        {
            outMib = "";
            string ret = "snmp error";

            if (response.Length < 2) return ret;
            if (response[0] == 0xFF) return ret; // was error response.

            int type, len, k, respHDRcnt, HUGE_RESPONSE;

            HUGE_RESPONSE = 0;
            respHDRcnt = 0; // count of header bytes after 0x30

            // for HUGE packet, include length in respHDRcnt (one byte)
            if (response[respHDRcnt + 1] == 0x82)
            {
                HUGE_RESPONSE = 2;
            }

            // header is 30 82 or 30 81?
            if (response[respHDRcnt + 1] == 0x82)
                respHDRcnt = respHDRcnt + 1 + HUGE_RESPONSE;
            else if (response[respHDRcnt + 1] == 0x81)
                respHDRcnt = respHDRcnt + 1 + 1;
            else
                respHDRcnt = respHDRcnt + 1;

            respHDRcnt = respHDRcnt + 2; // skip 02 01

            if (!HasBytes(response, respHDRcnt, 1)) return ret;
            respHDRcnt += response[respHDRcnt];//version
            respHDRcnt++;
            respHDRcnt++; // absolute
            if (!HasBytes(response, respHDRcnt, 1)) return ret;
            respHDRcnt += response[respHDRcnt];//community
            respHDRcnt++;

            // might be A2 please?
            if (!HasBytes(response, respHDRcnt + 1, 1)) return ret;
            if (response[respHDRcnt + 1] == 0x82)
                respHDRcnt = respHDRcnt + 1 + HUGE_RESPONSE;
            else if (response[respHDRcnt + 1] == 0x81)
                respHDRcnt = respHDRcnt + 1 + 1;
            else
                respHDRcnt = respHDRcnt + 1;

            respHDRcnt++;
            respHDRcnt++;// tag

            // IF HUGE packet, skip total size
            if (!HasBytes(response, respHDRcnt, 1)) return ret;
            respHDRcnt += response[respHDRcnt];
            respHDRcnt++;
            respHDRcnt++;// error
            if (!HasBytes(response, respHDRcnt, 1)) return ret;
            respHDRcnt += response[respHDRcnt];
            respHDRcnt++;
            respHDRcnt++;// index
            if (!HasBytes(response, respHDRcnt, 1)) return ret;
            respHDRcnt += response[respHDRcnt];
            respHDRcnt++;


            // might be 30 please?
            if (!HasBytes(response, respHDRcnt + 1, 1)) return ret;
            if (response[respHDRcnt + 1] == 0x82)
                respHDRcnt = respHDRcnt + 1 + HUGE_RESPONSE;
            else if (response[respHDRcnt + 1] == 0x81)
                respHDRcnt = respHDRcnt + 1 + 1;
            else
                respHDRcnt = respHDRcnt + 1;

            respHDRcnt++;

            // length of the variable binding may be encoded in more bytes
            if (!HasBytes(response, respHDRcnt + 1, 1)) return ret;
            if (response[respHDRcnt + 1] == 0x82)
                respHDRcnt = respHDRcnt + 1 + HUGE_RESPONSE;
            else if (response[respHDRcnt + 1] == 0x81)
                respHDRcnt = respHDRcnt + 1 + 1;
            else
                respHDRcnt++;

            respHDRcnt++;		// skip tag
            respHDRcnt++;		// skip length

            if (!HasBytes(response, respHDRcnt, 1)) return ret;
            long mibLen = response[respHDRcnt];

            int MibLim = respHDRcnt + (int)mibLen;
            if (!HasBytes(response, 0, MibLim + 1)) return ret;

            // calculate MIB from the rest of the bytes: base-128 arcs, the high bit on all but an arc's last byte
            long arc = 0;
            for (k = respHDRcnt + 3; k <= MibLim; k++)
            {
                arc = arc * 128 + (response[k] & 0x7F);
                if (response[k] < 0x80) { outMib = outMib + System.Convert.ToString(arc) + "."; arc = 0; }
            }

            // remove the last "." if present
            if (outMib.Length > 0)
            {
                if (outMib[outMib.Length-1] == '.')
                    outMib = outMib.Substring(0,outMib.Length-1);
            }
            outMib = "1.3.6." + outMib;

            // move to last data element
            respHDRcnt += response[respHDRcnt];
            respHDRcnt++;

            // the data element is either the string 04 00 or the integer 02 01 or the timeticks 43 01
            if (!HasBytes(response, respHDRcnt, 2)) return ret;
            type = response[respHDRcnt];

            // 02 81 for example....
            if (response[respHDRcnt + 1] == 0x81)
            {
                respHDRcnt = respHDRcnt + 1 + 1;
            }
            else
                respHDRcnt++;

            if (!HasBytes(response, respHDRcnt, 1)) return ret;
            len = response[respHDRcnt];

            respHDRcnt++;
            k = respHDRcnt;
            if (!HasBytes(response, k, len)) return ret;

            double sum;
            string s;
            int i, ii, iii;
            switch (type)
            {
                case 0x02:  // a number
                case 0x41:  // counter
                case 0x42:  // gauge
                case 0x43:  // timeticks
                case 0x46:  // counter64
                case 0x47:  // unsigned

                    sum = 0;
                    for (i = k; i < (k + len); i++)
                    {
                        sum = sum + (response[i]) * (Math.Pow(256, (k + len - i - 1)));
                    }
                    if (type == 0x02 && len > 0 && response[k] > 0x7F) sum -= Math.Pow(256, len); // two's complement
                    ret = System.Convert.ToString(sum);
                    break;

                case 0x06:	// OID

                    s = "1.3.6.";
                    long vArc = 0;
                    for (ii = k + 2; ii < (k + len); ii++)
                    {
                        vArc = vArc * 128 + (response[ii] & 0x7F);
                        if (response[ii] < 0x80) { s = s + vArc + '.'; vArc = 0; }
                    }

                    if (s.Length > 0)
                    {
                        if ('.' == s[s.Length-1])
                            s = s.Substring(0, s.Length - 1);
                    }

                    ret = s;
                    break;

                case 0x40:  // IP address
                    s = "";
                    for (iii = k; iii < (k + len); iii++)
                    {
                        s = s + response[iii] + '.';
                    }

                    if (s.Length > 0)
                    {
                        if ('.' == s[s.Length - 1])
                            s = s.Substring(0, s.Length - 1);
                    }

                    ret = s;
                    break;

                case 0x30:  // sequence
                    ret = "seq";
                    break;

                case 0x05:  // null
                    ret = "null";
                    break;


                default:
                    ret = System.Text.Encoding.UTF8.GetString(response, k, len);
                    break;
            }
            return ret;
        }
        /// <summary>
        /// parses snmp response payload. fills mib and oid. returns value of snmp agent
        /// </summary>
        /// <param name="response">byte array of the response payload</param>
        /// <returns>see dfSNMPResponse structure description</returns>
        public static dfSNMPResponse ParseResponseEx(byte[] response)
        {
            dfSNMPResponse result = new dfSNMPResponse();

            if (response.Length == 0) return result;
            if (response[0] == 0xFF) return result; // if was error response.

            int type, len, k, respHDRcnt;

            respHDRcnt = 0; // count of header bytes after 0x30

            respHDRcnt++;
            if (HasBytes(response, respHDRcnt, 1) && response[respHDRcnt] > 0x80) respHDRcnt += response[respHDRcnt] - 0x80; // long-form length
            respHDRcnt++;
            respHDRcnt++;

            if (!HasBytes(response, respHDRcnt, 1)) return result;
            int versionLength = response[respHDRcnt];
            respHDRcnt++;
            respHDRcnt += versionLength;//version
            respHDRcnt++; // community tag

            if (!HasBytes(response, respHDRcnt, 1)) return result;
            int communityStringLength = response[respHDRcnt];
            respHDRcnt += communityStringLength;//community

            respHDRcnt++; // tag A0 in 30 22 02 01 00 04 06 70 75 62 6C 69 63 A0 1B 02 01 00 02 01 00 02 01 00 30 10 30 0E 06 08 2B 06 01 02 01 01 01 00 05 00
            respHDRcnt++; // length
            if (HasBytes(response, respHDRcnt, 1) && response[respHDRcnt] > 0x80) respHDRcnt += response[respHDRcnt] - 0x80;

            respHDRcnt++; // request ID tag
            respHDRcnt++; // request ID length
            if (!HasBytes(response, respHDRcnt, 2)) return result;
            result.RequestID = response[respHDRcnt+1];
            respHDRcnt += response[respHDRcnt];

            respHDRcnt++; // error tag
            respHDRcnt++; // error length
            if (!HasBytes(response, respHDRcnt, 2)) return result;
            result.Error = response[respHDRcnt+1];
            respHDRcnt += response[respHDRcnt];

            respHDRcnt++; // error index tag
            respHDRcnt++; // error index length
            if (!HasBytes(response, respHDRcnt, 2)) return result;
            result.ErrorIndex = response[respHDRcnt+1];
            respHDRcnt += response[respHDRcnt];

            respHDRcnt++; // variable binding list tag 0x30
            respHDRcnt++; // variable binding list length
            if (HasBytes(response, respHDRcnt, 1) && response[respHDRcnt] > 0x80) respHDRcnt += response[respHDRcnt] - 0x80;
            respHDRcnt++;// variable binding tag 0x30
            respHDRcnt++; // variable binding length
            if (HasBytes(response, respHDRcnt, 1) && response[respHDRcnt] > 0x80) respHDRcnt += response[respHDRcnt] - 0x80;
            respHDRcnt++;// 0x06 object identifier type

            respHDRcnt++; // object identifier length

            if (!HasBytes(response, respHDRcnt, 1)) return result;
            int MibLim = response[respHDRcnt]; // get MIB   object identifier length
            respHDRcnt++;
            if (!HasBytes(response, respHDRcnt, MibLim + 2)) return result;

            int i = respHDRcnt;
            string outMib = "";
            while (i<(respHDRcnt+MibLim))
            {
                if (response[i] > 0x7F)
                {
                    int arc = 0;
                    while (response[i] > 0x7F)
                        arc = arc * 128 + response[i++] - 0x80;
                    outMib = outMib + (arc * 128 + response[i]) + ".";
                    i++;
                }
                else
                {
                    outMib = outMib + response[i] + ".";
                    i++;
                }
            }
            if (outMib.Length > 0)
            {
                if (outMib[outMib.Length - 1] == '.')
                    outMib = outMib.Substring(1, outMib.Length - 2);
                outMib = "1." + outMib;
            }

            // move to last data element
            i = respHDRcnt + MibLim;

            // the data element is either the string 04 00 or the integer 02 01 or the timeticks 43 01
            type = response[i];
            i++;

            len = response[i];
            if (len > 0x80) // long-form length: its bytes follow
            {
                int lenBytes = len - 0x80;
                len = 0;
                while (lenBytes-- > 0 && HasBytes(response, i + 1, 1))
                    len = len * 256 + response[++i];
            }

            i++;
            k = i;
            if (!HasBytes(response, k, len)) return result;

            double sum;
            string s;
            int ii, iii;
            string sret = "";
            switch (type)
            {
                case 0x02:  // a number
                case 0x41:  // counter
                case 0x42:  // gauge
                case 0x43:  // timeticks
                case 0x46:  // counter64
                case 0x47:  // unsigned

                    sum = 0;
                    for (ii = k; ii < (k + len); ii++)
                    {
                        sum = sum + (response[ii]) * (Math.Pow(256, (k + len - ii - 1)));
                    }
                    if (type == 0x02 && len > 0 && response[k] > 0x7F) sum -= Math.Pow(256, len); // two's complement
                    sret = System.Convert.ToString(sum);
                    break;

                case 0x06:	// OID

                    s = "1.3.6.";
                    long vArc = 0;
                    for (ii = k + 2; ii < (k + len); ii++)
                    {
                        vArc = vArc * 128 + (response[ii] & 0x7F);
                        if (response[ii] < 0x80) { s = s + vArc + '.'; vArc = 0; }
                    }

                    if (s.Length > 0)
                    {
                        if ('.' == s[s.Length - 1])
                            s = s.Substring(0, s.Length - 1);
                    }

                    sret = s;
                    break;

                case 0x40:  // IP adddress
                    s = "";
                    for (iii = k; iii < (k + len); iii++)
                    {
                        s = s + response[iii] + '.';
                    }

                    if (s.Length > 0)
                    {
                        if ('.' == s[s.Length - 1])
                            s = s.Substring(0, s.Length - 1);
                    }

                    sret = s;
                    break;

                case 0x30:  // sequence
                    sret = "seq";
                    break;

                case 0x05:  // null
                    sret = "null";
                    break;


                default:
                    sret = System.Text.Encoding.UTF8.GetString(response, k, len);
                    break;
            }
            result.Value = sret;
            result.OID = outMib;
            return result;
        }
        /// <summary>
        /// convert snmp agent return error code to text
        /// </summary>
        /// <returns>code as  string</returns>
        public static string GetErrorString(int inError)
        {
            switch (inError)
            {
                case -2:
                    return "Unknown exception";

                case -1:
                    return "Timeout occurred or auth error";

                case 0:
                    return "No error";

                case 1:
                    return "Response message too large to transport";

                case 2:
                    return "The name of the requested object was not found";

                case 3:
                    return "A data type in the request did not match the data type in the SNMP agent";

                case 4:
                    return "The SNMP manager attempted to set a read-only parameter";

                case 5:
                    return "General Error (some error other than the ones listed above)";
            }
            return "Unknown error";
        }
    }
}

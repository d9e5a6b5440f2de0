/*
 * Pairs a protocol number with a name and provides two static lookups. GetProtoList returns a
 * fixed short list of entries. GetName turns a protocol byte into a short lower-case name, and
 * dfAppsTable.GetProtoInfo falls back to it for protocols other than tcp and udp.
 */
using System;
using System.Collections.Generic;

namespace Gallalin.NFC.Types
{
    [Serializable]
    public class dfL4ProtoList : System.Collections.Generic.List<dfL4Proto> { }

    [Serializable]
    public class dfL4Proto
    {
        private byte m_value;
        private string m_name;

        public dfL4Proto(byte inVal, string inName)
        {
            m_value = inVal;
            m_name = inName;
        }
        public byte value
        {
            get { return m_value; }
            set { m_value = value; }
        }
        public string name
        {
            get { return m_name; }
            set { m_name = value; }
        }

    }

    /// <summary>
    /// Holds no data and serves only as a home for the static methods.
    /// </summary>
    public struct dfProtoType
    {
        /// <summary>
        /// Builds a new list on each call, so a caller can change it without affecting later calls.
        /// It covers only 1, 6, 17 and 50.
        /// </summary>
        public static dfL4ProtoList GetProtoList()
        {
            return new dfL4ProtoList {
                                        { new dfL4Proto(1, "icmp") },
                                        { new dfL4Proto(6, "tcp") },
                                        { new dfL4Proto(17, "udp") },
                                        { new dfL4Proto(50, "esp") }
                                    };
        }

        /// <summary>
        /// A number outside the switch gives "unknown " followed by its decimal value; for example,
        /// 3 gives "unknown 3". The initial value and the default case produce the same text.
        /// </summary>
        public static string GetName(byte inL4type)
        { 
            string protoName = "unknown " + inL4type.ToString();

            switch (inL4type)
            {
                case 0:
                    protoName = "ip";
                    break;
                case 1:
                    protoName = "icmp";
                    break;
                case 2:
                    protoName = "igmp";
                    break;
                case 4:
                    protoName = "ipinip";
                    break;
                case 6:
                    protoName = "tcp";
                    break;
                case 17:
                    protoName = "udp";
                    break;
                case 47:
                    protoName = "gre";
                    break;
                case 50:
                    protoName = "esp";
                    break;
                case 51:
                    protoName = "ahp";
                    break;
                case 88:
                    protoName = "eigrp";
                    break;
                case 89:
                    protoName = "ospf";
                    break;
                case 94:
                    protoName = "nos";
                    break;
                case 108:
                    protoName = "pcp";
                    break;
                default:
                    protoName = "unknown " + inL4type.ToString();
                    break;
            }
            return protoName;
        }

    }
}

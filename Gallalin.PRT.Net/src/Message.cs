/*
 * Defines message header enums and an authentication record serialized by data contract.
 */
namespace Gallalin.PRT.Net
{
    using System;
    using System.Runtime.Serialization;
    using Gallalin.PRT.Net.SNMP;

 

    /// <summary>
    /// Numbering starts at 1 (Ask=1, Answer=2, Post=3), so a default 0 matches no named value.
    /// </summary>
    public enum Header_Type { Ask = 1, Answer, Post }

    public enum Header_DataFormat { Serialize = 1, DataContract, }

	[DataContract]
    public class AuthObject
    {
        [DataMember]
        public string Version = "";
        [DataMember]
        public int Step = 0;
        [DataMember]
        public string User = "";
        [DataMember]
        public string Password = "";
        [DataMember]
        public string Hash;
        [DataMember]
        public int Authenticated = 0;
    }
}

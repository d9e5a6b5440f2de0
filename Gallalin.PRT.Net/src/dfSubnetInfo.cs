/*
 * Value record describing a subnet, holding addresses both as strings and as uint values; it does
 * no computation or consistency checking.
 */
namespace Gallalin.PRT.Net
{
   public struct dfSubnetInfo
   {
       public string StartIP;  
       public uint iStartIP;
       public string EndIP;
       public uint iEndIP;
       public uint iBroadcastAddr;
       public uint iNetworkAddr;
       public string BroadcastAddr;
       public string NetworkAddr;
       public string Mask;
       public string MaskCisco; 
       public uint UsableIPCount;
   }
}

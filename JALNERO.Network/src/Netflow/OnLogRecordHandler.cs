/*
 * Declares the handler signature for events that carry LogRecordEventArgs.
 */
using JALNERO.Network.Netflow.Int;

namespace JALNERO.Network.Netflow
{
  using JALNERO.Network.SNMP;
  using Gallalin.PRT;
  public delegate void OnLogRecordHandler(object sender, LogRecordEventArgs e);

}

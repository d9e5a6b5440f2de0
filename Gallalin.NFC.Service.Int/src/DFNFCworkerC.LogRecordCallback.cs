/*
 * Declares a private delegate type inside one part of the partial worker component.
 */
using System.ComponentModel;
using System.Data.SqlClient;
using JALNERO.Network.Netflow;
using JALNERO.Network.WinRAS;
using System.Windows.Forms;
using System.Security;

namespace Gallalin.NFC.Service.Int
{
    public partial class DFNFCworkerC : System.ComponentModel.Component
    {
        /// <summary>
        /// Takes the sender-plus-event-args shape, so any method accepting an object and
        /// LogRecordEventArgs fits it.
        /// </summary>
        private delegate void OnLogRecordCallback(object sender, LogRecordEventArgs e);
    }
}

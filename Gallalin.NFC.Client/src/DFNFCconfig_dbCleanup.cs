using System;
using System.Windows.Forms;
using GALVONOR.WP;
using DFF;
using Gallalin.NFC.Types;
using Gallalin.PRT.Net;

namespace Gallalin.NFC.Client
{
    /// <summary>
    /// Console entry that shows database cleanup status and edits whether old records are purged
    /// and after how many days.
    /// </summary>
    public class DFNFCconfig_dbCleanup : DFNFCconfig_Object
    {
        public const string ClassName = "Gallalin.NFC.Types.NFCdbCleanup";
        public bool Enabled;
        public int Length;
        public int Rest;
        public string State;
        public override void UpdatelvItem()
        {
            CanEdit = true;
            base.UpdatelvItem();
        }
        public override string GetText()
        {
            return "DB cleanup";
        }
        public override string GetStateText()
        {
            // The record count is appended only when Rest is nonzero, e.g. "Enabled: True. Days:
            // 30. State: ... Records: 120".
            return "Enabled: " + Convert.ToString(Enabled) + ". Days: " + Convert.ToString(Length) + ". State: " + State + (Rest == 0 ? "" : ". Records: "+ Rest.ToString());
        }

        public override string GetGoupName()
        {
            return "DB connections";
        }

        public override void UpdateFromService()
        {
            try
            {
                NFCdbCleanup s = (NFCdbCleanup)m_WPComm.Send(null, Header_DataFormat.jsonNewSerializerBytesCompress, GallalinNFCmsgs.serverRead_serverDbCleanup);
                if (s != null)
                {
                    Enabled = s.Enabled;
                    Length = s.Length;
                    Rest = s.Rest;
                    State = s.State;
                    if (s.Enabled)
                        ImgIndx = 13;
                    else
                        ImgIndx = 12;
                }
            }
            catch (Exception ex)
            {
                // Image 14 marks a failed read, and the state shows the exception message.
                ImgIndx = 14;
                State = ex.Message;
            }
        }
        public override bool Edit()
        {
            using (DFNFCconfig_DdbCleanup f = new DFNFCconfig_DdbCleanup())
            {
                f.Text = "DB cleanup";
                // The dialog is filled from a fresh read, not from the cached fields; a null reply
                // edits nothing.
                NFCdbCleanup s = (NFCdbCleanup)m_WPComm.Send(null, Header_DataFormat.jsonNewSerializerBytesCompress, GallalinNFCmsgs.serverRead_serverDbCleanup);
                if (s == null)
                    return false;
                f.checkBox1.Checked = s.Enabled;
                f.numericUpDown1.Value = s.Length;
                if (f.ShowDialog() == DialogResult.OK)
                {
                    Enabled = f.checkBox1.Checked;
                    Length = (int)f.numericUpDown1.Value;
                    // Only Enabled and Length are changed; the other fields read from the service
                    // go back to it unchanged.
                    s.Enabled = f.checkBox1.Checked;
                    s.Length = (int)f.numericUpDown1.Value;
                    m_WPComm.Send(null, Header_DataFormat.jsonNewSerializerBytesCompress, GallalinNFCmsgs.serverWrite_serverDbCleanup, s);
                    // Reread after writing so Rest and State reflect what the service applied.
                    UpdateFromService();
                    UpdatelvItem();
                    return true;
                }
                else
                    return false;
            }
        }

    }
}

/*
 * Shows and edits a server-side database cleanup setting as an item in the "DB connections" group.
 * UpdateFromService copies the server's enabled flag, day count, remaining record count and state
 * string into fields. GetStateText formats those fields, and the image is 13 or 12 depending on
 * the flag. Edit reads the setting again and shows a dialog for the flag and day count. On OK it
 * writes the changed object back, then rereads the setting and refreshes the item, so the shown
 * values come from the server after the write.
 */
using System;
using System.Windows.Forms;
using GALVONOR.WP;
using DFF;
using Gallalin.NFC.Types;
using Gallalin.PRT.Net;

namespace Gallalin.NFC.Client
{
    public class DFNFCconfig_dbCleanup : DFNFCconfig_Object
    {
        public const string ClassName = "Gallalin.NFC.Types.NFCdbCleanup";
        /// <summary>
        /// These four fields hold the last successful read, though Edit also sets Enabled and
        /// Length directly just before it rereads.
        /// </summary>
        public bool Enabled;
        public int Length;
        public int Rest;
        public string State;
        public override void UpdatelvItem()
        {
            // Every refresh marks the item editable before the base class updates it.
            CanEdit = true;
            base.UpdatelvItem();
        }
        public override string GetText()
        {
            return "DB cleanup";
        }
        public override string GetStateText()
        {
            // For example, Enabled true, Length 30, State "Idle" and Rest 0 give "Enabled: True.
            // Days: 30. State: Idle"; Rest 5 would append ". Records: 5".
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
                NFCdbCleanup cleanup = (NFCdbCleanup)m_WPComm.Send(null, Header_DataFormat.jsonNewSerializerBytesCompress, GallalinNFCmsgs.serverRead_serverDbCleanup);
                // A null reply keeps all four fields and the image from the previous read.
                if (cleanup != null)
                {
                    Enabled = cleanup.Enabled;
                    Length = cleanup.Length;
                    Rest = cleanup.Rest;
                    State = cleanup.State;
                    if (cleanup.Enabled)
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
            using (DFNFCconfig_DdbCleanup dialog = new DFNFCconfig_DdbCleanup())
            {
                dialog.Text = "DB cleanup";
                // The dialog is filled from a fresh read, not from the cached fields; a null reply
                // edits nothing.
                NFCdbCleanup cleanup = (NFCdbCleanup)m_WPComm.Send(null, Header_DataFormat.jsonNewSerializerBytesCompress, GallalinNFCmsgs.serverRead_serverDbCleanup);
                if (cleanup == null)
                    return false;
                dialog.checkBox1.Checked = cleanup.Enabled;
                // NumericUpDown throws ArgumentOutOfRangeException if the server's Length lies
                // outside the control's Minimum and Maximum, and nothing here catches it.
                dialog.numericUpDown1.Value = cleanup.Length;
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    Enabled = dialog.checkBox1.Checked;
                    Length = (int)dialog.numericUpDown1.Value;
                    // Only Enabled and Length change on the object read above; Rest and State go
                    // back to the server exactly as they were read.
                    cleanup.Enabled = dialog.checkBox1.Checked;
                    cleanup.Length = (int)dialog.numericUpDown1.Value;
                    m_WPComm.Send(null, Header_DataFormat.jsonNewSerializerBytesCompress, GallalinNFCmsgs.serverWrite_serverDbCleanup, cleanup);
                    // The reread overwrites the values just set; if the write threw, the exception
                    // leaves Edit before this point.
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

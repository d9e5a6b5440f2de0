/*
 * Shows and toggles a server-side short-records setting as an item in the "Aggregators" group.
 * UpdateFromService reads the setting through m_WPComm and stores a state text. It picks image 13
 * when the setting is enabled, 12 when disabled and 14 when the read throws, and sets CanStop to
 * the flag and CanStart to its opposite. Start and Stop each send a single write message and
 * report only whether that send threw.
 */
using System;
using System.Windows.Forms;
using GALVONOR.WP;
using DFF;
using Gallalin.NFC.Types;
using Gallalin.PRT.Net;

namespace Gallalin.NFC.Client
{
    public class DFNFCconfig_ShortMode : DFNFCconfig_Object
    {
        public const string ClassName = "Gallalin.NFC.Types.NFCShortMode";
        public string m_StateText = "";
        public override void UpdatelvItem()
        {
            // ImgStateIndx is reset to -1 on every refresh, before the base class updates the
            // item.
            ImgStateIndx = -1;
            base.UpdatelvItem();
        }
        public override string GetText()
        {
            return "Short records";
        }
        public override string GetStateText()
        {
            return m_StateText;
        }

        public override string GetGoupName()
        {
            return "Aggregators";
        }

        public override void UpdateFromService()
        {
            try
            {
                NFCShortMode shortMode;
                shortMode = (NFCShortMode)m_WPComm.Send(null, Header_DataFormat.jsonNewSerializerBytesCompress, GallalinNFCmsgs.serverRead_serverConfigShortModeConf);
                // A null reply leaves the state text, the start and stop flags and the image as
                // they were.
                if (shortMode != null)
                {
                    m_StateText = "Enabled: " + shortMode.Enabled.ToString();
                    CanStop = shortMode.Enabled;
                    CanStart = !shortMode.Enabled;
                    if (shortMode.Enabled)
                        ImgIndx = 13;
                    else
                        ImgIndx = 12;
                }
            }
            catch (Exception ex)
            {
                // CanStart and CanStop keep their previous values here, and the exception message
                // replaces the state text.
                ImgIndx = 14;
                m_StateText = ex.Message;
            }
        }
        public override bool Start()
        {
            try
            {
                m_WPComm.Send(null, Header_DataFormat.jsonNewSerializerBytesCompress, GallalinNFCmsgs.serverWrite_serverConfigShortModeConfOn);
                // True means only that Send returned without throwing; the reply is ignored and
                // nothing local is refreshed here.
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        public override bool Stop()
        {
            try
            {
                m_WPComm.Send(null, Header_DataFormat.jsonNewSerializerBytesCompress, GallalinNFCmsgs.serverWrite_serverConfigShortModeConfOff);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}

/*
 * Activates a licence by posting the version, a packed system ID, email and activation code to a
 * licensing server. The server's reply is unpacked, re-packed with a key made from m_kstring and
 * the system ID, and written next to the executable with a .lic extension, after which MapFSet
 * runs. User access levels are looked up in m_users by case-insensitive name and exact password,
 * both directly and through an authentication callback.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.IO;
using System.Linq;

namespace Gallalin.NFC.Service.Int
{ 
	/// <summary>
    /// Summary description for DFNFCworkerC.
	/// </summary>
	public partial class DFNFCworkerC : System.ComponentModel.Component
	{

		//--------------------------------------------------------------
		public Gallalin.NFC.Types.NFCGetLicenseResult GetComLic(string inVer, string inEmail, string inActCode)
		{
			Gallalin.NFC.Types.NFCGetLicenseResult tmpGLR = new Gallalin.NFC.Types.NFCGetLicenseResult();
			tmpGLR.Success=false;			tmpGLR.Message="Unknown error";

			// Only these three version strings pass; any other value, including null, returns the
			// failure result without contacting the server.
			if(inVer!="NFM 1.0" && inVer!="NFC 1.0" && inVer!="NFV 1.0")
			{
				tmpGLR.Message="Requested version is not allowed for this installation. : " + inVer;
				return(tmpGLR);
			}

			try
			{
				//Send Request
				string UriW="http://localhost/licensing.example/sec/get_license.aspx";
				UriW="http://licensing.example/sec/get_license.aspx";
				System.Net.HttpWebRequest wrWebRequest = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(UriW) ;   
				wrWebRequest.Method = "POST" ;   
				wrWebRequest.ContentType = "application/x-www-form-urlencoded" ;

				// The system ID, email and activation code are joined with a five-asterisk
				// separator and packed with m_kstring before sending.
				string s="cmd=Activate&ver=" + inVer + "&prm=" + GALVONOR.WP.dfHelper.PckStringA(GALVONOR.WP.dfHelper.GetSystemID(m_kversion)+"*****"+inEmail+"*****"+inActCode ,m_kstring);

				// The character count equals the byte count here because the body is written as
				// ASCII.
				wrWebRequest.ContentLength = s.Length;
	 
				System.IO.StreamWriter swWriter = new System.IO.StreamWriter(wrWebRequest.GetRequestStream(), System.Text.Encoding.ASCII);
				swWriter.Write(s);
				swWriter.Close();
	 
				//Read the response

				System.IO.StreamReader srReader = new System.IO.StreamReader(wrWebRequest.GetResponse().GetResponseStream());
				string receive_text = srReader.ReadToEnd();
				srReader.Close();

				// Only the first line of the response is used.
				receive_text=receive_text.Split( new string[]{"\r\n"} ,  StringSplitOptions.None )[0];

                receive_text = GALVONOR.WP.dfHelper.UnpStringA(receive_text, m_kstring + GALVONOR.WP.dfHelper.GetSystemID(m_kversion));
				// An empty unpacked reply counts as failure, and no licence file is written.
				if(receive_text!="")
				{
					// The file holds a fixed first line followed by the reply re-packed with the
					// same key used to unpack it.
					receive_text="1.0.18\r\n" + GALVONOR.WP.dfHelper.PckStringA(receive_text,m_kstring + GALVONOR.WP.dfHelper.GetSystemID(m_kversion)) ;
					System.IO.File.WriteAllText(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName.Replace(".exe",".lic"),receive_text);
				}
				else
				{
					tmpGLR.Success=false;					tmpGLR.Message="Received license is empty. Try again later.";
					return(tmpGLR);
				}

				tmpGLR.Success=true;				tmpGLR.Message="License received.";

				// This runs only after the licence file has been written.
				MapFSet();

				return(tmpGLR);
			}
			catch(Exception ex)
			{
				// Any network, file or unpack failure ends here and reports the exception message.
				tmpGLR.Success=false;				tmpGLR.Message=ex.Message;
				return(tmpGLR);
			}
		}

		//---------------------------------------
		public int GetAccessLevel(string user, string password)
		{
			try
			{
				// If no user matches or user is null, the lookup throws or yields a default entry,
				// and either way the method returns 0.
				return (m_users.Where(u => u.name.ToLower() == user.ToLower() && u.password == password).FirstOrDefault()).level;
			}catch(Exception ex){return 0;}
		}

        public int OnAuthUser(Gallalin.PRT.Net.AuthObject ao)
        {
            try
            {
                // This follows the same matching rule as GetAccessLevel, with 0 for no match or
                // any failure.
                return (m_users.Where(u => u.name.ToLower() == ao.User.ToLower() && u.password == ao.Password).FirstOrDefault()).level;
            }
            catch (Exception ex) { return 0; }
        }

	}
}

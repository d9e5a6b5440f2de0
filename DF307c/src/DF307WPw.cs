using System.Windows.Forms;
using GALVONOR.WP;

namespace DF307c
{
    /// <summary>
    /// Start page of the desktop: shows GallalinNFC.mht from the program's folder.
    /// </summary>
    public class DF307WPw : dfItemForm
    {
        public WebBrowser webBrowser1 = new WebBrowser();

        public DF307WPw()
        {
            webBrowser1.Dock = DockStyle.Fill;
            Controls.Add(webBrowser1);
            webBrowser1.BringToFront();
        }
    }
}

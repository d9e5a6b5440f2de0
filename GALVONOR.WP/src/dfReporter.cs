using System;
using System.Collections.Generic;
using System.Text;

using System.IO;
using System.Drawing;
using Microsoft.Reporting.WinForms;
using System.Drawing.Printing;
using System.Drawing.Imaging;
using System.Globalization;

using System.Reflection;
using System.Windows.Forms;

namespace GALVONOR.WP
{
    public class dfReporter : IDisposable
    {
        private int m_currentPageIndex;

        //----------------------------------------------------
        //Implement IDisposable interface
        //----------------------------------------------------
        public void Dispose()
        {
            //Dispose of each Stream object, of which there should be one for each Report page
            if (m_streams != null)
            {
                foreach (Stream stream in m_streams)
                    stream.Close();
                m_streams = null;
            }
        }

        //----------------------------------------------------
        //CreateStream: Return a new Stream object for Report data.
        //----------------------------------------------------
        private Stream CreateStream(string name, string fileNameExtension, Encoding encoding, string mimeType, bool willSeek)
        {
            Stream stream = new MemoryStream();
            m_streams.Add(stream);
            return stream;
        }
        //----------------------------------------------------
        //Export:
        //  Export the given report as EMF (Enhanced Metafile) pages,
        //  and save the report data to Streams.
        //----------------------------------------------------
        private void Export(LocalReport inReport, PrinterSettings inPrinterSettings)
        {
            ReportPageSettings repPageSetup = inReport.GetDefaultPageSettings();
            PageSettings pageSettings = inPrinterSettings.DefaultPageSettings;

            string deviceInfo =
              "<DeviceInfo>" +
              "  <OutputFormat>EMF</OutputFormat>" +
              "  <PageWidth>" + (repPageSetup.PaperSize.Width / 100.0).ToString(CultureInfo.InvariantCulture) + "in</PageWidth>" +
              "  <PageHeight>" + (repPageSetup.PaperSize.Height / 100.0).ToString(CultureInfo.InvariantCulture) + "in</PageHeight>" +
              "  <MarginTop>" + (repPageSetup.Margins.Top / 100.0).ToString(CultureInfo.InvariantCulture) + "in</MarginTop>" +
              "  <MarginLeft>" + (repPageSetup.Margins.Left / 100.0).ToString(CultureInfo.InvariantCulture) + "in</MarginLeft>" +
              "  <MarginRight>" + (repPageSetup.Margins.Right / 100.0).ToString(CultureInfo.InvariantCulture) + "in</MarginRight>" +
              "  <MarginBottom>" + (repPageSetup.Margins.Bottom / 100.0).ToString(CultureInfo.InvariantCulture) + "in</MarginBottom>" +
              "</DeviceInfo>";

            //Clean up from any previous use.
            Dispose();
            m_streams = new List<Stream>();

            //Create the report streams
            Warning[] warnings;
            inReport.Render("Image", deviceInfo, new CreateStreamCallback(CreateStream), out warnings);

            //Set up to print the report
            foreach (Stream stream in m_streams)
                stream.Position = 0;
        }

        //----------------------------------------------------
        //PrintPage:
        //  Handler for PrintPageEvents
        //----------------------------------------------------
        private void PrintPage(object sender, PrintPageEventArgs ev)
        {
            using (Metafile pageImage = new Metafile(m_streams[m_currentPageIndex]))
                ev.Graphics.DrawImage(pageImage, ev.PageBounds);
            m_currentPageIndex++;
            ev.HasMorePages = (m_currentPageIndex < m_streams.Count);
        }

        //----------------------------------------------------
        //Print:
        //  Send the report to the printer.
        //----------------------------------------------------
        private void Print(PrinterSettings inPrinterSettings)
        {
            try
            {
                string printerName = inPrinterSettings.PrinterName;
                if (m_streams == null || m_streams.Count == 0)
                    return;

                //Print the report streams
                PrintDocument printDoc = new PrintDocument();
                printDoc.PrinterSettings = inPrinterSettings;

                if (!printDoc.PrinterSettings.IsValid)
                {
                    string msg = string.Format(@"Can't find printer ""{0}"".", printerName);
                    MessageBox.Show(msg, "Print Error");
                    return;
                }
                printDoc.PrintPage += new PrintPageEventHandler(PrintPage);
                printDoc.PrintController = new StandardPrintController();
                printDoc.Print();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, inPrinterSettings.PrinterName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }


        private string m_FileName;
        private Stream CreateStreamFile(string name,
           string fileNameExtension, Encoding encoding,
           string mimeType, bool willSeek)
        {
            Stream stream = new FileStream(m_FileName, FileMode.Create);
            m_streams.Add(stream);
            return stream;
        }

        private void ExportToFile(LocalReport inReport, string inFormat, string inFileName)
        {
            ReportPageSettings repPageSetup = inReport.GetDefaultPageSettings();
            m_FileName = inFileName;
            string deviceInfo =
              "<DeviceInfo>" +
              "  <OutputFormat>EMF</OutputFormat>" +
              "  <PageWidth>" + (repPageSetup.PaperSize.Width / 100.0).ToString(CultureInfo.InvariantCulture) + "in</PageWidth>" +
              "  <PageHeight>" + (repPageSetup.PaperSize.Height / 100.0).ToString(CultureInfo.InvariantCulture) + "in</PageHeight>" +
              "  <MarginTop>" + (repPageSetup.Margins.Top / 100.0).ToString(CultureInfo.InvariantCulture) + "in</MarginTop>" +
              "  <MarginLeft>" + (repPageSetup.Margins.Left / 100.0).ToString(CultureInfo.InvariantCulture) + "in</MarginLeft>" +
              "  <MarginRight>" + (repPageSetup.Margins.Right / 100.0).ToString(CultureInfo.InvariantCulture) + "in</MarginRight>" +
              "  <MarginBottom>" + (repPageSetup.Margins.Bottom / 100.0).ToString(CultureInfo.InvariantCulture) + "in</MarginBottom>" +
              "</DeviceInfo>";

            // Clean up from any previous use.
            Dispose();
            m_streams = new List<Stream>();

            // Create the report streams
            Warning[] warnings;
            if (inFormat == "Excel")
                inReport.Render(inFormat, deviceInfo, CreateStreamFile, out warnings); // "Excel" "Word" "PDF"
            if (inFormat == "Word")
                inReport.Render(inFormat, deviceInfo, CreateStreamFile, out warnings); // "Excel" "Word" "PDF"
            if (inFormat == "PDF")
                inReport.Render(inFormat, deviceInfo, CreateStreamFile, out warnings); // "Excel" "Word" "PDF"

            // Close the file, so it is complete and free for other use
            foreach (Stream stream in m_streams)
                stream.Close();
        }

        public void PrintLocalReport(LocalReport inReport, PrinterSettings inPrinterSettings)
        {
            //Export the given report as EMF (Enhanced Metafile) pages
            Export(inReport, inPrinterSettings);

            //Print the report using the specified printer
            m_currentPageIndex = 0;
            Print(inPrinterSettings);
        }
        //----------------------------------------------------
        //PrintReport:
        //  Get the report from the report factory of its assembly,
        //  export it as EMF (Enhanced Metafile) pages and print it.
        //----------------------------------------------------
        public void PrintReport(dfReport inDfReport, PrinterSettings inPrinterSettings)
        {
            // Find assembly of full report.
            Assembly reportAssembly = Assembly.LoadFrom(inDfReport.AssemblyName + ".dll");
            //Get the type to use
            //Get an instance of the type
            dfReportFactory reportFactory = (dfReportFactory)reportAssembly.CreateInstance(inDfReport.AssemblyName + ".ReportFactory");

            LocalReport r = reportFactory.dfGetLocalReport(inDfReport);

            Export(r, inPrinterSettings);
            m_currentPageIndex = 0;

            Print(inPrinterSettings);
        }
        //----------------------------------------------------
        //PrepareLocalReport:
        //  Prepare a local Microsoft Report
        //----------------------------------------------------
        public void PrepareLocalReport(LocalReport inLocalReport, dfReport inDfReport)
        {
            //Find assembly of full report.
            Assembly reportAssembly = Assembly.LoadFrom(inDfReport.AssemblyName + ".dll");
            //Get the type to use
            //Get an instance of the type
            dfReportFactory reportFactory = (dfReportFactory)reportAssembly.CreateInstance(inDfReport.AssemblyName + ".ReportFactory");

            reportFactory.dfPrepareLocalReport(inLocalReport, inDfReport);
        }

        public List<string> dfGetTemplateNames(string inAssembly)
        {
            //Find assembly of full report.
            Assembly reportAssembly = Assembly.LoadFrom(inAssembly + ".dll");
            //Get the type to use
            //Get an instance of the type
            dfReportFactory reportFactory = (dfReportFactory)reportAssembly.CreateInstance(inAssembly + ".ReportFactory");
            return reportFactory.dfGetTemplateNames();
        }
        public dfReport dfGetDfReportByTemplateName(string inAssembly, string inName)
        {
            //Find assembly of full report.
            Assembly reportAssembly = Assembly.LoadFrom(inAssembly + ".dll");
            //Get the type to use
            //Get an instance of the type
            dfReportFactory reportFactory = (dfReportFactory)reportAssembly.CreateInstance(inAssembly + ".ReportFactory");
            return reportFactory.dfGetDfReportByTemplateName(inName);
        }

        //----------------------------------------------------
        //ReportSaveToFile:
        //  Save the report, in the requested format ("Excel" "Word" "PDF"), 
        //  to the specified file.
        //----------------------------------------------------
        public void ReportSaveToFile(LocalReport inReport, string inFormat, string inFileName)
        {
            ExportToFile(inReport, inFormat, inFileName);
        }

        private IList<Stream> m_streams;
    }
}

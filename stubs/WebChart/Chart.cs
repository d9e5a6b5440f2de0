// Stand-in for the web Chart of System.Web.DataVisualization (absent in Mono), for this project only:
// the members the report pages call. It draws the points as plain bars into a PNG shown as a data: URI
// <img>; an image map gives each point its tooltip and, where the series has a PostBackValue, a
// postback that raises Click with that value (#VALX = the point's X).
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Web.UI.WebControls;

namespace System.Web.UI.DataVisualization.Charting
{
    public enum SeriesChartType { Column, Bar }
    public enum ChartValueType { Date, String, Int32 }

    public class Title { public string Name { get; set; } public string Text { get; set; } }

    public class TitleCollection : Collection<Title>
    {
        public Title this[string name] { get { return this.First(t => t.Name == name); } }
    }

    public class DataPoint
    {
        public object XValue; public object YValue;
        public Color Color = Color.Empty;
    }

    public class DataPointCollection : Collection<DataPoint>
    {
        public int AddXY(object x, object y) { Add(new DataPoint { XValue = x, YValue = y }); return Count - 1; }
    }

    public class Series
    {
        public Series() { Points = new DataPointCollection(); }
        public string Name { get; set; }
        public string XValueMember { get; set; }
        public string YValueMembers { get; set; }
        public string ToolTip { get; set; }
        public string PostBackValue { get; set; }
        public SeriesChartType ChartType { get; set; }
        public ChartValueType XValueType { get; set; }
        public ChartValueType YValueType { get; set; }
        public DataPointCollection Points { get; private set; }

        internal string Format(string pattern, DataPoint p)
        {
            string x = p.XValue is DateTime ? ((DateTime)p.XValue).ToShortDateString() : Convert.ToString(p.XValue);
            return (pattern ?? "").Replace("#VALX", x).Replace("#VAL", Convert.ToString(p.YValue));
        }
    }

    public class SeriesCollection : Collection<Series>
    {
        public Series this[string name] { get { return this.First(s => s.Name == name); } }
        public Series Add(string name) { Series s = new Series { Name = name }; Add(s); return s; }
    }

    [ParseChildren(true), PersistChildren(false)]
    public class Chart : WebControl, IPostBackEventHandler
    {
        static readonly Color[] Palette = { Color.SteelBlue, Color.DarkOrange, Color.SeaGreen, Color.Firebrick, Color.MediumPurple, Color.Goldenrod };
        SeriesCollection m_Series = new SeriesCollection();
        TitleCollection m_Titles = new TitleCollection();

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public SeriesCollection Series { get { return m_Series; } }
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public TitleCollection Titles { get { return m_Titles; } }
        public object DataSource { get; set; }
        public event ImageMapEventHandler Click;

        public override void DataBind()
        {
            base.DataBind();
            DataTable t = DataSource as DataTable;
            if (t == null) return;
            foreach (Series s in m_Series.Where(a => !string.IsNullOrEmpty(a.XValueMember) && !string.IsNullOrEmpty(a.YValueMembers)))
            {
                s.Points.Clear();
                foreach (DataRow r in t.Rows) s.Points.AddXY(r[s.XValueMember], r[s.YValueMembers]);
            }
        }

        public void RaisePostBackEvent(string eventArgument)
        {
            if (Click != null) Click(this, new ImageMapEventArgs(eventArgument));
        }

        static double Num(object v) { double d; return double.TryParse(Convert.ToString(v), out d) ? d : 0; }

        protected override void Render(HtmlTextWriter writer)
        {
            int w = Width.IsEmpty ? 500 : (int)Width.Value, h = Height.IsEmpty ? 300 : (int)Height.Value;
            string titles = string.Join("\n", m_Titles.Select(t => t.Text).Where(t => !string.IsNullOrEmpty(t)));
            var xs = m_Series.SelectMany(s => s.Points.Select(p => Convert.ToString(p.XValue))).Distinct().ToList();
            double max = Math.Max(1, m_Series.SelectMany(s => s.Points).Select(p => Num(p.YValue)).DefaultIfEmpty(0).Max());
            bool bar = m_Series.Any(s => s.ChartType == SeriesChartType.Bar);
            StringBuilder map = new StringBuilder();
            using (Bitmap bmp = new Bitmap(w, h))
            using (Graphics g = Graphics.FromImage(bmp))
            using (Font f = new Font(FontFamily.GenericSansSerif, 8))
            {
                g.Clear(Color.White);
                float top = g.MeasureString(titles + "\n", f).Height + 4, left = 40, bottom = h - 30, right = w - 10;
                g.DrawString(titles, f, Brushes.Black, 4, 2);
                g.DrawRectangle(Pens.Gray, left, top, right - left, bottom - top);
                float slot = (bar ? bottom - top : right - left) / Math.Max(1, xs.Count), thick = slot * 0.8f / Math.Max(1, m_Series.Count);
                for (int i = 0; i < m_Series.Count; i++)
                {
                    Series s = m_Series[i];
                    g.FillRectangle(new SolidBrush(Palette[i % Palette.Length]), left + i * 120, h - 12, 8, 8);
                    g.DrawString(s.Name, f, Brushes.Black, left + i * 120 + 10, h - 14);
                    foreach (DataPoint p in s.Points)
                    {
                        int k = xs.IndexOf(Convert.ToString(p.XValue));
                        float len = (float)(Num(p.YValue) / max) * (bar ? right - left : bottom - top), at = slot * k + slot * 0.1f + thick * i;
                        RectangleF r = bar ? new RectangleF(left, top + at, len, thick) : new RectangleF(left + at, bottom - len, thick, len);
                        g.FillRectangle(new SolidBrush(p.Color.IsEmpty ? Palette[i % Palette.Length] : p.Color), r);
                        map.AppendFormat("<area shape=\"rect\" coords=\"{0},{1},{2},{3}\" title=\"{4}\"{5} />", (int)r.Left, (int)r.Top, (int)r.Right + 1, (int)r.Bottom + 1, HttpUtility.HtmlAttributeEncode(s.Format(s.ToolTip, p)),
                            string.IsNullOrEmpty(s.PostBackValue) ? "" : " href=\"javascript:" + HttpUtility.HtmlAttributeEncode(Page.ClientScript.GetPostBackEventReference(this, s.Format(s.PostBackValue, p))) + "\"");
                    }
                }
                for (int k = 0; k < xs.Count; k++)
                {
                    string x = xs[k]; DateTime d;
                    if (DateTime.TryParse(x, out d) && d.TimeOfDay == TimeSpan.Zero) x = d.ToString("dd.MM");
                    if (bar) g.DrawString(x, f, Brushes.Black, left + 2, top + slot * k + 1);
                    else g.DrawString(x, f, Brushes.Black, left + slot * k, bottom + 2);
                }
                g.DrawString(max.ToString("0"), f, Brushes.Black, 2, top);
                MemoryStream ms = new MemoryStream();
                bmp.Save(ms, ImageFormat.Png);
                writer.Write("<img id=\"{0}\" src=\"data:image/png;base64,{1}\" usemap=\"#{0}_map\" alt=\"\" /><map name=\"{0}_map\">{2}</map>", ClientID, Convert.ToBase64String(ms.ToArray()), map);
            }
        }
    }
}

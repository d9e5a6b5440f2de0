// Stand-in for xsp4, for this project only: Debian's mono-xsp4 4.2 cannot start on Mono 6.8 (its
// XSPWebSource and XSPWorker need Mono.Security TLS types that Mono 6.8 no longer has). Same start:
// `xsp4 --address 127.0.0.1 --port N [--root DIR] [--nonstop]`; it serves the site through Mono's
// own ASP.NET (System.Web.Hosting) from an HttpListener on that address, plain HTTP only, and maps
// "/" to the first file of the appSetting MonoServerDefaultIndexFiles (as xsp does) that exists.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Web;
using System.Web.Configuration;
using System.Web.Hosting;

namespace Xsp4StandIn
{
    public class Program
    {
        static void Main(string[] args)
        {
            string address = "127.0.0.1", port = "8080", root = Directory.GetCurrentDirectory();
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--address") address = args[i + 1];
                if (args[i] == "--port") port = args[i + 1];
                if (args[i] == "--root") root = Path.GetFullPath(args[i + 1]);
            }
            // the site's AppDomain loads this host type from the site's bin
            File.Copy(typeof(Program).Assembly.Location, Path.Combine(root, "bin", "xsp4.exe"), true);
            while (true) // anew when ASP.NET unloads the site's AppDomain (web.config or bin/ changed)
            {
                try { ((Host)ApplicationHost.CreateApplicationHost(typeof(Host), "/", root)).Run("http://" + address + ":" + port + "/", root); }
                catch (AppDomainUnloadedException) { }
            }
        }
    }

    public class Host : MarshalByRefObject
    {
        public override object InitializeLifetimeService() { return null; }

        public void Run(string prefix, string root)
        {
            string[] index = (WebConfigurationManager.AppSettings["MonoServerDefaultIndexFiles"] ?? "index.aspx,Default.aspx,default.aspx,index.html,index.htm").Split(',');
            HttpListener l = new HttpListener();
            l.Prefixes.Add(prefix);
            l.Start();
            Console.WriteLine("Listening on " + prefix + ", root: " + root);
            while (true)
            {
                HttpListenerContext c = l.GetContext();
                ThreadPool.QueueUserWorkItem(o =>
                {
                    string path = HttpUtility.UrlDecode(c.Request.Url.AbsolutePath);
                    if (path.EndsWith("/"))
                        path += index.Select(a => a.Trim()).FirstOrDefault(a => File.Exists(Path.Combine(root + path, a))) ?? "";
                    HttpRuntime.ProcessRequest(new Request(c, path, root));
                });
            }
        }
    }

    public class Request : HttpWorkerRequest
    {
        HttpListenerContext m_c;
        string m_path, m_root;
        MemoryStream m_body = new MemoryStream();

        public Request(HttpListenerContext c, string path, string root) { m_c = c; m_path = path; m_root = root; }

        public override string GetUriPath() { return m_path; }
        public override string GetFilePath() { return m_path; }
        public override string GetPathInfo() { return ""; }
        public override string GetQueryString() { return m_c.Request.Url.Query.TrimStart('?'); }
        public override string GetRawUrl() { return m_c.Request.RawUrl; }
        public override string GetHttpVerbName() { return m_c.Request.HttpMethod; }
        public override string GetHttpVersion() { return "HTTP/" + m_c.Request.ProtocolVersion; }
        public override string GetRemoteAddress() { return m_c.Request.RemoteEndPoint.Address.ToString(); }
        public override int GetRemotePort() { return m_c.Request.RemoteEndPoint.Port; }
        public override string GetLocalAddress() { return m_c.Request.LocalEndPoint.Address.ToString(); }
        public override int GetLocalPort() { return m_c.Request.LocalEndPoint.Port; }
        public override string GetServerName() { return m_c.Request.Url.Host; }
        public override string GetAppPath() { return "/"; }
        public override string GetAppPathTranslated() { return m_root + "/"; }
        public override string GetFilePathTranslated() { return MapPath(m_path); }
        public override string MapPath(string virtualPath) { return Path.Combine(m_root, virtualPath.TrimStart('/')); }
        public override string GetKnownRequestHeader(int index) { return m_c.Request.Headers[GetKnownRequestHeaderName(index)]; }
        public override string GetUnknownRequestHeader(string name) { return m_c.Request.Headers[name]; }
        public override string[][] GetUnknownRequestHeaders()
        {
            return m_c.Request.Headers.AllKeys.Where(a => GetKnownRequestHeaderIndex(a) < 0).Select(a => new[] { a, m_c.Request.Headers[a] }).ToArray();
        }
        public override int ReadEntityBody(byte[] buffer, int size) { return m_c.Request.InputStream.Read(buffer, 0, size); }
        public override void SendStatus(int statusCode, string statusDescription) { m_c.Response.StatusCode = statusCode; m_c.Response.StatusDescription = statusDescription; }
        public override void SendKnownResponseHeader(int index, string value) { SendUnknownResponseHeader(GetKnownResponseHeaderName(index), value); }
        public override void SendUnknownResponseHeader(string name, string value)
        {
            if (name == "Content-Type") m_c.Response.ContentType = value;
            else if (name == "Location") m_c.Response.RedirectLocation = value;
            else if (name != "Content-Length" && name != "Transfer-Encoding" && name != "Connection") m_c.Response.Headers.Add(name, value);
        }
        public override void SendResponseFromMemory(byte[] data, int length) { m_body.Write(data, 0, length); }
        public override void SendResponseFromFile(string filename, long offset, long length)
        {
            byte[] b = File.ReadAllBytes(filename);
            m_body.Write(b, (int)offset, (int)(length < 0 ? b.Length - offset : length));
        }
        public override void SendResponseFromFile(IntPtr handle, long offset, long length) { }
        public override void FlushResponse(bool finalFlush) { }
        public override void EndOfRequest()
        {
            m_c.Response.ContentLength64 = m_body.Length;
            m_body.Position = 0;
            m_body.CopyTo(m_c.Response.OutputStream);
            m_c.Response.Close();
        }
    }
}

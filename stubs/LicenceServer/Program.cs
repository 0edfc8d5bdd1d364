// Stand-in for the vendor's licence servers that the registration screens call (the
// "LicenceServer" app setting points them here). It refuses every request:
//   /service.aspx?ctype=actgenerate  -> "Invalid Product SL Number" (no activation key)
//   /service.aspx?ctype=actsave      -> "Refused" (anything but "Success")
//   /ClientAccess/ClientAccess.aspx  -> "0" (anything but 1)
// Usage: LicenceServer.exe [prefix], default http://localhost:8095/
using System;
using System.Net;
using System.Text;

namespace LicenceServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(args.Length > 0 ? args[0] : "http://localhost:8095/");
            listener.Start();
            Console.WriteLine("Licence server stand-in: every request is refused.");
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                string ctype = context.Request.QueryString["ctype"];
                string reply = ctype == "actgenerate" ? "Invalid Product SL Number" : ctype == "actsave" ? "Refused" : "0";
                byte[] data = Encoding.UTF8.GetBytes(reply);
                context.Response.ContentType = "text/plain";
                context.Response.OutputStream.Write(data, 0, data.Length);
                context.Response.Close();
            }
        }
    }
}

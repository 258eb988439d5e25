/*
 * Serves a verification image. Each request draws a fresh random four-digit code, stores it in
 * Session["CheckCode"] for a later comparison, and answers a 64 by 26 pixel PNG of it.
 * IRequiresSessionState gives the handler a writable session.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Web;
using System.Web.SessionState;

namespace Northwind.Web.Service
{
    /// <summary>
    /// 验证码: puts a new random 4-digit code into Session["CheckCode"], which Login compares, and
    /// answers a PNG image of it.
    /// </summary>
    public class CheckCode : IHttpHandler, IRequiresSessionState
    {
        private static readonly Random random = new Random();

        public bool IsReusable
        {
            get { return false; }
        }

        public void ProcessRequest(HttpContext context)
        {
            string code;
            // The single Random is shared by all requests and is not thread-safe, so draws are
            // serialized. D4 zero-pads, so 42 becomes "0042" and codes run from 0000 to 9999.
            lock (random)
                code = random.Next(10000).ToString("D4");
            context.Session["CheckCode"] = code;

            using (Bitmap image = new Bitmap(64, 26))
            using (Graphics graphics = Graphics.FromImage(image))
            using (Font font = new Font(FontFamily.GenericSansSerif, 16, FontStyle.Bold, GraphicsUnit.Pixel))
            using (MemoryStream png = new MemoryStream())
            {
                graphics.Clear(Color.White);
                graphics.DrawString(code, font, Brushes.DarkBlue, 6, 3);
                image.Save(png, ImageFormat.Png);
                context.Response.ContentType = "image/png";
                context.Response.BinaryWrite(png.ToArray());
            }
        }
    }
}

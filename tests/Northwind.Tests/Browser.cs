/*
 * Runs IHttpHandler objects in-process as if ASP.NET hosted them at WebRoot, and captures each
 * response body. Every Call builds a new HttpContext but reuses the session container and forms
 * ticket kept on this Browser, so the handlers see one visitor across calls. CheckCode and Login
 * build on Call: the code a handler stores in the session is read back and sent in the next
 * request of that same session.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Text;
using System.Web;
using System.Web.Hosting;
using System.Web.Security;
using System.Web.SessionState;
using Northwind.Web.Service;

namespace Northwind.Tests
{
    /// <summary>
    /// Calls handlers as the host does: one request each, a session kept across calls until it is
    /// abandoned, and the forms login taken from the cookie that Login set.
    /// </summary>
    public class Browser
    {
        public static readonly string WebRoot = Path.Combine(StandInFixture.Root, "Northwind.Web.Service");
        HttpSessionStateContainer session;
        string ticket;
        public HttpContext Context;
        public byte[] Body;

        static Browser()
        {
            // These entries give System.Web the application's virtual and physical root; they are
            // set before the first HttpContext below is built.
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            AppDomain.CurrentDomain.SetData(".appPath", WebRoot + "/");
            // The first HttpContext makes System.Web read the configuration as a web application's;
            // the tests' own App.config (the stand-in's port) is put back for the handlers.
            PropertyInfo own = typeof(ConfigurationManager).GetProperty("ConfigurationSystem", BindingFlags.NonPublic | BindingFlags.Static);
            // This value must be read before the next line, which swaps the configuration system
            // out.
            object tests = own.GetValue(null, null);
            new HttpContext(new SimpleWorkerRequest("/", WebRoot, "", "", TextWriter.Null));
            typeof(ConfigurationManager).GetMethod("ChangeConfigurationSystem", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new[] { tests });
        }

        class Request : SimpleWorkerRequest
        {
            readonly MemoryStream body;
            public Request(string page, string query, MemoryStream body) : base("/", WebRoot, page, query, TextWriter.Null) { this.body = body; }
            public override string MapPath(string path) { return WebRoot + "/" + path.TrimStart('/'); }
            public override void SendResponseFromMemory(byte[] data, int length) { body.Write(data, 0, length); }
        }

        public string Call(IHttpHandler handler, string query)
        {
            MemoryStream body = new MemoryStream();
            // The page name is the handler's type name plus .ashx, e.g. CheckCode.ashx.
            // HttpContext.Current is set too, so code that reads the static context sees this
            // request.
            HttpContext context = Context = HttpContext.Current = new HttpContext(new Request(handler.GetType().Name + ".ashx", query, body));
            // A session is made only on the first call, or after the handler abandoned it or
            // NewSession cleared it: a new 32-hex-digit id, a 20-minute timeout, cookie mode,
            // in-process.
            if (session == null || session.IsAbandoned)
                session = new HttpSessionStateContainer(Guid.NewGuid().ToString("N"), new SessionStateItemCollection(), new HttpStaticObjectsCollection(),
                    20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false);
            SessionStateUtility.AddHttpSessionStateToContext(context, session);
            // Without a ticket the user is an anonymous principal with an empty name; otherwise
            // the kept cookie value is decrypted into a FormsIdentity with no roles.
            context.User = ticket == null ? new GenericPrincipal(new GenericIdentity(""), new string[0])
                : new GenericPrincipal(new FormsIdentity(FormsAuthentication.Decrypt(ticket)), new string[0]);
            handler.ProcessRequest(context);
            // Only a response that sets the forms cookie changes the kept ticket; an emptied
            // cookie becomes null below, which drops the login for later calls.
            if (context.Response.Cookies.AllKeys.Contains(FormsAuthentication.FormsCookieName))
                ticket = context.Response.Cookies[FormsAuthentication.FormsCookieName].Value;
            ticket = string.IsNullOrEmpty(ticket) ? null : ticket;
            // Flush comes before reading the stream because it sends the buffered output through
            // SendResponseFromMemory.
            context.Response.Flush();
            Body = body.ToArray();
            return Encoding.UTF8.GetString(Body);
        }

        public object Session(string name)
        {
            // Reads from the context of the last Call, so a Call must come first; after NewSession
            // it still shows the old session until the next Call.
            return Context.Session[name];
        }

        /// <summary>A new session, as when the session times out; the forms cookie stays.</summary>
        public void NewSession()
        {
            session = null;
        }

        public string CheckCode()
        {
            Call(new CheckCode(), "");
            return (string)Session("CheckCode");
        }

        public string Login(string name, string password, string code)
        {
            string submitData = "{\"username\":\"" + name + "\",\"pwd\":\"" + password + "\",\"checkcode\":\"" + code + "\"}";
            return Call(new _AdminLoginService(), "method=Login&submitData=" + Uri.EscapeDataString(submitData));
        }

        public static Browser LoggedIn(string password = "admin")
        {
            Browser browser = new Browser();
            // browser.CheckCode() runs as an argument before Login does, so the code it stored
            // sits in the same session that Login reads.
            browser.Login("admin", password, browser.CheckCode());
            return browser;
        }
    }
}

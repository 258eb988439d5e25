/*
 * Drives _AdminLoginService, CheckCode and ShippersService through Browser and checks the JSON
 * each returns and the session state it leaves. Logins take a fresh code from CheckCode. The tests
 * share one database, so a test that changes the admin password sets it back.
 */
using System.IO;
using System.Linq;
using Mammonth.Common;
using Newtonsoft.Json.Linq;
using Northwind.Web.Service;
using Xunit;

namespace Northwind.Tests
{
    [Collection("database")]
    public class LoginServiceTests
    {
        /// <summary>
        /// args is appended as it is, so when given it must start with &amp;.
        /// </summary>
        static JObject Admin(Browser browser, string method, string args = "")
        {
            return JObject.Parse(browser.Call(new _AdminLoginService(), "method=" + method + args));
        }

        [Fact]
        public void TheCaptchaCodeLogsIn()
        {
            Browser browser = new Browser();
            string code = browser.CheckCode();
            Assert.Matches("^[0-9]{4}$", code);
            Assert.Equal("image/png", browser.Context.Response.ContentType);
            // The first four bytes are the PNG file signature.
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, browser.Body.Take(4));

            Assert.Equal("登录成功", (string)JObject.Parse(browser.Login("admin", "admin", code))["message"]);
            LoginAdminStruct login = (LoginAdminStruct)browser.Session("LoginAdminStruct");
            Assert.Equal("admin", login.UserName);
            Assert.Equal(1, login.RightGroupID);
        }

        [Fact]
        public void LoginFailsWithAWrongCodeOrPassword()
        {
            Browser browser = new Browser();
            string code = browser.CheckCode();
            // A wrong code is any four digits other than the real one: 4321 if the code happens to
            // be 1234.
            Assert.Equal("验证码输入错误", (string)JObject.Parse(browser.Login("admin", "admin", code == "1234" ? "4321" : "1234"))["error"]);
            Assert.StartsWith("登录失败", (string)JObject.Parse(browser.Login("admin", "wrong", code))["error"]);
            // The right code now fails, so a login attempt uses up the code even when the password
            // was wrong.
            Assert.Equal("验证码输入错误", (string)JObject.Parse(browser.Login("admin", "admin", code))["error"]);
            // The value SafeConfig.GetMD5 gives for admin is refused as a password; a fresh code
            // is used so that only the password can be at fault.
            Assert.StartsWith("登录失败", (string)JObject.Parse(browser.Login("admin", SafeConfig.GetMD5("admin"), browser.CheckCode()))["error"]);
            Assert.Null(browser.Session("LoginAdminStruct"));
            Assert.False((bool)Admin(browser, "GetOnLineUser")["LoginState"]);
        }

        [Fact]
        public void OnlineStateUserDataAndLogout()
        {
            Browser browser = Browser.LoggedIn();
            Assert.True((bool)Admin(browser, "GetOnLineUser")["LoginState"]);
            JObject user = Admin(browser, "GetUserData");
            Assert.Equal("admin", (string)user["UserName"]);
            Assert.Equal("Y", (string)user["AccessPower"]["IsEdit"]);

            browser.NewSession();
            // After the session is dropped, the forms ticket kept by Browser still reports the
            // user as online.
            Assert.True((bool)Admin(browser, "GetOnLineUser")["LoginState"]);

            Assert.Equal("y", browser.Call(new _AdminLoginService(), "method=Logout"));
            Assert.False((bool)Admin(browser, "GetOnLineUser")["LoginState"]);
            Assert.NotNull(Admin(browser, "GetUserData")["error"]);
        }

        [Fact]
        public void ChangedPassWordNeedsTheOldPassword()
        {
            Browser browser = Browser.LoggedIn();
            Assert.NotNull(Admin(browser, "ChangedPassWord", "&PassWord=secret&OldPassWord=wrong")["error"]);
            Assert.NotNull(Admin(browser, "ChangedPassWord", "&PassWord=secret&OldPassWord=admin")["message"]);
            // A new Browser that logs in with the old password gets no LoginAdminStruct.
            Assert.Null(Browser.LoggedIn().Session("LoginAdminStruct"));
            Browser again = Browser.LoggedIn("secret");
            // Puts admin back, which later tests in the shared database expect from LoggedIn(); a
            // failure before this line leaves secret in place.
            Assert.NotNull(Admin(again, "ChangedPassWord", "&PassWord=admin&OldPassWord=secret")["message"]);
        }

        [Fact]
        public void MenusListTheEnabledItems()
        {
            Browser browser = new Browser();
            // Without a login the tree is the literal empty array.
            Assert.Equal("[]", browser.Call(new _AdminLoginService(), "method=GetSysMenuTree"));
            browser = Browser.LoggedIn();
            JObject toolbar = Admin(browser, "GetSysMenuToolBar");
            Assert.Equal(7, toolbar["MenuItems"].Count());
            Assert.Equal("CustomersService.ashx?method=SearchCustomerss", (string)toolbar["MenuItems"][0]["url"]);
            Assert.Equal("Northwind", (string)toolbar["title"]);
            string tree = File.ReadAllText(Path.Combine(Browser.WebRoot, "Admin", "CommonData", "_Default", "systemtreemenu.txt"));
            // When logged in, the tree is the file's text returned character for character.
            Assert.Equal(tree, browser.Call(new _AdminLoginService(), "method=GetSysMenuTree"));
        }

        [Fact]
        public void RequestsWithoutMethodLoginOrKnownMethodAnswerTheirError()
        {
            Browser browser = new Browser();
            // With no method parameter the reply is compared as literal text, not parsed as JSON.
            Assert.Equal("{error:\"没有必须的参数\"}", browser.Call(new ShippersService(), ""));
            Assert.Equal("1000", (string)JObject.Parse(browser.Call(new ShippersService(), "method=GetShipperss"))["code"]);
            browser = Browser.LoggedIn();
            // Code 1000 came from an anonymous call; 1100 comes from a logged-in call with a
            // method the service lacks.
            Assert.Equal("1100", (string)JObject.Parse(browser.Call(new ShippersService(), "method=Nothing"))["code"]);
            Assert.StartsWith("没有找到方法", (string)Admin(browser, "Nothing")["error"]);
        }
    }
}

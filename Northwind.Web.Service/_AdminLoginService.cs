/*
 * Handles administrator sign-in and session-backed admin UI data as an HTTP handler with session
 * access. ProcessRequest takes a method name from the method or do parameter, looks up a public
 * method of that name by reflection, and invokes it without arguments. A missing method or a
 * thrown exception becomes a JSON error through OutputError. Login stores a LoginAdminStruct in
 * Session and issues a forms-authentication cookie. Later calls read that session entry, and
 * CheckAdminToAutoLogin rebuilds it from the cookie when the session has expired; Logout clears
 * both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Mammonth.Common;
using Northwind.Model;
using Northwind.BLL;

using System.Web;
using System.Web.SessionState;
using System.Web.Security;
using System.Collections;

namespace Northwind.Web.Service
{
    public class _AdminLoginService : IHttpHandler, IRequiresSessionState
    {
        #region ashx 基础方法，不用理他

        /// <summary>
        /// 您将需要在您的网站的 web.config 文件中配置此处理程序 
        /// 并向 IIS 注册它(IIS 7+)，然后才能进行重用。
        /// </summary>
        public bool IsReusable
        {
            get
            {
                return false;
            }
        }

        public void ProcessRequest(System.Web.HttpContext context)
        {
            string strMethod = context.Request["method"];
            if (string.IsNullOrEmpty(strMethod))
            {
                // The do parameter is consulted only when method is empty; if neither is present,
                // the request gets an empty response.
                strMethod = context.Request["do"];
            }

            if (string.IsNullOrEmpty(strMethod))
                return;


            //通过反射调用对应的 方法
            Type thisType = GetType();
            // GetMethod(string) matches public methods by exact, case-sensitive name, so private
            // helpers such as OutputError and SetLoginStruct cannot be reached this way.
            System.Reflection.MethodInfo theMethod = thisType.GetMethod(strMethod);

            if (theMethod == null)
            {
                OutputError(string.Format("没有找到方法:{0}", strMethod));
            }
            else
            {
                try
                {
                    // Targets must be parameterless because no arguments are passed. Exceptions
                    // they throw arrive wrapped in TargetInvocationException, and that wrapper's
                    // Message is what reaches OutputError.
                    theMethod.Invoke(this, null);
                }
                catch (Exception thrownException)
                {
                    OutputError(thrownException.Message);
                }
                finally
                {
                    this.AfterInvoke(strMethod);
                }
            }
        }

        protected void AfterInvoke(string methodName)
        {
        
        }

        #endregion

        public void Login()
        {
            string submitData = HttpContext.Current.Request["submitData"];

            Hashtable objValue = (Hashtable)JSON.Decode(submitData);
            string username = Convert.ToString(objValue["username"]);
            string password = Convert.ToString(objValue["pwd"]);
            string checkcode = Convert.ToString(objValue["checkcode"]);

            // The check code must already be in Session and match exactly, including case;
            // otherwise login stops before any credential lookup.
            if (HttpContext.Current.Session["CheckCode"] == null || checkcode != HttpContext.Current.Session["CheckCode"].ToString())
            {
                OutputError("验证码输入错误");
                return;
            }
            // The code is cleared only after a match, so one check code serves a single successful
            // verification.
            HttpContext.Current.Session["CheckCode"] = null;
            
            password = SafeConfig.GetMD5(password);

            AdminBLL bll = new AdminBLL();

            Admin model = bll.Exists(username, password);
            if (model != null)
            {
                // A persistent auth cookie is issued here because SetLoginStruct's flag defaults
                // to true.
                SetLoginStruct(model);
                HttpContext.Current.Response.Write("{\"message\":\"登录成功\"}");
            }
            else
            {
                string errorText = bll.GetLastError();

                OutputError(string.Format("登录失败,请检查账号密码是否正确:{0}", errorText));
            }
        }

        public void Logout()
        {
            //清理Session
            if (HttpContext.Current.Session["LoginAdminStruct"] != null)
            {
		        // Abandon ends the session only after the request completes, so the entry is
		        // nulled first to make the logout visible to the rest of this request.
		        HttpContext.Current.Session["LoginAdminStruct"] = null;
            }

            //清理登陆状态
            HttpContext.Current.Session.Abandon();
            // Removing the forms cookie also stops CheckAdminToAutoLogin from restoring the
            // session on the next request.
            FormsAuthentication.SignOut();
            HttpContext.Current.Response.Write("y");
        }



        public void ChangedPassWord()
        {


            if (HttpContext.Current.Session["LoginAdminStruct"] != null)
            {
                LoginAdminStruct loginAdmin = (LoginAdminStruct)HttpContext.Current.Session["LoginAdminStruct"];
                string strUser = loginAdmin.UserName;

                string PassWord = HttpContext.Current.Request["PassWord"];
                string OldPassWord = HttpContext.Current.Request["OldPassWord"];
                //32位MD5
                PassWord = SafeConfig.GetMD5(PassWord);
                OldPassWord = SafeConfig.GetMD5(OldPassWord);
                
                AdminBLL bll = new AdminBLL();
                if (bll.ChengedPwd(strUser, PassWord, OldPassWord))
                {
                    HttpContext.Current.Response.Write("{\"message\":\"登录成功\"}");
                }
                else
                {
                    string textError = bll.GetLastError();

                    OutputError(string.Format("保存修改密码失败:{0}", textError));
                }
            }
            else
            {
		OutputError("还没有登录或者登录已经超时！");
            }
        }


        /// <summary>
        /// 获取在线管理员数据
        /// </summary>
        public void GetUserData()
        {
            if (HttpContext.Current.Session["LoginAdminStruct"] == null)
            {
                OutputError("还没有登录或者登录已经超时！");
                return;
            }

            LoginAdminStruct loginAdmin = (LoginAdminStruct)HttpContext.Current.Session["LoginAdminStruct"];
            
            // Every call overwrites AccessPower with this fixed table, which sets IsQuery, IsEdit
            // and IsDele to Y and Bstop to false, whatever RightGroupID holds.
            string Max = "{\"msg\":\"默认权限\",IsQuery: \"Y\", \"IsEdit\":\"Y\", \"IsDele\": \"Y\", \"Bstop\": false }";
            loginAdmin.AccessPower = JSON.Decode<Hashtable>(Max);

            HttpContext.Current.Response.Write(JSON.Encode(loginAdmin));

        }

        public void GetOnLineUser()
        {
	        // Because the auto-login runs first, a valid auth cookie with an expired session
	        // reports LoginState true rather than a timeout.
	        CheckAdminToAutoLogin();
            
            StringBuilder sb = new StringBuilder();
	        sb.Append("{");
            if (HttpContext.Current.Session["LoginAdminStruct"] != null)
	        {
		        sb.Append("LoginState:true,Message:\"在线\"");
	        }
            else
	        {
		        sb.Append("LoginState:false,Message:\" 超时\"");
	        }
	        sb.Append("}");

            string result = sb.ToString();
            HttpContext.Current.Response.Write(result);

        }

        private static void SetLoginStruct(Northwind.Model.Admin model, bool bFristLogin = true)
        {
            // A null model, as when GetOneByName finds nobody, leaves the session untouched.
            if (model == null) return;

            LoginAdminStruct loginStruct = new LoginAdminStruct();
            loginStruct.SessionID = HttpContext.Current.Session.SessionID;
            loginStruct.UserName = model.Name;
            loginStruct.RightGroupID = model.RightGroupID;

            HttpContext.Current.Session["LoginAdminStruct"] = loginStruct;

            //只有第一次登录的时候才会写入cookie
            if (bFristLogin)
            {
                // The true argument makes the cookie persistent; auto-login passes false for the
                // flag, so an existing cookie is not reissued.
                FormsAuthentication.SetAuthCookie(loginStruct.UserName, true);
            }
        }

        public static void CheckAdminToAutoLogin()
        {

            // Only authenticated requests without a session entry trigger a lookup by the cookie's
            // user name.
            if (HttpContext.Current.User.Identity.IsAuthenticated)
            {
                //加载session
                if (HttpContext.Current.Session["LoginAdminStruct"] == null)
                {
                    string userName = HttpContext.Current.User.Identity.Name;

                    var bll = new AdminBLL();
                    Admin model = bll.GetOneByName(userName);

                    SetLoginStruct(model, false);
                }
            }

        }

        /// <summary>
        /// 读系统菜单工具条配置
        /// </summary>
        public void GetSysMenuToolBar()
        {
            StringBuilder sb = new StringBuilder();

            if (HttpContext.Current.Session["LoginAdminStruct"] != null)
            {
                LoginAdminStruct loginAdmin = (LoginAdminStruct)HttpContext.Current.Session["LoginAdminStruct"];

                //out put menu toolbar
                string strStyleDir = HttpContext.Current.Server.MapPath("/");
                string strConfigPath = strStyleDir + @"Admin\CommonData\";

                string menuToolbar = Template.ReadJSON(strConfigPath + @"_Default\systemtoolbar.txt");
                var menuItems = JSON.Decode<IList<MenuSetInfo>>(menuToolbar);


                string Toolbar = Template.ReadJSON(strConfigPath + @"_Default\adornment.txt");

                sb.Append("{");

                //menu tollbar
                sb.AppendFormat("MenuItems:[");
                bool itemWritten = false;
                for (int i = 0; i < menuItems.Count; i++)
                {
                    // Admins whose RightGroupID is 0 get an empty MenuItems array; others get
                    // every item with enable set.
                    if (loginAdmin.RightGroupID != 0)
                    {
                        if (menuItems[i].enable)
                        {
                            // The flag inserts commas only between written items, so skipped
                            // disabled entries leave no stray separators.
                            if (itemWritten)
                            {
                                sb.Append(",");
                            }
                            sb.Append("{");
                            sb.AppendFormat("id: \"{0}\",iconCls: \"{1}\", text: \"{2}\" ,  url:\"{3}\"", menuItems[i].id, menuItems[i].icon, menuItems[i].name, menuItems[i].target);
                            sb.Append("}");
                            itemWritten = true;
                        }
                    }
                }
                sb.Append("]");

                if (!string.IsNullOrEmpty(Toolbar))
                {
                    if (Toolbar.Length > 2)
                    {
                        // The first and last characters are cut and single quotes are swapped for
                        // double; for example, {a:'b'} becomes a:"b", which is then appended as
                        // further members. Content of two characters or fewer is skipped.
                        Toolbar = Toolbar.Substring(1, Toolbar.Length - 2).Replace("'", "\"");

                        sb.Append(",");
                        sb.Append(Toolbar);
                    }
                }

                sb.Append("}");

            }
            else
            {
		        // Without a session the reply is an empty array, while a signed-in reply is an
		        // object, so clients must handle both shapes.
		        sb.Append("[]");
            }


            string result = sb.ToString();
            HttpContext.Current.Response.Write(result);

        }


        //系统菜单
        public void GetSysMenuTree()
        {
	        if (HttpContext.Current.Session["LoginAdminStruct"] != null )
	        {
		        string strStyleDir = HttpContext.Current.Server.MapPath("/");
                string strConfigPath = strStyleDir + @"Admin\CommonData\";

		        string strMenus = Template.ReadJSON(strConfigPath + @"_Default\systemtreemenu.txt");
		        
                HttpContext.Current.Response.Write(strMenus);
	        }
            else
            {
                HttpContext.Current.Response.Write("[]");
            }
         
        }


        //错误显示
        private void OutputError(string errMsg, string errCode = "1000")
        {
            Hashtable response = new Hashtable();
            response["error"] = errMsg;
            // The same values go under two pairs of keys, error/message and code/errorCode, with
            // code 1000 unless another is given.
            response["code"] = errCode;
            response["errorCode"] = errCode;
            response["message"] = errMsg;
            response["stackTrace"] = "";
            string responseText = JSON.Encode(response);
            // Clear discards output already buffered in this request, such as partial text from a
            // method that threw, so the error object is the whole body.
            HttpContext.Current.Response.Clear();
            HttpContext.Current.Response.Write(responseText);
        }


    }
}

/*
 * Routes each request to a public method of the concrete handler, named by "do" or, if that is
 * empty, by "method". BeforeInvoke must first find "LoginAdminStruct" in session, which is why the
 * handler requests session state. Before any method runs, a missing name, a missing login (code
 * 1000) or an unknown method (code 1100) is answered with a short error object. Exceptions from
 * the invoked method are logged and returned as JSON rather than rethrown.
 */
using System;
using System.Collections;
using System.Web;
using Mammonth.Common;
using System.Web.SessionState;
using System.Reflection;

namespace Northwind.Web.Service
{
    public class _AshxBasePage :  IHttpHandler, IRequiresSessionState
    {
        private LoginAdminStruct userStruct;

        public void ProcessRequest(HttpContext context)
        {
            string operStr = "";
            string errorMsg;
            string errorCode;
            if (!string.IsNullOrEmpty(context.Request["do"]))
            {
                operStr = context.Request["do"];
            }
            else if (!string.IsNullOrEmpty(context.Request["method"]))
            {
                operStr = context.Request["method"];
            }
            else
            {
                context.Response.Write("{error:\"没有必须的参数\"}");
                return;
            }
            if (!BeforeInvoke(operStr, out errorMsg, out errorCode))
            {
                context.Response.Write("{error:\"" + errorMsg + "\",code:"+errorCode+"}");
                return;
            }
            // GetMethod matches a public method by exact, case-sensitive name on the runtime type,
            // so "do=GetOrders" reaches OrdersService.GetOrders. Invoke passes no arguments, which
            // fits only parameterless methods.
            MethodInfo method = GetType().GetMethod(operStr);
            if (method == null)
            {
                context.Response.Write("{error:\"没有找到方法" + operStr+"\",code:1100}");
                return;
            }

            try
            {
                method.Invoke(this, null);
            }
            catch (Exception ex)
            {
                 // Invoke wraps the target's exception in TargetInvocationException, so
                 // GetBaseException supplies the innermost message. The "message" field still
                 // carries the outer exception's stack trace.
                 Exception baseE = ex.GetBaseException();
                errorMsg = baseE != null ? baseE.Message : ex.Message;
                System.Collections.Hashtable hash = new System.Collections.Hashtable();
                hash["error"] = errorMsg;
                hash["code"] = "";
                hash["message"] = ex.StackTrace;
                    LogHelper.CreateLog(errorMsg, context.Request.FilePath, operStr, "", "oa");

                context.Response.Write(Mammonth.Common.JSON.Encode(hash));
            }
            finally
            {
               
            }
        }

        protected bool BeforeInvoke(string methodName,  out string errorMsg,out string errorCode)
        {
            errorMsg = "";
            errorCode = "";
            _AdminLoginService.CheckAdminToAutoLogin();
            if (HttpContext.Current.Session == null || HttpContext.Current.Session["LoginAdminStruct"] == null)
            {
                errorCode = "1000";
                errorMsg = "没有登录或者登录超时";
                return false;
            }
            // The session value is cached on the instance. Because IsReusable is false, ASP.NET
            // creates a new handler for every request, so this cache lasts only one request.
            if (userStruct == null)
                userStruct = (LoginAdminStruct)HttpContext.Current.Session["LoginAdminStruct"];
            return true;
            
        }

        protected void AfterInvoke(string methodName)
        {
          
        }


        public bool IsReusable
        {
            get { return false; }
        }
    }
}

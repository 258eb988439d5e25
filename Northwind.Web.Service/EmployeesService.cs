/*
 * Serves employee records as JSON, following the same shape for every action: read the request,
 * call the BLL, write the response. The actions are fetch one, a paged search on last name, list,
 * save one, save many and delete. Each method builds its own EmployeesBLL and leaves nothing
 * behind for the next call. Errors are returned in the body as an error entry rather than through
 * HTTP status codes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
 
using System.Web;
using System.Web.SessionState;
using System.Web.Security;

using Mammonth.Common;
using Northwind.Model;
using Northwind.BLL;


namespace Northwind.Web.Service
{
	/// <summary>
	///实体Employees业务处理的中间层
	/// </summary>	
    public class EmployeesService : _AshxBasePage
    {
        public void GetEmployees()
        {
            string id = HttpContext.Current.Request["id"];
            // The id must pass DataValidator.IsNumber before Convert.ToInt32; anything else
            // produces no output at all.
            if (DataValidator.IsNumber(id ))
            {
	            string ret = "";
	            EmployeesBLL bll = new EmployeesBLL();
	            Employees model = bll.GetOne(Convert.ToInt32(id), "all");
	            if (model != null)
	            {
		            ret = JSON.Encode(model);
	            }
                else
                {
                    Hashtable table = new Hashtable();
                    table["error"] = bll.GetLastError();
                    ret = JSON.Encode(table);
                }
                HttpContext.Current.Response.Write(ret); 
             }
        }


        public void SearchEmployeess()
        {
            string searchKey =DataValidator.GetSafeSqueryString(HttpContext.Current.Request["key"]);
            int pageIndex = DataValidator.IsNumber(HttpContext.Current.Request["pageIndex"]) ? Convert.ToInt32(HttpContext.Current.Request["pageIndex"]) : 0;
            int pageSize = DataValidator.IsNumber(HttpContext.Current.Request["pageSize"]) ? Convert.ToInt32(HttpContext.Current.Request["pageSize"]) : 10;
            int totalCount = DataValidator.IsNumber(HttpContext.Current.Request["total"]) ? Convert.ToInt32(HttpContext.Current.Request["total"]) : 0;
            string sortField = HttpContext.Current.Request["sortField"];
            string sortOrder = HttpContext.Current.Request["sortOrder"];
            // An empty or non-matching sortField falls back to the EmployeeID column; a dotted
            // name such as me.LastName passes the pattern.
            if (string.IsNullOrEmpty(sortField) || !System.Text.RegularExpressions.Regex.IsMatch(sortField, @"^[A-Za-z0-9_.]+$")) sortField="EmployeeID";
            // Only a non-empty value other than "desc" sorts ascending, so omitting sortOrder
            // sorts descending.
            bool isAsc = string.IsNullOrEmpty(sortOrder) || sortOrder == "desc" ? false : true;
            EmployeesBLL bll = new EmployeesBLL();
            Hashtable hashTable = new Hashtable();
            string  strSql="0=0";
            if (HttpContext.Current.Request["All"] != null)
            {
	            //do nothing
            }
            else
            {
                // When All is absent and key is non-empty, one LastName like clause is added to
                // the 0=0 seed, with quotes doubled.
                if (!string.IsNullOrEmpty(searchKey))
                    strSql = strSql + " And me.LastName like '%" + searchKey.Replace("'", "''") + "%'";
            }
            // GetPages takes pageSize before pageIndex, so this argument order must be kept when
            // editing the call.
            hashTable = bll.GetPages(pageSize,pageIndex, strSql, isAsc,sortField, totalCount,false);
            string ret = JSON.Encode(hashTable);
            HttpContext.Current.Response.Write(ret); 
        }


        public void GetEmployeess()
        {
	        EmployeesBLL bll = new EmployeesBLL();
	        IList<Employees> model = bll.GetList("");
	        string ret = JSON.Encode(model);
            HttpContext.Current.Response.Write(ret); 
        }

		public void SaveEmployees()
        {
	        string strVaules = HttpContext.Current.Request["data"];
	        Hashtable retValues = new Hashtable();
        	
	        bool bSaveResult = false;
	 
	        // If decoding fails, the model is null and only the format error is returned; no BLL
	        // is created.
	        Employees model = JSON.Decode<Employees>(strVaules);
            if (model != null)
            {
	            EmployeesBLL bll = new EmployeesBLL();
	            // EmployeeID is numeric here: 0 sends the record to Insert, and any other id is
	            // treated as an update.
	            if (model.EmployeeID== 0)
	            {
		            //add
		            bSaveResult = bll.Insert(model);
		            
	            }
	            else 
	            {
		            //update
                    Hashtable hashData = JSON.Decode<Hashtable>(strVaules);
                    // A second, untyped decode records which fields the client actually sent,
                    // because the typed model cannot tell an omitted field from one set to its
                    // default.
                    string[] array = new string[hashData.Count];
                    hashData.Keys.CopyTo(array, 0);

                    var oldModel = bll.GetOne(model.EmployeeID, "single");

                    Hashtable different = DataValidator.ComparisonDifferent(
                                        oldModel,model,array,
                                        new string[] {"_state","_tag2"});

                    // Only the keys ComparisonDifferent returns become UpdateForm's field list; if
                    // it returns none, the array is empty.
                    string[] compArray = new string[different.Count];
                    different.Keys.CopyTo(compArray, 0);

                    bSaveResult = bll.UpdateForm(model, compArray);
                    
	            }

                if (bSaveResult)
                {
                    // On success, model.EmployeeID is echoed under Id; on failure, the BLL error
                    // is returned instead.
                    retValues["Id"] = model.EmployeeID;
                }
                else
                {
                    retValues["error"] = bll.GetLastError();
                }
            }
            else 
            {
        	    retValues["error"] ="提交的数据格式有错误："+JSON.GetLastError();
	        }

	        string strValues = JSON.Encode(retValues);
            HttpContext.Current.Response.Write(strValues); 
	        
        }

		public void SaveEmployeess()
        {
            string strData = HttpContext.Current.Request["data"];
            EmployeesBLL bll = new EmployeesBLL();

            var dataArray = JSON.Decode<IList<Employees>>(strData);
            Hashtable response = new Hashtable();

            // The decoded list goes to Save in one call; success writes {} and failure writes an
            // object holding only error.
            bool result = bll.Save(dataArray);
            if (!result) response["error"] = bll.GetLastError();
            string strValues = JSON.Encode(response);

            HttpContext.Current.Response.Write(strValues); 
        }

        public void DeleteEmployees()
        {
			//先取 Get 参数，再取 Post 参数
            string strJson = HttpContext.Current.Request.QueryString["id"];//read from url
            if (string.IsNullOrEmpty(strJson))
            {
               strJson = HttpContext.Current.Request["data"];//read from submited
            }
            
            if (string.IsNullOrEmpty(strJson)) return;


            Hashtable retValues = new Hashtable();

            EmployeesBLL bll = new EmployeesBLL();
            bool bSaveResult = bll.Delete(strJson);
            if (bSaveResult)
            {
	        }
            else
            {
                retValues["error"] = bll.GetLastError();
            }

            string strValues = JSON.Encode(retValues);
            HttpContext.Current.Response.Write(strValues);
        }

     }
}

/*
 * Serves Territories records as JSON through public parameterless methods, which the base handler
 * invokes by the name given in "do" or "method" after verifying the login session. Unlike the
 * integer-keyed services, TerritoryID is a string here: lookups take the raw "id" text, and a new
 * record is recognised by the literal "0". Each method builds its own TerritoriesBLL, writes at
 * most one JSON body and reports failures through an "error" key.
 */
using System;
using Mammonth.Common;
using System.Collections;
using System.Web;
using System.Collections.Generic;
using Northwind.Model;
using Northwind.BLL;
namespace Northwind.Web.Service
{
    public class TerritoriesService : _AshxBasePage
    {

        /// <summary>
        /// 获取Territories实体
        /// </summary>
        public void GetTerritories()
        {
            string id = HttpContext.Current.Request["id"];
            // The key is a string, so any non-empty "id" is accepted without a numeric check.
            // Missing or empty input writes nothing.
            if (!string.IsNullOrEmpty(id))
            {
                string json = "";
                TerritoriesBLL bll = new TerritoriesBLL();
                // The id text goes to GetOne unchanged with "all"; a null result becomes {"error":
                // GetLastError()}.
                Northwind.Model.Territories model = bll.GetOne(id, "all");
                if (model != null)
                {
                    json = Mammonth.Common.JSON.Encode(model);
                }
                else
                {
                    Hashtable hashtable = new Hashtable();
                    hashtable["error"] = bll.GetLastError();
                    json = Mammonth.Common.JSON.Encode(hashtable);
                }
                HttpContext.Current.Response.Write(json);
            }
        }

        /// <summary>
        /// 搜索
        /// </summary>
        public void SearchTerritoriess()
        {
            string key = DataValidator.GetSafeSqueryString(HttpContext.Current.Request["key"]);
            int pageIndex = DataValidator.IsNumber(HttpContext.Current.Request["pageIndex"]) ? Convert.ToInt32(HttpContext.Current.Request["pageIndex"]) : 0;
            // Fallbacks for absent or non-numeric values: pageIndex 0, pageSize 10, total 0.
            int pageSize = DataValidator.IsNumber(HttpContext.Current.Request["pageSize"]) ? Convert.ToInt32(HttpContext.Current.Request["pageSize"]) : 10;
            int total = DataValidator.IsNumber(HttpContext.Current.Request["total"]) ? Convert.ToInt32(HttpContext.Current.Request["total"]) : 0;
            string sortField = HttpContext.Current.Request["sortField"];
            string sortOrder = HttpContext.Current.Request["sortOrder"];
            // The sort column must look like an identifier, optionally dotted, because it is
            // passed to GetPages as text. "Region.Name" passes; "TerritoryID desc" or "3t" falls
            // back to TerritoryID.
            if (string.IsNullOrEmpty(sortField) || !System.Text.RegularExpressions.Regex.IsMatch(sortField, "^[A-Za-z_][A-Za-z0-9_.]*$"))
                sortField = "TerritoryID";
            // Descending only for a missing sortOrder or the exact string "desc"; anything else,
            // including "DESC", sorts ascending.
            bool sortAsc = string.IsNullOrEmpty(sortOrder) || sortOrder == "desc" ? false : true;
            //处理URL参数
            #region URL参数
            TerritoriesBLL bll = new TerritoriesBLL();
            Hashtable hashtable = new Hashtable();


            // The filter starts as the always-true "0=0" so conditions can be appended with " And
            // ". A key of "01", as returned by GetSafeSqueryString, gives "0=0 And me.TerritoryID
            // like '%01%'", a partial match on the string key.
            string whereStr = "0=0";
            //收集条件
            if (HttpContext.Current.Request["All"] != null)
            { }
            else
            {
                // Applies only without an "All" parameter; an "All" with any value, even empty,
                // keeps the bare seed.
                if (!string.IsNullOrEmpty(key))
                    whereStr += " And me.TerritoryID like '%" + key + "%'";
                   
            }

          
            #endregion
            hashtable = bll.GetPages(pageSize, pageIndex, whereStr, sortAsc, sortField, total, false);
            string json = Mammonth.Common.JSON.Encode(hashtable);
            HttpContext.Current.Response.Write(json);
        }

        /// <summary>
        /// 获取Territories列表
        /// </summary>
        public void GetTerritoriess()
        {
            TerritoriesBLL bll = new TerritoriesBLL();
            // Encodes GetList's result for an empty-string argument, with no paging here.
            IList<Northwind.Model.Territories> list = bll.GetList("");
            string json = Mammonth.Common.JSON.Encode(list);
            HttpContext.Current.Response.Write(json);
        }

        /// <summary>
        /// 保存Territories,json对应实体
        /// </summary>
        public void SaveTerritories()
        {
            string json = HttpContext.Current.Request["data"];
            Hashtable hashtable = new Hashtable();
            bool isSuccess = false;
            Northwind.Model.Territories model = Mammonth.Common.JSON.Decode<Northwind.Model.Territories>(json);
            if (model != null)
            {
                TerritoriesBLL bll = new TerritoriesBLL();
                // The new-record marker is the string "0", compared by value. An ID such as
                // "01852" is treated as an update, and a null TerritoryID also takes the update
                // path.
                if (model.TerritoryID == "0")
                {
                    isSuccess = bll.Insert(model);
                }
                else
                {
                    // The same JSON is decoded again as a Hashtable only to collect the submitted
                    // property names. ComparisonDifferent receives them, the stored row fetched
                    // with "single", and "_state" and "_tag2". The keys it returns are the columns
                    // UpdateForm writes.
                    Hashtable jsonKeys = Mammonth.Common.JSON.Decode<Hashtable>(json);
                    string[] jsonKeyArray = new string[jsonKeys.Count];
                    jsonKeys.Keys.CopyTo(jsonKeyArray, 0);
                   Northwind.Model.Territories oldModel = bll.GetOne(model.TerritoryID, "single");
                    //与旧实体对比
                    Hashtable diffHashtable = DataValidator.ComparisonDifferent<Northwind.Model.Territories>(oldModel, model, jsonKeyArray, new string[] { "_state", "_tag2" }, false);
                    string[] diffKeyArray = new string[diffHashtable.Count];
                    diffHashtable.Keys.CopyTo(diffKeyArray, 0);
                    isSuccess = bll.UpdateForm(model, diffKeyArray);
                }
                if (isSuccess)
                {
                    // On success the string TerritoryID is echoed back as "Id".
                    hashtable["Id"] = model.TerritoryID;
                }
                else
                {
                    hashtable["error"] = bll.GetLastError();
                }
            }
            else
            {
                // Reached when Decode returns null; the codec's last error follows a fixed prefix.
                hashtable["error"] = "提交的数据格式有错误：" + Mammonth.Common.JSON.GetLastError();
            }
            string returnJson = Mammonth.Common.JSON.Encode(hashtable);
            HttpContext.Current.Response.Write(returnJson);
        }

        /// <summary>
        /// 批量保存Territories,json对应实体
        /// </summary>
        public void SaveTerritoriess()
        {
            string json = HttpContext.Current.Request["data"];
            TerritoriesBLL bll = new TerritoriesBLL();
            IList<Northwind.Model.Territories> list = Mammonth.Common.JSON.Decode<IList<Northwind.Model.Territories>>(json);
            Hashtable hashtable = new Hashtable();
            // The whole decoded list is handed to Save. An empty object comes back on success,
            // {"error": ...} on failure.
            bool isSuccess = bll.Save(list);
            if (!isSuccess)
                hashtable["error"] = bll.GetLastError();
            string returnJson = Mammonth.Common.JSON.Encode(hashtable);
            HttpContext.Current.Response.Write(returnJson);
        }

        /// <summary>
        /// 删除Territories
        /// </summary>
        public void DeleteTerritories()
        {
            // The query-string "id" comes first, then "data" from the combined request collection.
            // The string goes to Delete unparsed, and nothing is written if both are empty.
            string ids = HttpContext.Current.Request.QueryString["id"];
            if (string.IsNullOrEmpty(ids))
            {
                ids = HttpContext.Current.Request["data"];
            }
            if (!string.IsNullOrEmpty(ids))
            {
                Hashtable hashtable = new Hashtable();
                TerritoriesBLL bll = new TerritoriesBLL();
                if(bll.Delete(ids, null, null))
                {
                   
                }
                else
                {
                    hashtable["error"] = bll.GetLastError();
                }
                string json = Mammonth.Common.JSON.Encode(hashtable);
                HttpContext.Current.Response.Write(json);
            }
        }

    }
}

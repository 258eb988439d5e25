<%@ WebHandler Language="C#" Class="Northwind.Web.Service._AdminLoginService" %>

<%@ WebHandler Language="C#" Class="Northwind.Web.Service.OrdersService" %>

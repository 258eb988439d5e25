<%@ WebHandler Language="C#" Class="Northwind.Web.Service.EmployeesService" %>

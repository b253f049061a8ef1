<%@ WebHandler Language="C#" CodeBehind="GetDictItem.ashx.cs" Class="VALRELIO.Services.Dictionary.Web.ajax.GetDictItem" %>

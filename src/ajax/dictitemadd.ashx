<%@ WebHandler Language="C#" CodeBehind="dictitemadd.ashx.cs" Class="VALRELIO.Services.Dictionary.Web.ajax.dictitemadd" %>

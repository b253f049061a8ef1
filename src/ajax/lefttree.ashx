<%@ WebHandler Language="C#" CodeBehind="lefttree.ashx.cs" Class="VALRELIO.Services.Dictionary.Web.ajax.lefttree" %>

<%@ WebHandler Language="C#" CodeBehind="LoadDictionary.ashx.cs" Class="VALRELIO.Services.Dictionary.Web.ajax.LoadDictionary" %>

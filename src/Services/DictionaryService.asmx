<%@ WebService Language="C#" CodeBehind="DictionaryService.asmx.cs" Class="VALRELIO.Services.Dictionary.Web.Services.DictionaryService" %>

<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Index.aspx.cs" Inherits="VALRELIO.Services.Dictionary.Web.Index" %>
<%@ Register Assembly="VALRELIO.Services.Dictionary.Web" Namespace="VALRELIO.Runtime.WebControls" TagPrefix="valrelio" %>
<!DOCTYPE html>
<html>
<head>
    <title>数据字典管理</title>
</head>
<body>
    <form id="form1" runat="server">
        <valrelio:ResourceManager ID="resourceManager" runat="server" />
    </form>
</body>
</html>

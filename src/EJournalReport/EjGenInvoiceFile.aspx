<%@ Page Language="C#" AutoEventWireup="true" CodeFile="EjGenInvoiceFile.aspx.cs" Inherits="EjournalReport_EjGenInvoiceFile" %>

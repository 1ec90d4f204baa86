<%@ Page Language="C#" AutoEventWireup="true" CodeFile="ReGenPDF.aspx.cs" Inherits="EjournalReport_ReGenPDF" %>
<!DOCTYPE html>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>E-Journal PDF</title>
<script type="text/javascript">
function byID(id) { return document.getElementById(id); }
function populatedropdown(dayId, monthId, yearId, lang) {
    var today = new Date(), day = byID(dayId), month = byID(monthId), year = byID(yearId), i;
    day.options.add(new Option('', ''));
    for (i = 1; i <= 31; i++) day.options.add(new Option(i, i));
    for (i = 1; i <= 12; i++) month.options.add(new Option(new Date(2000, i - 1, 1).toLocaleString(lang == '2' ? 'th-TH' : 'en-US', { month: 'long' }), i));
    for (i = today.getFullYear() - 8; i <= today.getFullYear(); i++) year.options.add(new Option(i, i));
    day.selectedIndex = today.getDate();
    month.selectedIndex = today.getMonth();
    year.selectedIndex = 8;
}
</script>
</head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<asp:DropDownList ID="ddListShop" runat="server" />
<asp:Label ID="Label2" runat="server" />
<select id="day1" name="day1"></select><select id="month1" name="month1"></select><select id="year1" name="year1"></select>
<asp:Label ID="Label3" runat="server" />
<select id="day2" name="day2"></select><select id="month2" name="month2"></select><select id="year2" name="year2"></select>
<asp:Button ID="btnSubmit" runat="server" OnClick="btnSubmit_Click" />
<asp:Label ID="lbError" runat="server" />
</form>
</body>
</html>

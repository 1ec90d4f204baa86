/*
 * Serves a downloadable PDF e-journal of one shop's receipts over a date range, and only to a
 * session that has a StaffID. Page_Load checks the session and validates the query-string dates.
 * It then reads the shop's receipts in date and receipt order and writes one text line per
 * receipt, followed by a total, onto A4 pages. Finally it streams the built document. The
 * connection is kept in a field so that Page_Unload can close it once the response is finished.
 */
using System;
using System.Data;
using System.Globalization;
using POSMySQL.POSControl;
using MySql.Data.MySqlClient;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Writer;

public partial class EjournalReport_EjGenInvoiceFile : System.Web.UI.Page
{
    CDBUtil db = new CDBUtil();
    MySqlConnection conn = new MySqlConnection();

    protected void Page_Load(object sender, EventArgs e)
    {
        // Response.End stops the request here, so no query runs for a session without a StaffID.
        if (Session["StaffID"] == null)
        {
            Response.StatusCode = 403;
            Response.End();
        }

        int shopId;
        // A missing or non-numeric shopId leaves shopId at 0.
        int.TryParse(Request.QueryString["shopId"], out shopId);
        string date1 = Request.QueryString["reGenDate"];
        string date2 = Request.QueryString["reGenToDate"];

        // Only dates in the form that ReGenPDF sends go into the SQL
        DateTime.ParseExact(date1, "yyyy-MM-dd", CultureInfo.InvariantCulture);
        // ParseExact throws on a null or malformed value, which aborts the request before the
        // connection is opened.
        DateTime.ParseExact(date2, "yyyy-MM-dd", CultureInfo.InvariantCulture);

        conn = db.EstablishConnection();

        string strSql = "SELECT t0.SaleDate,t0.ReceiptNumber,t0.ReceiptNetSale,p0.ProductLevelCode";
        strSql += "\r\n FROM ordertransaction t0";
        strSql += "\r\n INNER JOIN productlevel p0 ON t0.ShopID=p0.ProductLevelID";
        strSql += "\r\n WHERE t0.ShopID = " + shopId;
        strSql += "\r\n AND t0.SaleDate BETWEEN '" + date1 + "' AND '" + date2 + "'";
        strSql += "\r\n ORDER BY t0.SaleDate,t0.ReceiptNumber";

        DataTable dt = db.List(strSql, conn);

        PdfDocumentBuilder builder = new PdfDocumentBuilder();
        PdfDocumentBuilder.AddedFont font = builder.AddStandard14Font(Standard14Font.Helvetica);
        PdfPageBuilder page = null;
        // y starts at 0, which is below the 40-point bottom margin, so the first writeLine call
        // creates the first page.
        double y = 0;
        Action<string> writeLine = text =>
        {
            // Lines step down 14 points from 800, so a page holds 55 lines (y from 800 down to
            // 44); the 56th call then starts a new page.
            if (y < 40)
            {
                page = builder.AddPage(PageSize.A4);
                y = 800;
            }
            page.AddText(text, 10, new PdfPoint(40, y), font);
            y -= 14;
        };

        // The code is taken from the first row; with no receipts, both the header and the file
        // name carry an empty code.
        string shopCode = dt.Rows.Count > 0 ? dt.Rows[0]["ProductLevelCode"].ToString() : "";
        writeLine("E-Journal " + shopCode + " : " + date1 + " - " + date2);

        decimal total = 0;
        foreach (DataRow row in dt.Rows)
        {
            decimal netSale = Convert.ToDecimal(row["ReceiptNetSale"]);
            // total sums each receipt's net sale and is printed once, after the last receipt.
            total += netSale;
            writeLine(Convert.ToDateTime(row["SaleDate"]).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + "   " + row["ReceiptNumber"] + "   " + netSale.ToString("0.00", CultureInfo.InvariantCulture));
        }

        writeLine("Total   " + total.ToString("0.00", CultureInfo.InvariantCulture));

        Response.ContentType = "application/pdf";
        Response.AddHeader("Content-Disposition", "attachment; filename=EJ_" + shopCode + "_" + date1 + "_" + date2 + ".pdf");
        Response.BinaryWrite(builder.Build());
        Response.End();
    }

    protected void Page_Unload(object sender, EventArgs e)
    {
        // Closes the connection after the page has finished processing the request.
        conn.Close();
    }
}

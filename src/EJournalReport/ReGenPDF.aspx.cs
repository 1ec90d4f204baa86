/*
 * Lets a staff member pick a shop and a date range, then redirects to EjGenInvoiceFile.aspx with
 * those values so the PDF file is generated again. Page_Load fills a missing staff ID from the
 * DefaultStaffID app setting, sets labels by language, opens the connection held in conn, and
 * restores the posted date dropdown choices through a startup script. On first load it joins the
 * staff role's ProductLevelID access rows into a comma list and fills the shop dropdown from it.
 * Page_Unload closes the connection, and btnSubmit_Click checks the range before redirecting.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using POSMySQL.POSControl;
using MySql.Data;
using MySql.Data.MySqlClient;
using System.IO;

public partial class EjournalReport_ReGenPDF : System.Web.UI.Page
{
    CDBUtil db = new CDBUtil();
    /// <summary>
    /// Replaced in Page_Load by db.EstablishConnection, so createDDListShop and getStaffAccess only
    /// work after that assignment; Page_Unload closes it.
    /// </summary>
    MySqlConnection conn = new MySqlConnection();
    public String script = "";
    public string scriptSetDate = "";

    private int selMonth = 0;
    private int selYear = 0;

    protected void Page_Load(object sender, EventArgs e)
    {
        if (Session["StaffID"] == null)
            Session["StaffID"] = System.Configuration.ConfigurationManager.AppSettings["DefaultStaffID"];

        // Reached when neither the session nor the DefaultStaffID setting gives a staff ID; the
        // request ends with 403.
        if (Session["StaffID"] == null)
        {
            Response.StatusCode = 403;
            Response.End();
        }

        // Defaults to 2, which setTheme treats as Thai text; any other value gives English.
        if (Session["LangID"] == null)
            Session["LangID"] = 2;

        int langId = Convert.ToInt32(Session["LangID"]);

        setTheme(langId);

        string staffId = Session["StaffID"].ToString();

        conn = db.EstablishConnection();

        // Runs on postbacks too, so the date dropdowns keep the values just submitted.
        IntsetDate();

        if (!IsPostBack)
        {
            string shopId = "";
            DataTable dt = getStaffAccess(staffId);

            // Access rows with ProductLevelID 3 and 7 give "3,7"; with no rows shopId stays empty.
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                if (i != 0)
                {
                    shopId += ",";
                }

                shopId += dt.Rows[i]["ProductLevelID"].ToString();
            }

            createDDListShop(shopId);
        }
    }

    protected void Page_Unload(object sender, EventArgs e)
    {
        conn.Close();

    }

    protected void setTheme(int lang)
    {
        if (lang == 2)
        {
            Label2.Text = "เลือกวันที่";
            Label3.Text = "ถึง";
            btnSubmit.Text = "ออก PDF File";

            // The last argument passes language code '2' or '1' to populatedropdown for both date
            // pickers.
            ScriptManager.RegisterStartupScript(this, this.GetType(), "script_ref_name1", "populatedropdown('day1', 'month1', 'year1', '2');populatedropdown('day2', 'month2', 'year2', '2');", true);
        }
        else
        {
            Label2.Text = "Select Date";
            Label3.Text = "To";
            btnSubmit.Text = "Export PDF File";

            ScriptManager.RegisterStartupScript(this, this.GetType(), "script_ref_name1", "populatedropdown('day1', 'month1', 'year1', '1');populatedropdown('day2', 'month2', 'year2', '1');", true);
        }
    }

    protected void createDDListShop(string shopId)
    {
        try
        {
            string strSql = "SELECT DISTINCT t0.ShopID,p0.ProductLevelCode,p0.ProductLevelName";
            strSql += "\r\n FROM ordertransaction t0";
            strSql += "\r\n INNER JOIN productlevel p0 ON t0.ShopID=p0.ProductLevelID";
            strSql += "\r\n WHERE 1=1";

            // With an empty list no shop filter is added, so every shop found in ordertransaction
            // is listed.
            if (shopId != "")
            {
                strSql += "\r\n AND p0.ProductLevelID IN(" + shopId + ")";
            }

            strSql += "\r\n ORDER BY t0.ShopID,p0.ProductLevelCode,p0.ProductLevelName";

            DataTable dt = new DataTable();
            dt = db.List(strSql, conn);

            // Item i gets the display text and then its ShopID value, keeping query order; any
            // error leaves the list as filled so far.
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                ddListShop.Items.Insert(i, dt.Rows[i]["ProductLevelCode"].ToString() + " : " + dt.Rows[i]["ProductLevelName"].ToString());
                ddListShop.Items[i].Value = dt.Rows[i]["ShopID"].ToString();
            }
        }
        catch (Exception ex)
        {

        }
    }

    private void IntsetDate()
    {
        try
        {
            // Each posted field is stored in Session and turned into a selectedIndex: year through
            // calSetDate, month minus one, day unchanged.
            if (Request.Form["year1"] != null && IsNumber(Request.Form["year1"]))
            {
                Session["year1"] = ConvertNumber(Request.Form["year1"]);
                scriptSetDate = scriptSetDate + "byID('year1').selectedIndex = " + calSetDate(ConvertNumber(Session["year1"])) + " ; ";
            }

            if (Request.Form["month1"] != null && IsNumber(Request.Form["month1"]))
            {
                Session["month1"] = ConvertNumber(Request.Form["month1"]);
                scriptSetDate = scriptSetDate + "byID('month1').selectedIndex = " + (ConvertNumber(Session["month1"]) - 1) + "; ";
            }

            if (Request.Form["day1"] != null && IsNumber(Request.Form["day1"]))
            {
                Session["day1"] = ConvertNumber(Request.Form["day1"]);
                scriptSetDate = scriptSetDate + "byID('day1').selectedIndex = " + ConvertNumber(Session["day1"]) + "; ";
            }

            if (Request.Form["year2"] != null && IsNumber(Request.Form["year2"]))
            {
                Session["year2"] = ConvertNumber(Request.Form["year2"]);
                scriptSetDate = scriptSetDate + "byID('year2').selectedIndex = " + calSetDate(ConvertNumber(Session["year2"])) + " ; ";
            }

            if (Request.Form["month2"] != null && IsNumber(Request.Form["month2"]))
            {
                Session["month2"] = ConvertNumber(Request.Form["month2"]);
                scriptSetDate = scriptSetDate + "byID('month2').selectedIndex = " + (ConvertNumber(Session["month2"]) - 1) + "; ";
            }

            if (Request.Form["day2"] != null && IsNumber(Request.Form["day2"]))
            {
                Session["day2"] = ConvertNumber(Request.Form["day2"]);
                scriptSetDate = scriptSetDate + "byID('day2').selectedIndex = " + ConvertNumber(Session["day2"]) + "; ";
            }

            // Uses a different key from setTheme's script, so both scripts are registered.
            ScriptManager.RegisterStartupScript(this, this.GetType(), "script_ref_name", scriptSetDate, true);
        }
        catch (Exception ex)
        {
        }
    }

    /// <summary>
    /// A value that does not parse as Int16 (non-numeric or outside -32768..32767) returns false,
    /// as does null, whose ToString throws and is caught.
    /// </summary>
    public bool IsNumber(object TestValue)
    {
        try
        {
            Convert.ToInt16(TestValue.ToString());
            return true;
        }
        catch (Exception ex)
        {
            return false;
        }
    }

    /// <summary>
    /// Returns 0 when parsing fails.
    /// </summary>
    public int ConvertNumber(object TestValue)
    {
        int iNumber = 0;

        try
        {
            iNumber = Convert.ToInt16(TestValue.ToString());
            return iNumber;
        }
        catch (Exception ex)
        {
            return iNumber;
        }
    }

    /// <summary>
    /// Maps a year to its dropdown index relative to the current year Y: Y gives 8, Y-1 gives 7,
    /// Y+2 gives 10.
    /// </summary>
    private int calSetDate(int year)
    {
        int setYear = System.DateTime.Now.Year;
        int sumYear = 8 + (year - setYear);
        return sumYear;
    }

    private DataTable getStaffAccess(string staffId)
    {
        string strSql = "";
        DataTable dt = new DataTable();

        try
        {
            int staffIdValue;
            // A non-numeric staffId leaves 0, so the query asks for StaffID 0; only the parsed
            // integer is placed into the SQL.
            int.TryParse(staffId, out staffIdValue);

            strSql = "SELECT sa.*";
            strSql += "\r\n FROM staffs AS s";
            strSql += "\r\n JOIN staffaccess AS sa ON(s.StaffRoleID = sa.StaffRoleID)";
            strSql += "\r\n WHERE s.Deleted=0";
            strSql += "\r\n AND s.StaffID = " + staffIdValue;

            // On any exception the empty table is returned, which leaves the shop list unfiltered.
            dt = db.List(strSql, conn);
        }
        catch (Exception ex)
        {
        }

        return dt;
    }

    protected void btnSubmit_Click(object sender, EventArgs e)
    {
        string date1 = "";
        string date2 = "";
        string shopId = ddListShop.SelectedValue;

        // An empty day falls back to the first of the month; month 3 and day 5 append "-03-05" to
        // the posted year.
        if (Request.Form["day1"].ToString() != "")
        {
            date1 = Request.Form["year1"] + '-' + string.Format("{0:00}", Convert.ToInt16(Request.Form["month1"])) + '-' + string.Format("{0:00}", Convert.ToInt16(Request.Form["day1"]));
        }
        else
        {
            date1 = Request.Form["year1"] + '-' + string.Format("{0:00}", Convert.ToInt16(Request.Form["month1"])) + '-' + string.Format("{0:00}", 1);
        }

        if (Request.Form["day2"].ToString() != "")
        {
            date2 = Request.Form["year2"] + '-' + string.Format("{0:00}", Convert.ToInt16(Request.Form["month2"])) + '-' + string.Format("{0:00}", Convert.ToInt16(Request.Form["day2"]));
        }
        else
        {
            date2 = Request.Form["year2"] + '-' + string.Format("{0:00}", Convert.ToInt16(Request.Form["month2"])) + '-' + string.Format("{0:00}", 1);
        }

        // Check valid date select
        DateTime from, to;
        // Both strings must parse and the start must not be after the end; equal dates pass.
        if (DateTime.TryParse(date1, out from) && DateTime.TryParse(date2, out to) && DateTime.Compare(from, to) <= 0)
        {
            lbError.Text = "";

            // Passes the shop and both dates in the query string with reGen=1.
            Response.Redirect("EjGenInvoiceFile.aspx?reGen=1&shopId=" + shopId + "&reGenDate=" + date1 + "&reGenToDate=" + date2);
        }
        else
        {
            // The message is English whatever the language setting.
            lbError.Text = "Invalid date select.";
        }
    }
}

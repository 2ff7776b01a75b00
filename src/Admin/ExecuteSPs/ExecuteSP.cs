/*
 * Runs every SQL script in a chosen folder against each database on the configured server whose
 * name matches a LIKE pattern. The constructor parses the configured connection string into shared
 * static fields. The load handler then shows the alphabetically first and last matching database
 * names. The execute handler builds one connection string per matching database and passes each to
 * ExecutePatchScript, which splits each file on GO lines and runs the batches one by one. Failures
 * are written to per-day log files beside the executable and shown in a message box, and execution
 * goes on.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Configuration;
using System.Data.SqlClient;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Reflection;

namespace ExecuteSPs
{
    public partial class ExecuteSp : Form
    {
        /// <summary>
        /// Set by the constructor; the server, user and password are reused by the execute handler
        /// to build a connection string for every target database.
        /// </summary>
        public static string CurrentDBName = string.Empty;
        public static string ServerName = string.Empty;
        public static string DSNName = string.Empty;
        public static string DBUserName = string.Empty;
        public static string DBPassword = string.Empty;
        public const string APP_TITLE = "Vidyalaya";
        /// <summary>
        /// Used by GetDataSet for server-level queries, so the constructor must set it before any
        /// GetDataSet call.
        /// </summary>
        public static string sConnStr;
        public ExecuteSp()
        {
            InitializeComponent();
            try
            {
                #region Get Connection
                // DbConnectionStringBuilder matches keys case-insensitively. Its indexer throws
                // for an absent key, which is why Password is tested with ContainsKey first. A
                // missing database, server or UID key ends in the catch below.
                System.Data.Common.DbConnectionStringBuilder Connstringbuild = new System.Data.Common.DbConnectionStringBuilder();
                sConnStr = ConfigurationManager.ConnectionStrings["VidyalayaWin"].ConnectionString;
                Connstringbuild.ConnectionString = sConnStr;
                CurrentDBName = Connstringbuild["database"] as string;
                ServerName = Connstringbuild["server"] as string;
                DBUserName = Connstringbuild["UID"] as string;
                if (Connstringbuild.ContainsKey("Password") == false)
                {
                    // Without a Password key, each per-database connection string later carries an
                    // empty Password value.
                    DBPassword = "";
                }
                else
                {
                    DBPassword = Connstringbuild["Password"] as string;
                }
                lblServer.Text = "Server Name :- " + ServerName;
                #endregion
            }
            catch (Exception oEx)
            {
                ErrorLog(Name, MethodBase.GetCurrentMethod().ToString(), oEx, true);
            }
        }
        private void Form1_Load(object sender, EventArgs e)
        {
            try
            {
                // The folder is not checked here; a missing folder only fails when Execute runs.
                txtBrowseFilePath.Text = AppDomain.CurrentDomain.BaseDirectory + "\\All Old & New SP\\";
                // Column 0 of sys.sysdatabases is the database name, so the first row of the
                // ascending and then the descending query gives the first and last matching names.
                // With one match both labels show the same name; with none, or a failed query, the
                // labels keep their designer text.
                DataSet DsDataBases = GetDataSet("SELECT * FROM Sys.SYSDATABASES where name like 'Vidyalaya%' Order By Name asc");
                if (DsDataBases != null && DsDataBases.Tables[0].Rows.Count > 0)
                {
                    lblDBFrom.Text = "DataBase From :- " + DsDataBases.Tables[0].Rows[0][0];
                }
                DsDataBases = GetDataSet("SELECT * FROM Sys.SYSDATABASES where name like 'Vidyalaya%' Order By Name desc");
                if (DsDataBases != null && DsDataBases.Tables[0].Rows.Count > 0)
                {
                    lblDBTo.Text = "DataBase To :- " + DsDataBases.Tables[0].Rows[0][0];
                }
            }
            catch (Exception oEx)
            {
                ErrorLog(Name, MethodBase.GetCurrentMethod().ToString(), oEx, true);
            }
        }

        #region"GetDataSet"
        /// <summary>
        /// Returns every result set as a table of a new DataSet. On failure it logs the error and
        /// the query, shows the message, and returns null, so callers must test for null before
        /// reading Tables[0]. The using block closes the connection even when Fill throws.
        /// </summary>
        public DataSet GetDataSet(string sQuery)
        {
            SqlDataAdapter oDataadapter = new SqlDataAdapter();
            using (SqlConnection oConn = new SqlConnection(sConnStr))//Connection String
            {
                try
                {
                    using (SqlCommand oComm = new SqlCommand(sQuery))
                    {
                        oComm.Connection = oConn;
                        oDataadapter.SelectCommand = oComm;
                        DataSet oDSet = new DataSet();
                        oConn.Open();
                        oDataadapter.Fill(oDSet);
                        oConn.Close();
                        return oDSet;
                    }
                }
                catch (Exception oEx)
                {
                    ErrorLog(Name, MethodBase.GetCurrentMethod().ToString(), oEx, true);
                    DebugLog("Connectcion:" + ServerName + "-------ErrorScript:" + sQuery);
                    return null;
                }
            }
        }

        /// <summary>
        /// Same as GetDataSet but with a caller-supplied connection string. A batch that returns no
        /// rows yields a DataSet with no tables. Errors are logged here and null is returned
        /// instead of throwing.
        /// </summary>
        public DataSet GetDataSetWithConnectionString(string sQuery, string Connstr)
        {
            try
            {
                using (SqlConnection oConnection = new SqlConnection(Connstr))
                {
                    SqlDataAdapter oDataadapter = new SqlDataAdapter();
                    SqlCommand oComm = oConnection.CreateCommand();
                    oComm.CommandText = sQuery;
                    oComm.CommandType = CommandType.Text;
                    oDataadapter.SelectCommand = oComm;
                    DataSet oDSet = new DataSet();
                    oConnection.Open();
                    oDataadapter.Fill(oDSet);
                    oConnection.Close();
                    return oDSet;
                }
            }
            catch (Exception oEx)
            {
                ErrorLog(Name, MethodBase.GetCurrentMethod().ToString(), oEx, true);
                DebugLog("Connectcion:" + ServerName + "-------ErrorScript:" + sQuery);
                return null;
            }
        }
        #endregion
        private void BtnBowse_Click(object sender, EventArgs e)
        {
            // Clearing first means a cancelled dialog leaves the box empty, so Execute asks for a
            // folder rather than running a stale path.
            txtBrowseFilePath.Text = "";
            using (var fbd = new FolderBrowserDialog())
            {
                DialogResult result = fbd.ShowDialog();

                if (result == DialogResult.OK && !string.IsNullOrWhiteSpace(fbd.SelectedPath))
                {
                    string[] files = Directory.GetFiles(fbd.SelectedPath);
                    txtBrowseFilePath.Text = fbd.SelectedPath;
                }
            }
        }
        private void BtnExecuteSP_Click(object sender, EventArgs e)
        {
            try
            {
                if (txtBrowseFilePath.Text == null || txtBrowseFilePath.Text.Trim() == "")
                {
                    MessageBox.Show("Please Browse Folder !!!", APP_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    BtnBowse.Focus();
                    return;
                }
                // The default button is No, so pressing Enter cancels.
                if (MessageBox.Show("Are You Sure You Want to Execute Sp In all Year ??" + Environment.NewLine + "Make Sure Do Not Exit When Execution In Process.",
                    APP_TITLE, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
                {
                    return;
                }
                Cursor.Current = Cursors.WaitCursor;

                #region Get Connectionstring
                // Descending order patches the databases from the alphabetically last to the
                // first.
                DataSet DsDataBases = GetDataSet("SELECT * FROM Sys.SYSDATABASES where name like 'Vidyalaya%' Order By Name desc");
                if (DsDataBases != null && DsDataBases.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow item in DsDataBases.Tables[0].Rows)
                    {
                        try
                        {
                            // Server and credentials come from the constructor; the database name
                            // comes from column 0.
                            string sDBConnStr = "server=" + ServerName + "; database=" + item[0] + "; UID=" + DBUserName + "; Password=" + DBPassword + "; Max Pool Size=150;";
                            ExecutePatchScript(txtBrowseFilePath.Text.Trim(), sDBConnStr);
                        }
                        catch (Exception vEx)
                        {
                            // A failure for one database, such as a missing folder thrown from
                            // Directory.GetFiles, is logged and the loop moves on.
                            ErrorLog(Name, MethodBase.GetCurrentMethod().ToString(), vEx, true);
                        }
                    }
                    // Shown after the loop even if some batches or databases failed. It is not
                    // shown when no database matches or the query fails.
                    MessageBox.Show("All Sp Succesfully Executed !!!", APP_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                Cursor.Current = Cursors.Default;
                #endregion
            }
            catch (Exception vEx)
            {
                Cursor.Current = Cursors.Default;
                ErrorLog(Name, MethodBase.GetCurrentMethod().ToString(), vEx, true);
            }
        }

        /// <summary>
        /// Appends a timestamped line with form, method, full exception text and GetErrLineNo's
        /// number. The target is a per-day file ending in "-Error.log" in the executable's
        /// directory. The exception message is then shown if requested.
        /// </summary>
        public void ErrorLog(string strFormName, string strFunctionName, Exception exException, bool blnShowMessage = false)
        {
            try
            {
                string path = AppDomain.CurrentDomain.BaseDirectory + @"\";
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                    string filepath = path + (System.DateTime.Now).ToString("ddMMMyyyy-") + @"Error.log";
                    File.WriteAllText(filepath, Environment.NewLine + System.DateTime.Now.ToString() + "- FormName: " + strFormName + ", FunctionName: " + strFunctionName + ", Error: " + exException.ToString() + ", LineNo: " + GetErrLineNo(ref exException));
                }
                else
                {
                    try
                    {
                        string filepath = path + (System.DateTime.Now).ToString("ddMMMyyyy-") + @"Error.log";
                        File.AppendAllText(filepath, Environment.NewLine + System.DateTime.Now.ToString() + "- FormName: " + strFormName + ", FunctionName: " + strFunctionName + ", Error: " + exException.ToString() + ", LineNo: " + GetErrLineNo(ref exException));
                    }
                    catch (Exception)
                    {
                        // If appending fails, WriteAllText replaces the day's file with this
                        // single entry.
                        string filepath = path + (System.DateTime.Now).ToString("ddMMMyyyy-") + @"Error.log";
                        File.WriteAllText(filepath, Environment.NewLine + System.DateTime.Now.ToString() + "- FormName: " + strFormName + ", FunctionName: " + strFunctionName + ", Error: " + exException.ToString() + ", LineNo: " + GetErrLineNo(ref exException));
                    }
                }
                if (blnShowMessage == true) MessageBox.Show(exException.Message, APP_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
            catch (Exception ex)
            {
                // Failures while logging are shown in a plain message box and not rethrown.
                MessageBox.Show(ex.Message);
            }
        }
        public Int64 GetErrLineNo(ref Exception exc)
        {
            int i = 0;
            try
            {
                i = Convert.ToInt32(exc.StackTrace.Substring(exc.StackTrace.LastIndexOf(' ')));
            }
            catch
            {
            }
            return i;
        }
        /// <summary>
        /// Records server and query text in a separate per-day "-ErrorScript.log" file, using the
        /// same append-or-overwrite pattern as ErrorLog.
        /// </summary>
        public void DebugLog(string Message)
        {
            try
            {
                string path = AppDomain.CurrentDomain.BaseDirectory + @"\";
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                    string filepath = path + (System.DateTime.Now).ToString("ddMMMyyyy-") + @"ErrorScript.log";
                    File.WriteAllText(filepath, Environment.NewLine + System.DateTime.Now.ToString() + "- Message: " + Message);
                }
                else
                {
                    try
                    {
                        string filepath = path + (System.DateTime.Now).ToString("ddMMMyyyy-") + @"ErrorScript.log";
                        File.AppendAllText(filepath, Environment.NewLine + System.DateTime.Now.ToString() + "- Message: " + Message);
                    }
                    catch (Exception)
                    {
                        string filepath = path + (System.DateTime.Now).ToString("ddMMMyyyy-") + @"ErrorScript.log";
                        File.WriteAllText(filepath, Environment.NewLine + System.DateTime.Now.ToString() + "- Message: " + Message);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Runs the files directly inside FolderPath against one database, in the order GetFiles
        /// returns them, with no sorting or subfolders.
        /// </summary>
        public int ExecutePatchScript(string FolderPath, string NewSqlConnectionstring)
        {
            try
            {
                int errFileCount = 0;
                string[] filePaths = Directory.GetFiles(FolderPath);
                foreach (string s in filePaths)
                {
                    if (File.Exists(s))
                    {
                        // ReadAllText honours a byte-order mark if present; otherwise the text is
                        // decoded with Encoding.Default.
                        string script = File.ReadAllText(s, Encoding.Default);
                        // The server does not accept GO, so the text is split on lines holding
                        // only GO, in any case. Example: "CREATE PROC a", "GO", "CREATE PROC b",
                        // "GO" on separate lines splits into three pieces, the last blank.
                        string[] sqls = Regex.Split(script, @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase);
                        foreach (var sql in sqls)
                        {
                            // Blank pieces, such as the one after a trailing GO, are not sent to
                            // the server.
                            if (sql.Trim() == "")
                                continue;
                            try
                            {
                                // Errors are logged inside this call, which returns null, so the
                                // loop continues with the next batch.
                                GetDataSetWithConnectionString(sql, NewSqlConnectionstring);
                            }
                            catch (Exception ex)
                            {
                                ErrorLog(Name + "-File Name:" + s, MethodBase.GetCurrentMethod().ToString(), ex, true);
                            }
                        }
                    }
                }
                // The click handler does not read this result.
                if (errFileCount == 1)
                    return 1;
                else
                    return 0;
            }
            catch (SqlException fEx)
            {
                // Only SqlException is caught here; other exceptions from reading the folder or
                // files reach the caller's per-database catch.
                ErrorLog(Name, MethodBase.GetCurrentMethod().ToString(), fEx, true);
                return 0;
            }
        }
    }
}

/*
 * Tests for the ExecuteSp form, run against the process started from stubs/sqlserver.py. xUnit
 * builds one SqlServerStandIn for the whole ExecuteSpTests class and passes it to each test's
 * constructor. The fixture creates a temporary data folder holding one empty .sql file per
 * database, starts the script and waits until port 14330 accepts connections. On dispose it kills
 * the process and deletes the folder. The tests check the form's labels, and then read
 * Vidyalaya2024.sql back to see which batches ExecutePatchScript ran.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace ExecuteSPs.Tests
{
    // Starts the SQL Server stand-in (stubs/sqlserver.py) on the port of this project's App.config.
    public class SqlServerStandIn : IDisposable
    {
        public readonly string DataFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly Process oServer;

        public SqlServerStandIn()
        {
            Directory.CreateDirectory(DataFolder);
            // The load test expects only Vidyalaya2024 and Vidyalaya2025 in its labels, even
            // though XVidyalaya2030 also contains the word Vidyalaya.
            foreach (string sName in new[] { "Accounts", "master", "Vidyalaya2025", "Vidyalaya2024", "XVidyalaya2030" })
            {
                File.WriteAllText(Path.Combine(DataFolder, sName + ".sql"), "");
            }
            string sRoot = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the build output folder until the stubs folder is found, so the tests
            // run from any output depth.
            while (!File.Exists(Path.Combine(sRoot, "stubs", "sqlserver.py")))
            {
                // BaseDirectory ends with a separator, so it is trimmed first; otherwise
                // GetDirectoryName would only drop that separator. For example, "/a/b/bin/"
                // becomes "/a/b".
                sRoot = Path.GetDirectoryName(sRoot.TrimEnd(Path.DirectorySeparatorChar));
            }
            oServer = Process.Start(new ProcessStartInfo("python3", "\"" + Path.Combine(sRoot, "stubs", "sqlserver.py") + "\" \"" + DataFolder + "\" 14330 sa Test@123") { UseShellExecute = false });
            // The exception filter allows 100 failed connects, 100 ms apart, which is about ten
            // seconds. The next SocketException escapes and fails the fixture.
            for (int i = 0; ; i++)
            {
                try
                {
                    new TcpClient("127.0.0.1", 14330).Close();
                    return;
                }
                catch (SocketException) when (i < 100)
                {
                    Thread.Sleep(100);
                }
            }
        }

        public void Dispose()
        {
            oServer.Kill();
            Directory.Delete(DataFolder, true);
        }
    }

    public class ExecuteSpTests : IClassFixture<SqlServerStandIn>
    {
        private readonly SqlServerStandIn oStandIn;

        public ExecuteSpTests(SqlServerStandIn standIn)
        {
            oStandIn = standIn;
        }

        [Fact]
        public void StartShowsTheServerOfTheConfig()
        {
            using (ExecuteSp oForm = new ExecuteSp())
            {
                Assert.Equal("Server Name :- localhost,14330", oForm.Controls["lblServer"].Text);
            }
        }

        [Fact]
        public void LoadShowsTheFirstAndLastVidyalayaDatabase()
        {
            using (ExecuteSp oForm = new ExecuteSp())
            {
                // Show raises the form's Load event, and the label checks depend on it.
                oForm.Show();
                Assert.Equal("DataBase From :- Vidyalaya2024", oForm.Controls["lblDBFrom"].Text);
                Assert.Equal("DataBase To :- Vidyalaya2025", oForm.Controls["lblDBTo"].Text);
            }
        }

        [Fact]
        public void ExecutePatchScriptRunsEveryBatchOfEveryFileInThatDatabaseOnly()
        {
            string sFolder = Path.Combine(oStandIn.DataFolder, "scripts");
            Directory.CreateDirectory(sFolder);
            // The GO lines are padded, lower-case or mixed-case. The empty batch between two GO
            // lines is dropped, a GOTO line does not split, and the last "Go" has no newline.
            File.WriteAllText(Path.Combine(sFolder, "Students.sql"), "CREATE PROCEDURE GetStudents AS SELECT 1\r\nGO\r\n  go  \r\nCREATE PROCEDURE GetClasses AS\r\nGOTO Done\r\nGo");
            // CATEGORY contains the letters GO but must stay inside its batch, and the last batch
            // has no GO after it.
            File.WriteAllText(Path.Combine(sFolder, "Fees.sql"), "CREATE PROCEDURE GetFees AS\r\nCATEGORY\r\n\tGO \r\nCREATE PROCEDURE GetDues AS SELECT 2\r\n");
            // The expected batches follow Directory.GetFiles order, which is the order the files
            // are expected to run in.
            string[] sExpected = Directory.GetFiles(sFolder).SelectMany(s => Path.GetFileName(s) == "Students.sql"
                ? new[] { "CREATE PROCEDURE GetStudents AS SELECT 1", "CREATE PROCEDURE GetClasses AS\r\nGOTO Done" }
                : new[] { "CREATE PROCEDURE GetFees AS\r\nCATEGORY", "CREATE PROCEDURE GetDues AS SELECT 2" }).ToArray();

            using (ExecuteSp oForm = new ExecuteSp())
            {
                string sDBConnStr = "server=" + ExecuteSp.ServerName + "; database=Vidyalaya2024; UID=" + ExecuteSp.DBUserName + "; Password=" + ExecuteSp.DBPassword + "; Max Pool Size=150;";
                oForm.ExecutePatchScript(sFolder, sDBConnStr);
            }

            // Splitting on GO lines and trimming removes the trailing CR, while the CR LF inside a
            // batch is kept.
            string[] sBatches = File.ReadAllText(Path.Combine(oStandIn.DataFolder, "Vidyalaya2024.sql"))
                .Split(new[] { "\nGO\n" }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).ToArray();
            Assert.Equal(sExpected, sBatches);
            // The untouched databases must keep their empty files.
            Assert.Equal("", File.ReadAllText(Path.Combine(oStandIn.DataFolder, "Vidyalaya2025.sql")));
            Assert.Equal("", File.ReadAllText(Path.Combine(oStandIn.DataFolder, "master.sql")));
        }
    }
}

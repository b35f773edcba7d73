/*
 * xUnit creates one ServerFixture for all tests in the Server collection. The constructor finds
 * start.sh by walking up from the base directory, saves the current db.ini and para.ini bytes, and
 * copies HTTPScan's db.ini in. It then loads settings with getpara.GetIni(0) and runs the script.
 * Dispose restores or deletes both files, then runs the script with stop.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace Tests.HTTPScan
{
    // Starts the server stand-in (stubs/Server/start.sh) once for the tests that sign in, and stops it after them;
    // puts back the test host's db.ini and para.ini that signing in and the windows write.
    public class ServerFixture : IDisposable
    {
        private readonly string start;
        private readonly string[] ini = { Path.Combine(Application.StartupPath, "db.ini"), Path.Combine(Application.StartupPath, "para.ini") };
        private readonly byte[][] saved = new byte[2][];

        public ServerFixture()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // TrimEnd('/') is needed because GetDirectoryName of a path ending in a separator
            // returns that same directory. If no ancestor holds the script, dir eventually becomes
            // null and Path.Combine throws.
            while (!File.Exists(Path.Combine(dir, "stubs", "Server", "start.sh")))
                dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            start = Path.Combine(dir, "stubs", "Server", "start.sh");
            for (int i = 0; i < 2; i++)
                saved[i] = File.Exists(ini[i]) ? File.ReadAllBytes(ini[i]) : null;
            File.Copy(Path.Combine(dir, "HTTPScan", "db.ini"), ini[0], true);
            // GetIni(0) runs after the copy, so getpara's statics start from HTTPScan's db.ini.
            System.Reflection.Assembly.Load("HTTPScan").GetType("HTTPScan.getpara").GetMethod("GetIni").Invoke(null, new object[] { 0 });
            Run("");
        }

        private void Run(string arg)
        {
            Process p = Process.Start(new ProcessStartInfo("sh", "\"" + start + "\" " + arg) { UseShellExecute = false });
            p.WaitForExit();
            // A nonzero exit fails the fixture, and with it every test in the collection.
            Assert.Equal(0, p.ExitCode);
        }

        public void Dispose()
        {
            for (int i = 0; i < 2; i++)
                if (saved[i] == null) File.Delete(ini[i]);
                else File.WriteAllBytes(ini[i], saved[i]);
            Run("stop");
        }
    }

    /// <summary>
    /// Tests in one collection run one after another, so ScanTests share a single server and its
    /// tables.
    /// </summary>
    [CollectionDefinition("Server")]
    public class ServerCollection : ICollectionFixture<ServerFixture>
    {
    }
}

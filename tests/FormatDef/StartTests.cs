/*
 * Starts the format-definition program the way its entry point does and checks that the first
 * dialog it raises is newFormat.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Tests.FormatDef
{
    public class StartTests
    {
        // Program.Main's start: read db.ini, build mainFrm and show it; the first timer tick asks for a new format.
        [Fact]
        public void MainWindowStartsAndAsksForNewFormat()
        {
            Ui.Run(() =>
            {
                string shown = null;
                // GetIni is found by name in mainFrm's assembly and called statically with 0, so
                // db.ini is loaded before mainFrm is built.
                typeof(global::FormatDef.mainFrm).Assembly.GetType("FormatDef.getpara").GetMethod("GetIni").Invoke(null, new object[] { 0 });
                var main = new global::FormatDef.mainFrm();
                Ui.Answer(f =>
                {
                    // Records which dialog came up and cancels it, so that the modal call returns.
                    shown = f.GetType().Name;
                    f.DialogResult = DialogResult.Cancel;
                });
                main.Show();
                Stopwatch sw = Stopwatch.StartNew();
                // DoEvents keeps the message loop turning so that mainFrm's timer can fire. The
                // loop stops once a dialog has been seen or after 30 seconds.
                while (shown == null && sw.ElapsedMilliseconds < 30000)
                {
                    Application.DoEvents();
                    Thread.Sleep(20);
                }
                Assert.Equal("newFormat", shown);
                Assert.Equal("文件(&F)", main.MainMenuStrip.Items["文件ToolStripMenuItem"].Text);
                typeof(global::FormatDef.mainFrm).GetField("bsave", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(main, true);
                main.Close();
            });
        }
    }
}

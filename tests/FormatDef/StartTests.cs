using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Tests.FormatDef
{
    public class StartTests
    {
        // Program.Main's start: read db.ini, build mainFrm and run it; the first timer tick asks for a new format.
        [Fact]
        public void MainWindowStartsAndAsksForNewFormat()
        {
            var shown = new List<string>();
            string menu = null, theme = null;
            Exception err = null;
            var done = new ManualResetEvent(false);
            var t = new Thread(() =>
            {
                try
                {
                    Assembly asm = typeof(global::FormatDef.mainFrm).Assembly;
                    asm.GetType("FormatDef.getpara").GetMethod("GetIni").Invoke(null, new object[] { 0 });
                    var main = new global::FormatDef.mainFrm();
                    var timer = new System.Windows.Forms.Timer { Interval = 50 };
                    timer.Tick += (s, e) =>
                    {
                        foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                        {
                            if (!f.Modal || !f.Visible) continue;
                            shown.Add(f.GetType().Name);
                            f.DialogResult = f.GetType().Name == "newFormat" ? DialogResult.Cancel : DialogResult.No;
                        }
                        if (shown.Contains("newFormat") && main.Visible && menu == null)
                        {
                            var strip = (MenuStrip)main.MainMenuStrip;
                            menu = strip.Items["文件ToolStripMenuItem"].Text;
                            theme = ((WeifenLuo.WinFormsUI.Docking.DockPanel)main.Controls["dockPanel1"]).Theme.GetType().Name;
                            done.Set();
                            typeof(global::FormatDef.mainFrm).GetField("bsave", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(main, true);
                            main.BeginInvoke(new Action(main.Close));
                        }
                    };
                    timer.Start();
                    Application.Run(main);
                    timer.Stop();
                }
                catch (Exception ex)
                {
                    err = ex;
                    done.Set();
                }
            });
            t.SetApartmentState(ApartmentState.STA);
            t.IsBackground = true;   // under Mono the loop may stay after the close
            t.Start();
            Assert.True(done.WaitOne(60000));
            Assert.Null(err);
            Assert.Equal("newFormat", shown.First());
            Assert.Equal("文件(&F)", menu);
            Assert.Equal("PlainTheme", theme);
        }
    }
}

/*
 * Signs in through FormLogin and checks what sign-in and FormMain leave in HTTPScan's static
 * getpara fields. LogIn sets the server settings, fills the two text boxes and calls the click
 * handler directly. Every test signs in again first, because FormMain and the working windows read
 * the context that sign-in and the subject choice put in those statics. The Server collection
 * keeps these tests from running in parallel with the other classes that change the same server
 * data.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using HTTPScan;

namespace Tests.HTTPScan
{
    // The start's jobs through FormLogin and FormMain against the server stand-in (seed: user scan01/123456, exam 24001).
    [Collection("Server")]
    public class Forms
    {
        /// <summary>
        /// getpara is fetched by name and its fields are static, so GetValue and SetValue take a
        /// null target.
        /// </summary>
        private static readonly Type getpara = typeof(FormScan).Assembly.GetType("HTTPScan.getpara");

        private static object Para(string name)
        {
            return getpara.GetField(name).GetValue(null);
        }

        private static FormLogin LogIn(string pass)
        {
            // Both settings are reset before each sign-in so that values left by an earlier test
            // do not carry over.
            getpara.GetField("strServerIp").SetValue(null, "http://127.0.0.1:8080");
            getpara.GetField("strDbUser").SetValue(null, "");
            FormLogin f = new FormLogin();
            f.Show();
            Ui.Get<TextBox>(f, "textBox1").Text = "scan01";
            Ui.Get<TextBox>(f, "textBox2").Text = pass;
            Ui.Call(f, "button1_Click");
            return f;
        }

        // Signing in keeps the token, instance and database, and writes them to db.ini as FormatDef reads them.
        [Fact]
        public void LogInSignsInAtTheServer()
        {
            Ui.Run(() =>
            {
                Assert.True(LogIn("123456").bLogin);
                // The token is checked only by its length of 32 characters.
                Assert.Equal(32, ((string)Para("stoken")).Length);
                Assert.Equal("1001", Para("sslid"));
                Assert.Equal("db_1001", Para("strDatabase"));
                Type fd = typeof(global::FormatDef.mainFrm).Assembly.GetType("FormatDef.getpara");
                // FormatDef's own getpara reads db.ini back, so matching values show that the two
                // programs share these settings through that file.
                fd.GetMethod("GetIni").Invoke(null, new object[] { 0 });
                Assert.Equal(Para("stoken"), fd.GetField("stoken").GetValue(null));
                Assert.Equal("db_1001", fd.GetField("strDatabase").GetValue(null));
            });
        }

        [Fact]
        public void WrongPasswordIsRefused()
        {
            Ui.Run(() =>
            {
                FormLogin f = LogIn("654321");
                Assert.False(f.bLogin);
                // A refused sign-in clears the password box. The shown messages are checked once
                // the run has returned.
                Assert.Equal("", Ui.Get<TextBox>(f, "textBox2").Text);
            });
            Assert.Equal(new[] { "用户名或密码错误！" }, Ui.Messages);
        }

        // FormMain lists the exams and their subjects; choosing one sets the current subject everywhere.
        [Fact]
        public void ChoosingASubjectSetsTheContext()
        {
            Ui.Run(() =>
            {
                LogIn("123456");
                FormMain m = new FormMain();
                m.Show();
                Assert.Equal("24001_2024年春季期中考试", Ui.Get<ComboBox>(m, "comboBox1").Text);
                // Index 1 picks subject 002. The asserts show that its handler copies exam and
                // subject into getpara and into FormMain2's static scurkmdm.
                Ui.Get<ComboBox>(m, "comboBox2").SelectedIndex = 1;
                Assert.Equal("24001", Para("scurksdm"));
                Assert.Equal("002", Para("scurkmdm"));
                Assert.Equal("数学", Para("scurkmmc"));
                Assert.Equal("002", FormMain2.scurkmdm);
                Assert.Equal("第一中学", ((System.Collections.Generic.List<string>)Para("zzmc"))[0]);
                m.Dispose();
            });
        }

        // The three working windows open on the chosen subject, and FormatDef starts with its subject arguments.
        [Fact]
        public void WindowsOpenOnTheSubject()
        {
            Ui.Run(() =>
            {
                LogIn("123456");
                FormMain m = new FormMain();
                m.Show();
                Ui.Get<ComboBox>(m, "comboBox2").SelectedIndex = 1;
                foreach (string b in new[] { "button1", "button2", "button3" })
                    Ui.Get<Button>(m, b).PerformClick();
                // The open forms are copied into an array first, because disposing them later
                // would change Application.OpenForms during the loop.
                Form[] open = Application.OpenForms.Cast<Form>().ToArray();
                Assert.Equal("扫描答卷", open.OfType<FormScan>().Single().Text);
                Assert.Equal("101_第一中学", Ui.Get<ComboBox>(open.OfType<Formsjsb>().Single(), "comboBox1").Items[1]);
                Assert.Equal("学校:", Ui.Get<Label>(open.OfType<Formtxjc>().Single(), "label2").Text);
                Ui.Get<Button>(m, "button4").PerformClick();
                Process p = Ui.Get<Process>(m, "pformatdef");
                // The arguments carry instance, exam, subject code and quoted subject name,
                // followed by two 1s. The process is killed so that it does not outlive the test.
                Assert.Equal("1001 24001 002 \"数学\" 1 1", p.StartInfo.Arguments);
                if (!p.HasExited) p.Kill();
                foreach (Form f in open) f.Dispose();
            });
        }
    }
}

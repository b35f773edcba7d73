/*
 * Drives the scan-records window Formsjsb against the local server for subject 002 of exam 24001.
 * Every test runs Open, which signs in, chooses the subject in FormMain, rebuilds a known batch
 * with Batch and only then constructs the window, so the window's load step reads that batch.
 * Server rows are written and read back through Post, over the same services the program calls and
 * with the token that sign-in left in getpara, so Sql and Val only work after sign-in. Handlers
 * that raise dialogs are called after Pass, Key or Folder has handed over a callback that fills in
 * the next dialog.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using Xunit;
using HTTPScan;

namespace Tests.HTTPScan
{
    // The scan-records window's jobs on subject 002 of the stand-in's seed plus a submitted batch of three sheets:
    // B1 (2400101) and B2 (2400102) recognised and matched, B3 (2400199, not on the roster) unmatched.
    [Collection("Server")]
    public class FormsjsbJobs
    {
        /// <summary>
        /// This is the table prefix for this subject: appending smb gives db_1001.t_24001_002_smb
        /// for the sheets, and appending kmcjb gives the candidates table.
        /// </summary>
        private const string T = "db_1001.t_24001_002_";
        private static readonly Assembly hs = typeof(FormScan).Assembly;
        /// <summary>
        /// One temp folder holds the batch images and every download target, and all tests in the
        /// class share it.
        /// </summary>
        private static readonly string dir = Path.Combine(Path.GetTempPath(), "hs11");

        /// <summary>
        /// Reads a static getpara field, writing v first when it is not null. So P("x", v) returns
        /// v, and a field can never be set to null through P.
        /// </summary>
        private static object P(string name, object v = null)
        {
            FieldInfo f = hs.GetType("HTTPScan.getpara").GetField(name);
            if (v != null) f.SetValue(null, v);
            return f.GetValue(null);
        }

        /// <summary>
        /// Posts yhzh, the signed-in token and the SQL as a form body, fails the test unless the
        /// reply's res is "True", and returns the reply's result array.
        /// </summary>
        private static JArray Post(string service, string sql)
        {
            WebClient wc = new WebClient();
            wc.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
            JObject jo = JObject.Parse(Encoding.UTF8.GetString(wc.UploadData("http://127.0.0.1:8080/CloudMarking/" + service, "POST",
                Encoding.UTF8.GetBytes("yhzh=scan01&token=" + P("stoken") + "&sql=" + sql))));
            Assert.Equal("True", (string)jo["res"]);
            return (JArray)jo["result"];
        }

        private static void Sql(params string[] sqls)
        {
            // Each statement is followed by @#$#@ and all of them go in one update request; for
            // example, Sql("a", "b") sends a@#$#@b@#$#@.
            Post("webService_updates.do", string.Join("", sqls.Select(s => s + "@#$#@")));
        }

        private static string Val(string sql)
        {
            JArray a = Post("webService_select.do", sql);
            // Returns the first column of the first row as text, or null when no row comes back; a
            // count(*) query gives text such as "0".
            return a.Count == 0 ? null : (string)((JObject)a[0]).Properties().First().Value;
        }

        private static void Cmd(string c)
        {
            // Fails the test unless sendcmdtoserver returns true for the command.
            Assert.True((bool)hs.GetType("HTTPScan.gvar").GetMethod("sendcmdtoserver").Invoke(null, new object[] { c }));
        }

        private static Bitmap Page(string text)
        {
            // Makes a 400 by 300 white page with one line of text at y 260, so everything above
            // that line stays white for the pixel checks in Red.
            Bitmap b = new Bitmap(400, 300);
            using (Graphics g = Graphics.FromImage(b))
            {
                g.Clear(Color.White);
                g.DrawString(text, new Font("宋体", 12), Brushes.Black, 10, 260);
            }
            return b;
        }

        // The batch as FormScan's submit leaves it (smb rows, kmcjb rows set to 2, the sheets on the image server),
        // then recognised by the server (REG ...,0).
        private static void Batch()
        {
            // Resets the subject: empties smb and pyrw, keeps only candidates up to 2400105, puts
            // every candidate back to smzt 0 in school 101, sets two images per candidate and
            // defines one question with one region. Deleting ksh above 2400105 also removes the
            // 2400199 row that MatchKeysAgain inserts.
            Sql("delete from " + T + "smb", "delete from " + T + "pyrw", "delete from " + T + "kmcjb where ksh > '2400105'",
                "update " + T + "kmcjb set smzt = '0',bmh = null,smyh = null,gjzzjbz = '0',omrzjbz = '0',qfbz = '1',kmcj = 0,zgtcj = 0,zgt_1 = null,zzdm = '101'",
                "delete from db_1001.t_24001_zgtxxb where kmdm = '002'", "update db_1001.t_24001_gsdyxxb set TXSL = 2,TXZS = 1 where KMDM = '002'",
                "update db_1001.t_24001_kskm set ZGTPYFS = '1' where KMDM = '002'", "delete from db_1001.t_24001_txqyxxb where kmdm = '002'",
                "insert db_1001.t_24001_zgtxxb (KMDM,STBH,STMC,STMF,TXQY) values ('002','1','第1题',10,'1')",
                "insert db_1001.t_24001_txqyxxb (KMDM,QYID,QYWZ) values ('002',1,'1:40;150;300;200')");
            Type gvar = hs.GetType("HTTPScan.gvar");
            // Points gvar at the image server on port 9000 before any file is queued.
            gvar.GetField("gip").SetValue(null, "127.0.0.1");
            gvar.GetField("gport").SetValue(null, "9000");
            // This is gvar's own static list, so the entries added here are the ones the wait
            // further down expects gvar to consume. Each entry gives instance, exam, subject and
            // path.
            var files = (System.Collections.Generic.List<string>)gvar.GetField("filepaths").GetValue(null);
            string[] ksh = { "2400101", "2400102", "2400199" };
            for (int i = 0; i < 3; i++)
            {
                // Each sheet gets the folder dir/1001/24001/002/<bmh>, holding two full pages,
                // <bmh>_full_1 and <bmh>_full_2, and one crop, <bmh>_1.
                string bmh = "B" + (i + 1), d = Path.Combine(dir, "1001", "24001", "002", bmh);
                Directory.CreateDirectory(d);
                for (int k = 1; k <= 2; k++)
                {
                    using (Bitmap b = Page(bmh + " page " + k)) b.Save(Path.Combine(d, bmh + "_full_" + k + ".jpg"), System.Drawing.Imaging.ImageFormat.Jpeg);
                    files.Add("1001 24001 002 " + Path.Combine(d, bmh + "_full_" + k + ".jpg"));
                }
                using (Bitmap b = Page(bmh + " crop")) b.Save(Path.Combine(d, bmh + "_1.jpg"), System.Drawing.Imaging.ImageFormat.Jpeg);
                files.Add("1001 24001 002 " + Path.Combine(d, bmh + "_1.jpg"));
                // Writing \\\\ in the source puts two backslashes into the SQL text between folder
                // and file. dybz is 1 for B1 and B2 and 0 for B3, and sbksh holds the number each
                // sheet was read as.
                Sql(string.Format("insert {0}smb (bmh,page_1,page_2,smyh,sbksh,dybz,zzdm,smsj) values ('{1}','{2}','{3}','scan01','{4}','{5}','',NOW())",
                    T, bmh, d + "\\\\" + bmh + "_full_1.jpg", d + "\\\\" + bmh + "_full_2.jpg", ksh[i], i < 2 ? "1" : "0"));
                // Only B1 and B2 are linked to candidates, with smzt 2. 2400199 has no kmcjb row,
                // so B3 stays unmatched.
                if (i < 2)
                    Sql(string.Format("update {0}kmcjb set bmh = '{1}',smyh = 'scan01',gjzzjbz = '0',SJZS = 2,smzt = '2' where ksh = '{2}'", T, bmh, ksh[i]));
            }
            // Announces the batch of 3 sheets for instance 1001, exam 24001, subject 002.
            Cmd("SCANGS,1001,24001,002,3");
            // _nws is pointed at the stream the command used, and then one byte with the value 1
            // is sent from _cmdBuff before the receive loop starts.
            gvar.GetField("_nws").SetValue(null, gvar.GetField("netstream").GetValue(null));
            byte[] cb = (byte[])gvar.GetField("_cmdBuff").GetValue(null);
            cb[0] = 1;
            gvar.GetMethod("senddata").Invoke(null, new object[] { cb, 1 });
            // ReceiveMsg runs on its own thread so that this thread can keep polling. The wait
            // lasts at most 100 steps of 50 ms, which is 5 seconds, and the assert fails if any
            // queued file is left.
            new Thread(() => gvar.GetMethod("ReceiveMsg").Invoke(null, null)).Start();
            for (int w = 0; files.Count > 0 && w < 100; w++) Thread.Sleep(50);
            Assert.Empty(files);
            // After REG 0, 2400101 is given a score of 7 and a pyrw row with PYZT 9 by hand, so
            // the marking-data list and the trajectory download have one marked answer to show.
            Cmd("REG,1001,24001,002,0");
            Sql("update " + T + "kmcjb set kmcj = 7,zgtcj = 7,zgt_1 = 7 where ksh = '2400101'",
                "insert " + T + "pyrw (RWID,STBH,KSH,BMH,PYZT,PYCJ_1) values ('B1','1','2400101','B1','9',7)");
        }

        // Signs in, chooses exam 24001 subject 002 in FormMain and opens the window; zgtpyfs 3 enables 强制阅卷 and 下载阅卷轨迹.
        private static Formsjsb Open(string zgtpyfs = "1")
        {
            // Signs in the same way as Forms.LogIn. The token that sign-in stores is what Post
            // sends, so Batch must come after it.
            P("strServerIp", "http://127.0.0.1:8080");
            P("strDbUser", "");
            FormLogin fl = new FormLogin();
            fl.Show();
            Ui.Get<TextBox>(fl, "textBox1").Text = "scan01";
            Ui.Get<TextBox>(fl, "textBox2").Text = "123456";
            Ui.Call(fl, "button1_Click");
            // Choosing index 1 in FormMain sets subject 002 in getpara. FormMain is then disposed,
            // and the context stays in the statics.
            FormMain m = new FormMain();
            m.Show();
            Ui.Get<ComboBox>(m, "comboBox2").SelectedIndex = 1;
            m.Dispose();
            Batch();
            // ZGTPYFS is written after Batch, which sets it to 1, and before the window is built,
            // because the window reads it when it loads.
            Sql("update db_1001.t_24001_kskm set ZGTPYFS = '" + zgtpyfs + "' where KMDM = '002'");
            Formsjsb f = new Formsjsb();
            f.Show();
            return f;
        }

        private static DataGridView Grid(Formsjsb f, int n)
        {
            // dataGridView1 lists sheets by bmh, dataGridView2 lists candidates by ksh, and
            // dataGridView3 lists marking data.
            return Ui.Get<DataGridView>(f, "dataGridView" + n);
        }

        private static string[] Col(DataGridView g, int c)
        {
            // Returns the cell values as text; Convert.ToString turns null into an empty string.
            return g.Rows.Cast<DataGridViewRow>().Select(r => Convert.ToString(r.Cells[c].Value)).ToArray();
        }

        private static void List(Formsjsb f, string what)
        {
            // Chooses a state in comboBox2 and then runs the list handler.
            Ui.Get<ComboBox>(f, "comboBox2").SelectedItem = what;
            Ui.Call(f, "button18_Click");
        }

        private static void Pass(string pass)
        {
            // Fills the password box of the next dialog and clicks OK through BeginInvoke, so the
            // click runs once the dialog is showing. If the dialog is still visible afterwards, as
            // with a wrong password, it is cancelled so that the handler can return.
            Ui.Answer(d =>
            {
                Ui.Get<TextBox>(d, "textBox2").Text = pass;
                d.BeginInvoke(new Action(() =>
                {
                    Ui.Call(d, "button1_Click");
                    if (d.Visible) d.DialogResult = DialogResult.Cancel;
                }));
            });
        }

        private static void Key(string ksh)
        {
            // Types a candidate number into the next dialog and confirms it straight away.
            Ui.Answer(d =>
            {
                Ui.Get<TextBox>(d, "textBox1").Text = ksh;
                Ui.Call(d, "button1_Click");
            });
        }

        private static string Folder(string name)
        {
            // The folder is deleted and recreated so that the listing after a download holds only
            // what that download wrote.
            string p = Path.Combine(dir, name);
            if (Directory.Exists(p)) Directory.Delete(p, true);
            Directory.CreateDirectory(p);
            Ui.Answer(d =>
            {
                // The FolderBrowserDialog is taken from the received dialog's owner field, and its
                // OK handler is invoked with the path already set.
                FolderBrowserDialog b = (FolderBrowserDialog)Ui.Get(d, "owner");
                b.SelectedPath = p;
                Ui.Call(b, "OnClickOKButton", null, EventArgs.Empty);
            });
            return p;
        }

        private static void Select(DataGridView g, string ksh)
        {
            g.ClearSelection();
            // Selects exactly one row, the first whose first cell equals ksh. First throws when no
            // row matches.
            g.Rows.Cast<DataGridViewRow>().First(r => Convert.ToString(r.Cells[0].Value) == ksh).Selected = true;
        }

        // Load: subject info from kskm, images per candidate from gsdyxxb, schools; button19/20 shown while sheets outnumber matched candidates.
        [Fact]
        public void LoadReadsTheSubject()
        {
            Ui.Run(() =>
            {
                Formsjsb f = Open();
                // txfwqdz is built from gip and gport, and icurtxsl is 2 because of the TXSL that
                // Batch wrote.
                Assert.Equal("http://127.0.0.1:9000/", P("txfwqdz"));
                Assert.Equal(2, P("icurtxsl"));
                Assert.Equal(new object[] { "全部", "101_第一中学", "102_第二中学" }, Ui.Get<ComboBox>(f, "comboBox1").Items.Cast<object>().ToArray());
                // There are three sheets but only two matched candidates, so button19 is shown.
                // With ZGTPYFS 1, 强制阅卷 stays disabled.
                Assert.True(Ui.Get<Button>(f, "button19").Visible);
                Assert.False(Ui.Get<ToolStripMenuItem>(f, "强制阅卷ToolStripMenuItem").Enabled);
                f.Dispose();
            });
        }

        // button18 lists by each comboBox2 state.
        [Fact]
        public void ListsByState()
        {
            Ui.Run(() =>
            {
                Formsjsb f = Open();
                // 2400102 gets omrzjbz 3 and qfbz 0, and B3 gets sbbz 3. The lists below show
                // which state each of these values feeds.
                Sql("update " + T + "kmcjb set omrzjbz = '3',qfbz = '0' where ksh = '2400102'",
                    "update " + T + "smb set sbbz = '3' where bmh = 'B3'");
                DataGridView g = Grid(f, 2);
                List(f, "已扫");
                // 已扫 lists the two matched candidates, and 未扫 lists the other three of the five
                // that Batch left.
                Assert.Equal(new[] { "2400101", "2400102" }, Col(g, 0));
                List(f, "未扫");
                Assert.Equal(new[] { "2400103", "2400104", "2400105" }, Col(g, 0));
                Assert.Equal("1", g.Rows[2].Cells["xkbz"].Value);
                List(f, "未识别");
                Assert.Empty(Col(g, 0));
                List(f, "OMR必检");
                Assert.Equal(new[] { "2400102" }, Col(g, 0));
                List(f, "OMR修改");
                Assert.Equal(new[] { "2400102" }, Col(g, 0));
                List(f, "未切分");
                Assert.Equal(new[] { "2400102" }, Col(g, 0));
                List(f, "未上传");
                Assert.Equal(new[] { "2400101", "2400102" }, Col(g, 0));
                List(f, "无法识别");
                Assert.Empty(Col(g, 0));
                List(f, "评阅数据");
                // 评阅数据 fills dataGridView3 from the pyrw row that Batch wrote: number, name,
                // question 1, its name, the score 7 shown as 7.0, and an empty last cell.
                Assert.Equal(new[] { "2400101", "张三", "1", "第1题", "7.0", "" }, Enumerable.Range(0, 6).Select(c => Convert.ToString(Grid(f, 3).Rows[0].Cells[c].Value)).ToArray());
                List(f, "已作废");
                // 已作废 lists sheets, not candidates, so dataGridView1 is read. B3 is the only sheet
                // with sbbz 3.
                Assert.Equal(new[] { "B3" }, Col(Grid(f, 1), 0));
                List(f, "OMR_H拒识");
                Assert.Empty(Col(g, 0));
                List(f, "客观题必检");
                // 客观题必检 lists all five candidates.
                Assert.Equal(5, g.Rows.Count);
                f.Dispose();
            });
        }

        // button10 by number/name/class, button12 by exam room.
        [Fact]
        public void Searches()
        {
            Ui.Run(() =>
            {
                Formsjsb f = Open();
                Ui.Get<TextBox>(f, "textBox2").Text = "李四";
                // button10 finds the candidate by name and shows the sheet B2 in column 2.
                // button12 with "02" finds the two candidates of that exam room.
                Ui.Call(f, "button10_Click");
                Assert.Equal(new[] { "2400102" }, Col(Grid(f, 2), 0));
                Assert.Equal("B2", Grid(f, 2).Rows[0].Cells[2].Value);
                Ui.Get<TextBox>(f, "textBox2").Text = "02";
                Ui.Call(f, "button12_Click");
                Assert.Equal(new[] { "2400104", "2400105" }, Col(Grid(f, 2), 0));
                f.Dispose();
            });
        }

        // button2: the unmatched sheet B3 is given candidate 2400103 in ErrKeyImg; the rows and REG 4 reach the server;
        // while the server cannot be reached the sheet stays in the list.
        [Fact]
        public void UnmatchedSheetIsMatchedByHand()
        {
            Ui.Run(() =>
            {
                Formsjsb f = Open();
                // The callback confirms 2400103 and then moves strServerIp away from the server.
                // The handler's later requests therefore fail and B3 must stay listed. The setting
                // is restored before the second try.
                Ui.Answer(d =>
                {
                    Ui.Get<TextBox>(d, "textBox1").Text = "2400103";
                    Ui.Call(d, "button1_Click");
                    P("strServerIp", "http://127.0.0.1:1");
                });
                Ui.Call(f, "button2_Click");
                P("strServerIp", "http://127.0.0.1:8080");
                Assert.Equal(new[] { "B3" }, Col(Grid(f, 1), 0));
                Key("2400103");
                Ui.Call(f, "button2_Click");
                // The second try links B3 to 2400103 with gjzzjbz 1, sets the sheet's dybz to 1
                // and empties the unmatched list.
                Assert.Equal("B3", Val("select bmh from " + T + "kmcjb where ksh = '2400103'"));
                Assert.Equal("1", Val("select gjzzjbz from " + T + "kmcjb where ksh = '2400103'"));
                Assert.Equal("1", Val("select dybz from " + T + "smb where bmh = 'B3'"));
                Assert.Empty(Col(Grid(f, 1), 0));
                f.Dispose();
            });
        }

        // button8 (unreadable sheets), button20 (unmatched) and a double-click on a row open ErrKeyImg on each sheet in turn.
        [Fact]
        public void WrongSheetsAreFixedByHand()
        {
            Ui.Run(() =>
            {
                Formsjsb f = Open();
                Key("2400103");
                // button8 matches B3 to 2400103. The SQL then undoes that match so B3 is unmatched
                // again for button20.
                Ui.Call(f, "button8_Click");
                Assert.Equal("B3", Val("select bmh from " + T + "kmcjb where ksh = '2400103'"));
                Sql("update " + T + "smb set dybz = '0' where bmh = 'B3'", "update " + T + "kmcjb set bmh = null,smzt = '0' where ksh = '2400103'");
                Key("2400104");
                Ui.Call(f, "button20_Click");
                Assert.Equal("B3", Val("select bmh from " + T + "kmcjb where ksh = '2400104'"));
                Sql("update " + T + "kmcjb set bmh = null,smzt = '0' where ksh = '2400104'");
                // Cancelling the dialog leaves B3 in the list, still unmatched.
                Ui.Answer(d => d.DialogResult = DialogResult.Cancel);
                Ui.Call(f, "button20_Click");
                Assert.Equal("B3", Grid(f, 1).Rows[0].Cells[0].Value);
                Key("2400105");
                // A double-click on cell (0, 0) of dataGridView1 opens the same dialog for that
                // row's sheet, B3.
                Ui.Call(f, "dataGridView1_CellDoubleClick", null, new DataGridViewCellEventArgs(0, 0));
                Assert.Equal("B3", Val("select bmh from " + T + "kmcjb where ksh = '2400105'"));
                Assert.Empty(Col(Grid(f, 1), 0));
                f.Dispose();
            });
        }

        // button1 (FormLogin) clears the subject's scans on the server with REG 3.
        [Fact]
        public void ClearAndRescanSubject()
        {
            Ui.Run(() =>
            {
                Formsjsb f = Open();
                Pass("123456");
                Ui.Call(f, "button1_Click");
                // sbbz is compared as text, so '0', '1' and '2' all count as below '3'. Both
                // counts must be 0 after REG 3.
                Assert.Equal("0", Val("select count(*) as JS from " + T + "kmcjb where smzt <> '0'"));
                Assert.Equal("0", Val("select count(*) as JS from " + T + "smb where sbbz < '3'"));
                f.Dispose();
            });
        }

        // button17 (FormVermm) voids the sheets and resets the candidates; with a wrong password nothing changes.
        [Fact]
        public void ClearBySchoolNeedsThePassword()
        {
            Ui.Run(() =>
            {
                Formsjsb f = Open();
                Pass("654321");
                Ui.Call(f, "button17_Click");
                // With the wrong password the message appears, the two matched candidates keep
                // smzt 1, and no sheet is voided.
                Assert.Contains("密码错误！", Ui.Messages);
                Assert.DoesNotContain("清除完成!", Ui.Messages);
                Assert.Equal("2", Val("select count(*) as JS from " + T + "kmcjb where smzt = '1'"));
                Assert.Equal("0", Val("select count(*) as JS from " + T + "smb where sbbz = '3'"));
                Pass("123456");
                Ui.Call(f, "button17_Click");
                Assert.Contains("清除完成!", Ui.Messages);
                Assert.Equal("0", Val("select count(*) as JS from " + T + "kmcjb where smzt <> '0'"));
                // With the right password all candidates return to smzt 0 and all three sheets get
                // sbbz 3.
                Assert.Equal("3", Val("select count(*) as JS from " + T + "smb where sbbz = '3'"));
                f.Dispose();
            });
        }

        // button17 on one school and 未上传 resets only that school's candidates.
        [Fact]
        public void ClearOneSchoolNotUploaded()
        {
            Ui.Run(() =>
            {
                Formsjsb f = Open();
                // 2400102 moves to school 102. comboBox1 index 2 is 102 in the list that Load
                // fills (全部, 101, 102), so only 2400102 is reset.
                Sql("update " + T + "kmcjb set zzdm = '102' where ksh = '2400102'");
                Ui.Get<ComboBox>(f, "comboBox1").SelectedIndex = 2;
                Ui.Get<ComboBox>(f, "comboBox2").SelectedItem = "未上传";
                Pass("123456");
                Ui.Call(f, "button17_Click");
                Assert.Equal("1", Val("select smzt from " + T + "kmcjb where ksh = '2400101'"));
                Assert.Equal("0", Val("select smzt from " + T + "kmcjb where ksh = '2400102'"));
                f.Dispose();
            });
        }

        // A user of a district (no own school, zzdmofxq given) lists and recognises again within the district's schools.
        [Fact]
        public void DistrictUserKeepsToItsSchools()
        {
            // The district lists are static and shared with every test, so they are set before
            // Open and emptied in finally, even when an assert fails.
            P("zzdmofxq", new System.Collections.Generic.List<string> { "102" });
            P("zzmcofxq", new System.Collections.Generic.List<string> { "第二中学" });
            try
            {
                Ui.Run(() =>
                {
                    Formsjsb f = Open();
                    Sql("update " + T + "kmcjb set zzdm = '102',omrzjbz = '1' where ksh = '2400102'", "update " + T + "kmcjb set omrzjbz = '1' where ksh = '2400101'");
                    Ui.Get<ComboBox>(f, "comboBox1").SelectedIndex = 1;
                    // The only marking row belongs to 2400101 in school 101, outside the district,
                    // so no row is listed.
                    List(f, "评阅数据");
                    Assert.Equal(0, Grid(f, 3).RowCount);
                    Ui.Get<ComboBox>(f, "comboBox1").SelectedIndex = 0;
                    Pass("123456");
                    // Recognising again over 全部 resets omrzjbz only for 2400102, the candidate in
                    // the district's school 102. 2400101 keeps the value 1.
                    Ui.Call(f, "button14_Click");
                    Assert.Equal("1", Val("select omrzjbz from " + T + "kmcjb where ksh = '2400101'"));
                    Assert.Equal("0", Val("select omrzjbz from " + T + "kmcjb where ksh = '2400102'"));
                    f.Dispose();
                });
            }
            finally
            {
                ((System.Collections.Generic.List<string>)P("zzdmofxq")).Clear();
                ((System.Collections.Generic.List<string>)P("zzmcofxq")).Clear();
            }
        }

        // button15 (FormLogin) and button14 (FormVermm) have the server recognise the subject again (REG 5);
        // 重新识别 resets the chosen sheets and sends REG 0.
        [Fact]
        public void RecogniseAgain()
        {
            Ui.Run(() =>
            {
                Formsjsb f = Open();
                // B1 and 2400101 are set to 2 so that button15's reset back to 1 can be seen.
                Sql("update " + T + "smb set sbbz = '2' where bmh = 'B1'", "update " + T + "kmcjb set smzt = '2' where ksh = '2400101'");
                Pass("123456");
                Ui.Call(f, "button15_Click");
                Assert.Equal("1", Val("select smzt from " + T + "kmcjb where ksh = '2400101'"));
                Assert.Equal("1", Val("select sbbz from " + T + "smb where bmh = 'B1'"));
                Sql("update " + T + "kmcjb set omrzjbz = '1' where ksh = '2400101'");
                Pass("123456");
                Ui.Call(f, "button14_Click");
                Assert.Equal("0", Val("select omrzjbz from " + T + "kmcjb where ksh = '2400101'"));
                Assert.Equal("1", Val("select smzt from " + T + "kmcjb where ksh = '2400101'"));
                // Voiding B2 and resetting 2400102 makes B2 the only row under 已作废. 重新识别 then
                // brings B2 back to sbbz 1 and 2400102 back to smzt 1.
                Sql("update " + T + "smb set sbbz = '3' where bmh = 'B2'", "update " + T + "kmcjb set smzt = '0' where ksh = '2400102'");
                List(f, "已作废");
                Grid(f, 1).Rows[0].Selected = true;
                Pass("123456");
                Ui.Call(f, "重新识别ToolStripMenuItem_Click");
                Assert.Equal("1", Val("select sbbz from " + T + "smb where bmh = 'B2'"));
                Assert.Equal("1", Val("select smzt from " + T + "kmcjb where ksh = '2400102'"));
                f.Dispose();
            });
        }

        // button19 (FormVermm): after 2400199 joins the roster, REG 7 matches the sheet B3 to it.
        [Fact]
        public void MatchKeysAgain()
        {
            Ui.Run(() =>
            {
                Formsjsb f = Open();
                // The new roster row for 2400199 is what lets button19's REG 7 match B3, which
                // sets bmh to B3 and smzt to 1.
                Sql("insert " + T + "kmcjb (KSID,KSH,XM,ZZDM) values ('2400199','2400199','钱八','101')");
                Pass("123456");
                Ui.Call(f, "button19_Click");
                Assert.Equal("B3", Val("select bmh from " + T + "kmcjb where ksh = '2400199' and smzt = '1'"));
                f.Dispose();
            });
        }

        // 强制阅卷 sets the chosen candidates still awaiting recognition to marked.
        [Fact]
        public void ForceMarking()
        {
            Ui.Run(() =>
            {
                Formsjsb f = Open("3");
                Assert.True(Ui.Get<ToolStripMenuItem>(f, "强制阅卷ToolStripMenuItem").Enabled);
                // Both matched candidates are set to smzt 2 so that both are listed under 未识别.
                // Only the selected 2400102 becomes 1.
                Sql("update " + T + "kmcjb set smzt = '2' where ksh in ('2400101','2400102')");
                List(f, "未识别");
                Select(Grid(f, 2), "2400102");
                Ui.Call(f, "强制阅卷ToolStripMenuItem_Click");
                Assert.Equal("1", Val("select smzt from " + T + "kmcjb where ksh = '2400102'"));
                Assert.Equal("2", Val("select smzt from " + T + "kmcjb where ksh = '2400101'"));
                f.Dispose();
            });
        }

        /// <summary>
        /// Returns true at the first pixel in [x0, x1) by [y0, y1) that is strongly red (R over
        /// 180, G and B under 100), so black text and gray JPEG edges never count. The ranges must
        /// lie inside the image, or GetPixel throws.
        /// </summary>
        private static bool Red(string file, int x0, int y0, int x1, int y1)
        {
            using (Bitmap b = new Bitmap(file))
                for (int x = x0; x < x1; x++)
                    for (int y = y0; y < y1; y++)
                    {
                        Color c = b.GetPixel(x, y);
                        if (c.R > 180 && c.G < 100 && c.B < 100) return true;
                    }
            return false;
        }

        // 下载图像, 下载学生作答, 下载异常记录图像 and 下载阅卷轨迹 (scores drawn in red where the question's region is).
        [Fact]
        public void Downloads()
        {
            Ui.Run(() =>
            {
                Formsjsb f = Open("3");
                Assert.True(Ui.Get<ToolStripMenuItem>(f, "下载阅卷轨迹ToolStripMenuItem").Enabled);
                List(f, "已扫");
                Select(Grid(f, 2), "2400101");
                // Each Folder call answers the next folder dialog with a fresh, empty folder,
                // which the download then fills.
                string p = Folder("img");
                Ui.Call(f, "下载图像ToolStripMenuItem_Click");
                Assert.Equal(new[] { "2400101_full_1.jpg", "2400101_full_2.jpg" }, Directory.GetFiles(p).Select(Path.GetFileName).OrderBy(s => s).ToArray());
                p = Folder("zd");
                Ui.Call(f, "下载学生作答ToolStripMenuItem_Click");
                // The answer folder joins instance and exam (100124001) with subject 002. Inside
                // it come the subject, question 1, and a folder named with the candidate's number
                // and name.
                string d = Path.Combine(p, "100124001_002", "002", "1", "2400101_张三");
                Assert.Equal(new[] { "1.jpg", "full-1.jpg", "full-2.jpg" }, Directory.GetFiles(d).Select(Path.GetFileName).OrderBy(s => s).ToArray());
                p = Folder("gj");
                Ui.Call(f, "下载阅卷轨迹ToolStripMenuItem_Click");
                // Page 1 of 2400101 must show red in both bands checked, and page 2 must show no
                // red at all.
                Assert.True(Red(Path.Combine(p, "2400101_1.jpg"), 120, 40, 400, 80));
                Assert.True(Red(Path.Combine(p, "2400101_1.jpg"), 40, 150, 200, 190));
                Assert.False(Red(Path.Combine(p, "2400101_2.jpg"), 0, 0, 400, 300));
                // After button2_Click, row 0 of dataGridView1 is selected for the download of the
                // exception-record images.
                Ui.Call(f, "button2_Click");
                Grid(f, 1).Rows[0].Selected = true;
                p = Folder("yc");
                Ui.Call(f, "下载图像ToolStripMenuItem1_Click");
                Assert.Equal(new[] { "B3_full_1.jpg", "B3_full_2.jpg" }, Directory.GetFiles(p).Select(Path.GetFileName).OrderBy(s => s).ToArray());
                // Each of the four downloads ends with the same message.
                Assert.Equal(4, Ui.Messages.Count(m => m == "下载结束！"));
                f.Dispose();
            });
        }

        // 水印测试 (button16) writes the watermark over the first sample page, gray as the format definition leaves it, to FontMark.jpg.
        [Fact]
        public void WatermarkTest()
        {
            Ui.Run(() =>
            {
                Formsjsb f = Open();
                // A sample first page is made in tmpimg from a plain page through FormatDef's
                // LoadDll.new_ComputeAngle before button16 is pressed.
                string tmp = Path.Combine(Application.StartupPath, "tmpimg");
                Page("B1").Save(Path.Combine(dir, "page.jpg"), System.Drawing.Imaging.ImageFormat.Jpeg);
                global::FormatDef.LoadDll.new_ComputeAngle(Path.Combine(dir, "page.jpg"), 3, Path.Combine(tmp, "sample_full_1.jpg"), 3);
                Ui.Call(f, "button16_Click");
                Assert.True(Red(Path.Combine(tmp, "FontMark.jpg"), 100, 20, 300, 50));
                f.Dispose();
            });
        }

        // button4 keeps the chosen scan folder in db.ini.
        [Fact]
        public void ScanFolderIsSaved()
        {
            Ui.Run(() =>
            {
                Formsjsb f = Open();
                string p = Folder("scandir");
                Ui.Call(f, "button4_Click");
                Assert.Equal(p, Ui.Get<TextBox>(f, "textBox1").Text);
                // ScanFilePath is overwritten and GetIni reloads db.ini, so the check shows that
                // the file, not the field, kept the folder.
                P("ScanFilePath", "x");
                hs.GetType("HTTPScan.getpara").GetMethod("GetIni").Invoke(null, new object[] { 0 });
                Assert.Equal(p, P("ScanFilePath"));
                f.Dispose();
            });
        }
    
        // sendbuffile: the first template of the subject goes to the image server as sample pages and the .sub, gsdyxxb gets its image count.
        [Fact]
        public void TemplateIsUploaded()
        {
            Ui.Run(() =>
            {
                Formsjsb f = Open();
                // TXSL is set to 0 so that the 2 read afterwards can only come from sendbuffile.
                Sql("update db_1001.t_24001_gsdyxxb set TXSL = 0 where KMDM = '002'");
                string sub = Path.Combine(dir, "t.sub");
                Sheets.Template(sub);
                P("ScanFilePath", Path.Combine(dir, "scan"));
                Assert.True((bool)Ui.Call(f, "sendbuffile", sub));
                Assert.Equal("2", Val("select TXSL from db_1001.t_24001_gsdyxxb where KMDM = '002'"));
                Assert.Equal("3", Val("select sbbz from " + T + "smb where bmh = 'sample'"));
                WebClient wc = new WebClient();
                // The .sub on the image server must match the local file byte for byte, and the
                // first sample page must be there and not empty.
                Assert.Equal(File.ReadAllBytes(sub), wc.DownloadData("http://127.0.0.1:9000/1001/24001/002/sample/24001_002.sub"));
                Assert.NotEmpty(wc.DownloadData("http://127.0.0.1:9000/1001/24001/002/sample/sample_full_1.jpg"));
                f.Dispose();
            });
        }
    }
}

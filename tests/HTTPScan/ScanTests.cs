/*
 * Runs FormScan end to end against a live server. Each test calls Open to sign in, reset room 01's
 * score rows over SQL, write the template and the scanner folder setting, and create the window.
 * It then invokes the window's handlers by name and reads dataGridView1, the roster grid or the
 * database. Open must come before any button, because it sets the getpara fields and files the
 * window works from. Tests that change other getpara fields restore them in finally blocks,
 * because those fields are static and shared by every test in the Server collection.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using Xunit;
using HTTPScan;

namespace Tests.HTTPScan
{
    // FormScan's jobs on the server stand-in (exam 24001, subject 001 语文; roster of room 01: 2400101 张三, 2400102 李四, 2400103 王五):
    // sheets from the scanner stand-in's folder, recognised against a template written by FormatDef's template store;
    // the scans are kept under a folder whose name holds a quote, as the submitted SQL carries it.
    [Collection("Server")]
    public class ScanTests
    {
        /// <summary>
        /// getpara is looked up by name, so every setting is reached through reflection. A renamed
        /// field fails only at run time.
        /// </summary>
        private static readonly Type P = typeof(FormScan).Assembly.GetType("HTTPScan.getpara");
        /// <summary>
        /// Open deletes this fixed folder before each test, so images from an earlier run never
        /// show up in a grid. Paths stored from it keep the apostrophe.
        /// </summary>
        private static readonly string Scans = Path.Combine(Path.GetTempPath(), "scan'files");

        /// <summary>
        /// GetField finds only public fields, and SetValue with null needs a static one. A wrong
        /// name gives a NullReferenceException, and a value of the wrong type gives an
        /// ArgumentException, so iomrdtk takes an int while fjgk takes a string.
        /// </summary>
        private static void Set(string name, object v) { P.GetField(name).SetValue(null, v); }

        /// <summary>
        /// Runs a query through FormMain's private static postsql on the select endpoint and
        /// returns the reply's result array. A reply without result gives null, so a later Count or
        /// Select throws instead of passing.
        /// </summary>
        private static JArray Select(string sql)
        {
            MethodInfo m = typeof(FormMain).GetMethod("postsql", BindingFlags.NonPublic | BindingFlags.Static);
            return (JArray)((JObject)m.Invoke(null, new object[] { "webService_select.do", sql }))["result"];
        }

        // signed in on subject 001, the template in tmpimg, the scanner's folder holding sheets of these keys (null = dark sheet)
        private static FormScan Open(params string[] keys)
        {
            Set("strServerIp", "http://127.0.0.1:8080");
            FormLogin fl = new FormLogin();
            fl.Show();
            Ui.Get<TextBox>(fl, "textBox1").Text = "scan01";
            Ui.Get<TextBox>(fl, "textBox2").Text = "123456";
            // Signs in as scan01. FormMain is then shown and disposed straight away; only its
            // static executesqls is used afterwards.
            Ui.Call(fl, "button1_Click");
            FormMain m = new FormMain();
            m.Show();
            m.Dispose();
            // Puts every room 01 score row back to unscanned, with no sheet key, scan user or page
            // count. Each test then starts from the same roster whatever an earlier test
            // submitted. The second update stores the QR value that the drawn sheets carry for
            // subject 001.
            FormMain.executesqls(new System.Collections.Generic.List<string> {
                "update db_1001.t_24001_001_kmcjb set SMZT='0',BMH=NULL,SMYH=NULL,GJZZJBZ='0',SJZS=0 where KC='01'",
                "update db_1001.t_24001_gsdyxxb set DTKEWM='" + Sheets.Ewm + "' where KMDM='001'" });
            // The template file is named exam_subject.sub, here 24001_001.sub, in the tmpimg
            // folder of the start-up directory.
            Sheets.Template(Path.Combine(Application.StartupPath, "tmpimg", "24001_001.sub"));
            string ini = Path.Combine(Path.GetDirectoryName(typeof(ScanTests).Assembly.Location), "db.ini");
            // The scanner folder goes into the db.ini beside the test assembly, section ScanDll,
            // key dir, through getpara's private WritePrivateProfileString. Its value comes from
            // Sheets.Batch for the keys in the given order.
            P.GetMethod("WritePrivateProfileString", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { "ScanDll", "dir", Sheets.Batch(keys), ini });
            // The folder is removed with its contents and only then handed to ScanFilePath, so
            // every image path in the grid belongs to this test.
            if (Directory.Exists(Scans)) Directory.Delete(Scans, true);
            Set("ScanFilePath", Scans);
            // data receives the submit list files. Both folders are created up front under the
            // start-up path.
            foreach (string d in new[] { "data", "listfiletmp" })
                Directory.CreateDirectory(Path.Combine(Application.StartupPath, d));
            // The window is created last, so it is built after every setting above is in place.
            FormScan f = new FormScan();
            f.Show();
            return f;
        }

        private static DataGridView Grid(FormScan f) { return Ui.Get<DataGridView>(f, "dataGridView1"); }
        /// <summary>
        /// Convert.ToString turns a null cell into an empty string, so an unset cell compares as ""
        /// rather than throwing.
        /// </summary>
        private static string Cell(FormScan f, int row, string col) { return Convert.ToString(Grid(f).Rows[row].Cells[col].Value); }

        [Fact]
        public void ScanBringsTheSheetsInInOrder()
        {
            Ui.Run(() =>
            {
                FormScan f = Open("2400101", "2400102");
                // button1_Click scans the folder set in Open and fills dataGridView1, one row per
                // sheet.
                Ui.Call(f, "button1_Click");
                Assert.Equal(2, Grid(f).RowCount);
                for (int i = 0; i < 2; i++)
                {
                    string key = Cell(f, i, "bmh"), front = Cell(f, i, "zmtx");
                    // (i + 1).ToString("0000") gives 0001 for row 0 and 0002 for row 1, so sheet
                    // keys follow scan order.
                    Assert.EndsWith((i + 1).ToString("0000"), key);
                    // The doubled key means the front image lies in a subfolder named after the
                    // key, as key\key_full_1.jpg.
                    Assert.EndsWith(string.Format("\\{0}\\{0}_full_1.jpg", key), front);
                    Assert.True(File.Exists(front) && File.Exists(Cell(f, i, "fmtx")));
                }
                f.Dispose();
            });
        }

        // the candidate number from the key bubbles, the subject from the QR code (gsdyxxb.DTKEWM), pages and credibility from the table, on a front scanned 3 mm off
        [Fact]
        public void RecognitionReadsKeyAndSubject()
        {
            Ui.Run(() =>
            {
                FormScan f = Open("2400102");
                // A sheet drawn with shift 18 is written as 00a.jpg in the scanbatch temp folder
                // before the scan. Only row 0 is checked.
                Sheets.Make(Path.Combine(Path.GetTempPath(), "scanbatch", "00a.jpg"), "2400102", shift: 18);
                Ui.Call(f, "button1_Click");
                Assert.Equal("2400102", Cell(f, 0, "sbksh"));
                Assert.Equal(Sheets.Ewm, Cell(f, 0, "KMEWM"));
                Assert.Equal("001", Cell(f, 0, "KMDM"));
                Assert.Equal("语文", Cell(f, 0, "KMMC"));
                // pagenum lists the pages read from the sheet, each followed by a comma, so a
                // two-page sheet gives 1,2, with a trailing comma.
                Assert.Equal("1,2,", Cell(f, 0, "pagenum"));
                // TXKXD reads 100 even with the shifted front.
                Assert.Equal("100", Cell(f, 0, "TXKXD"));
                f.Dispose();
            });
        }

        // OMR-card mode: the card read by OMRReg, the number and answers cut out at FOM.ini's positions
        [Fact]
        public void OmrCardModeReadsTheCard()
        {
            Ui.Run(() =>
            {
                string fom = Path.Combine(Application.StartupPath, "omrgswj", "FOM.ini");
                Directory.CreateDirectory(Path.GetDirectoryName(fom));
                // Lines are separated by \n only. The ranges are inclusive: 1 to 7 is seven
                // positions for 2400102, and 8 to 12 is five for ABCDA.
                File.WriteAllText(fom, "[card]\nksh1=1\nksh2=7\nkgt1=8\nkgt2=12\n");
                // iomrdtk 1 selects card mode, and sfomfile names the FOM.ini section to use.
                // iomrdtk goes back to 0 in finally so later tests scan normally.
                Set("iomrdtk", 1);
                Set("sfomfile", "card");
                try
                {
                    FormScan f = Open("2400102");
                    Ui.Call(f, "button1_Click");
                    Assert.Equal("2400102", Cell(f, 0, "sbksh"));
                    Assert.Equal("ABCDA", Cell(f, 0, "OMR"));
                    // sbbz 9 marks a matched row, as it does for 2400102 in MatchingMarksEachRow.
                    Assert.Equal("9", Cell(f, 0, "sbbz"));
                    f.Dispose();
                }
                finally
                {
                    Set("iomrdtk", 0);
                }
            });
        }

        // the first sheet's room gives the roster; a number twice is 重号, one outside the room is not found, a dark sheet unreadable
        [Fact]
        public void MatchingMarksEachRow()
        {
            Ui.Run(() =>
            {
                // Five sheets: 2400101 twice, 2400102 once, 2400199 which room 01 lacks, and a
                // dark sheet. The roster grid therefore holds the room's three candidates.
                FormScan f = Open("2400101", "2400102", "2400101", "2400199", null);
                Ui.Call(f, "button1_Click");
                Assert.Equal(3, Ui.Get<DataGridView>(f, "dataGridView2").RowCount);
                // Both copies of 2400101 get 2, 2400102 gets 9, the unknown number gets 4 and the
                // dark sheet gets 5. The dark sheet has no name check; its sbksh carries the text
                // instead of a number.
                Assert.Equal(new[] { "2", "9", "2", "4", "5" }, Enumerable.Range(0, 5).Select(i => Cell(f, i, "sbbz")));
                Assert.Equal(new[] { "重号", "李四", "重号", "当前考场未找到此考号" }, Enumerable.Range(0, 4).Select(i => Cell(f, i, "xm")));
                Assert.Equal("扫描图像无法识别", Cell(f, 4, "sbksh"));
                f.Dispose();
            });
        }

        // with hdksk 0 the roster is the scanned candidates, and a sheet of one of them is 已扫描
        [Fact]
        public void AlreadyScannedIsMarked()
        {
            Ui.Run(() =>
            {
                FormScan f = Open("2400103");
                // SMZT 2 is written after Open's reset and before the scan, so the scan sees
                // 2400103 as already done.
                FormMain.executesqls(new System.Collections.Generic.List<string> { "update db_1001.t_24001_001_kmcjb set SMZT='2' where KSH='2400103'" });
                // Open never sets ihdksk, so it is changed only around the click and put back to 1
                // in finally.
                Set("ihdksk", 0);
                try
                {
                    Ui.Call(f, "button1_Click");
                }
                finally
                {
                    Set("ihdksk", 1);
                }
                // sbbz 3 marks the already-scanned case, next to 2 for a repeat, 4 for not found
                // and 5 for unreadable.
                Assert.Equal("3", Cell(f, 0, "sbbz"));
                Assert.Equal("已扫描", Cell(f, 0, "xm"));
                f.Dispose();
            });
        }

        // fjgk 1 takes the roster from ksxxb: by school (ismkzfw 1) each candidate's room and school are in their columns
        [Fact]
        public void FjgkSchoolRosterKeepsEachRoom()
        {
            Ui.Run(() =>
            {
                // The old value is kept as an object, so it can be restored whatever its type.
                // fjgk is simply reset to "0".
                object mkzfw = P.GetField("ismkzfw").GetValue(null);
                try
                {
                    FormScan f = Open("2400104");
                    // Both settings change after the window exists and before the click, so the
                    // roster built by button1_Click reflects them.
                    Set("fjgk", "1");
                    Set("ismkzfw", 1);
                    Ui.Call(f, "button1_Click");
                    DataGridView g = Ui.Get<DataGridView>(f, "dataGridView2");
                    // Each roster row is flattened to number:room:school, filtered to numbers
                    // starting 240010 and sorted. The check therefore ignores grid order and other
                    // candidates, and the roster spans rooms 01 and 02.
                    Assert.Equal(new[] { "2400101:01:第一中学", "2400102:01:第一中学", "2400103:01:第一中学", "2400104:02:第一中学", "2400105:02:第一中学" },
                        g.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value + ":" + r.Cells["kc2"].Value + ":" + r.Cells["xx2"].Value).Where(x => x.StartsWith("240010")).OrderBy(x => x));
                    f.Dispose();
                }
                finally
                {
                    Set("fjgk", "0");
                    Set("ismkzfw", mkzfw);
                }
            });
        }

        // 提交: smb and kmcjb rows as the SQL sets them, and the list file names the image server (read by FormScan's load) and every image
        [Fact]
        public void SubmitWritesTheTablesAndTheList()
        {
            Ui.Run(() =>
            {
                Set("txfwqip", "");
                Set("txfwqdk", "");
                FormScan f = Open("2400101", "2400102");
                Ui.Call(f, "button1_Click");
                // Keys and image paths are copied first, because a successful submit empties the
                // grid.
                string[] keys = { Cell(f, 0, "bmh"), Cell(f, 1, "bmh") };
                string[] pages = { Cell(f, 0, "zmtx"), Cell(f, 0, "fmtx"), Cell(f, 1, "zmtx"), Cell(f, 1, "fmtx") };
                // button3_Click submits. Room 01 has three candidates but only two sheets, so it
                // asks once about the one unscanned candidate, then continues.
                Ui.Call(f, "button3_Click");
                Assert.Equal(new[] { "未扫描列表中有1条记录未扫描，确定缺扫并提交吗？" }, Ui.Messages);
                Assert.Equal(0, Grid(f).RowCount);
                // Ordering by BMH matches grid order, since the keys end 0001 and 0002.
                JArray smb = Select(string.Format("select BMH,SBKSH,PAGE_1,DYBZ from db_1001.t_24001_001_smb where BMH in ('{0}','{1}') order by BMH", keys[0], keys[1]));
                Assert.Equal(keys, smb.Select(r => r["BMH"].ToString()));
                Assert.Equal(new[] { "2400101", "2400102" }, smb.Select(r => r["SBKSH"].ToString()));
                // PAGE_1 must equal the front path exactly, apostrophe included.
                Assert.Equal(pages[0], smb[0]["PAGE_1"].ToString());
                Assert.Equal("1", smb[0]["DYBZ"].ToString());
                // Only rows with SMZT other than 0 come back. 2400103 stays 0 although its absence
                // was accepted, and each scanned row gets SMZT 2 and SJZS 1.
                JArray cj = Select("select KSH,BMH,SMZT,SJZS from db_1001.t_24001_001_kmcjb where SMZT<>'0' and KC='01' order by KSH");
                Assert.Equal(new[] { "2400101:" + keys[0] + ":2:1", "2400102:" + keys[1] + ":2:1" }, cj.Select(r => string.Join(":", r["KSH"], r["BMH"], r["SMZT"], r["SJZS"])));
                // The list file is named from 1001, 24001, 001, the first sheet's key and 1.
                string list = Path.Combine(Application.StartupPath, "data", string.Format("1001_24001_001_{0}_1.list", keys[0]));
                // One server line is followed by one line per image in grid order, front before
                // back, each prefixed with 1001 24001 001.
                Assert.Equal(new[] { "127.0.0.1 9000 http://127.0.0.1:8080 1" }.Concat(pages.Select(p => "1001 24001 001 " + p)), File.ReadAllLines(list));
                f.Dispose();
            });
        }

        // with glyqrqs 1 the candidates left unscanned are accepted through FormVermm2 with the user's password
        [Fact]
        public void UnscannedAreAcceptedThroughFormVermm2()
        {
            Ui.Run(() =>
            {
                FormScan f = Open("2400101", "2400102");
                Ui.Call(f, "button1_Click");
                int asked = 0;
                string shown = "";
                // pass counts each window it receives. When that window is a FormVermm2, it keeps
                // textBox3's text. In every case it types 123456 into textBox2 and clicks button1.
                Action<Form> pass = v => { asked++; if (v is FormVermm2) shown += Ui.Get<TextBox>(v, "textBox3").Text; Ui.Get<TextBox>(v, "textBox2").Text = "123456"; Ui.Call(v, "button1_Click"); };
                // pass is handed over twice, and asked must reach exactly 2.
                Ui.Answer(pass);
                Ui.Answer(pass);
                Set("glyqrqs", "1");
                try
                {
                    Ui.Call(f, "button3_Click");
                }
                finally
                {
                    // glyqrqs is cleared to an empty string afterwards, not restored to an earlier
                    // value.
                    Set("glyqrqs", "");
                }
                Assert.Equal(2, asked);
                Assert.StartsWith("考场：01", shown);
                // Only the two scanned candidates reach SMZT 2. The accepted 2400103 is not
                // counted here.
                Assert.Equal(2, Select("select KSH from db_1001.t_24001_001_kmcjb where SMZT='2' and KC='01'").Count);
                f.Dispose();
            });
        }

        // submitting while a row is unmatched is refused and sends nothing
        [Fact]
        public void SubmitWithAnUnmatchedRowIsRefused()
        {
            Ui.Run(() =>
            {
                FormScan f = Open("2400101", "2400199");
                Ui.Call(f, "button1_Click");
                // 2400199 is not in room 01, so the submit stops early: both rows stay, and smb
                // holds neither key.
                Ui.Call(f, "button3_Click");
                Assert.Equal(new[] { "请处理完毕扫描表中的异常再提交！" }, Ui.Messages);
                Assert.Equal(2, Grid(f).RowCount);
                Assert.Empty(Select(string.Format("select BMH from db_1001.t_24001_001_smb where BMH in ('{0}','{1}')", Cell(f, 0, "bmh"), Cell(f, 1, "bmh"))));
                f.Dispose();
            });
        }

        // three sheets a candidate: a set missing pages 3-4 stays refused after its shortness is confirmed with the password
        [Fact]
        public void SetMissingAPageStaysRefusedWhenShortIsConfirmed()
        {
            Ui.Run(() =>
            {
                // checkmpage depends on these three getpara fields, so they are saved and restored
                // around the call.
                object[] old = { P.GetField("stydkt").GetValue(null), P.GetField("icurkmsheetcnt").GetValue(null), P.GetField("icurkmkeycnt").GetValue(null) };
                string dir = Path.Combine(Path.GetTempPath(), "shortset");
                Directory.CreateDirectory(dir);
                // This window is never shown and no sign-in or scan runs; rows go into
                // dataGridView1 by hand.
                FormScan f = new FormScan();
                foreach (string page in new[] { "1,2,", "5,6," })
                {
                    // page[0] is '1' or '5', giving 1_1.jpg, 1_2.jpg, 5_1.jpg and 5_2.jpg, empty
                    // but present.
                    string a = Path.Combine(dir, page[0] + "_1.jpg"), b = Path.Combine(dir, page[0] + "_2.jpg");
                    File.WriteAllText(a, "");
                    File.WriteAllText(b, "");
                    // Both rows are 2400101, with pagenum 1,2, and 5,6,. At three sheets a
                    // candidate, pages 3,4 are absent.
                    Grid(f).Rows.Add("1", a, b, "2400101", "张三", "", "", "", "9", page, "0", "0", "100", "1", "", "001", "语文", "", "");
                }
                int asked = 0;
                // The password window gets getpara's database user and password, so the
                // confirmation itself succeeds.
                Ui.Answer(v => { asked++; Ui.Get<TextBox>(v, "textBox1").Text = (string)P.GetField("strDbUser").GetValue(null); Ui.Get<TextBox>(v, "textBox2").Text = (string)P.GetField("strDbPass").GetValue(null); Ui.Call(v, "button1_Click"); });
                Set("stydkt", "2");
                Set("icurkmsheetcnt", 3);
                Set("icurkmkeycnt", 3);
                try
                {
                    // checkmpage(true) returns false. The message names row 1 and joins both page
                    // lists into 1,2,5,6,.
                    Assert.False((bool)Ui.Call(f, "checkmpage", true));
                }
                finally
                {
                    Set("stydkt", old[0]);
                    Set("icurkmsheetcnt", old[1]);
                    Set("icurkmkeycnt", old[2]);
                }
                Assert.Equal(1, asked);
                Assert.Equal("第1行扫描不完整1,2,5,6,", Ui.Messages[0]);
                f.Dispose();
            });
        }

        // a template with key bubbles on both pages and an absence block on each reads to JSON, each page with its own key blocks
        [Fact]
        public void TemplateJsonKeepsEachPagesKeyBlocks()
        {
            string sub = Path.Combine(Path.GetTempPath(), "twopages.sub");
            // Sheets.Template writes the base file. The public static LoadDll methods, found by
            // reflection, then add blocks to it, and each result is read as an int.
            Sheets.Template(sub);
            Type l = typeof(global::FormatDef.mainFrm).Assembly.GetType("FormatDef.LoadDll");
            Func<string, object[], int> def = (n, a) => Convert.ToInt32(l.GetMethod(n, BindingFlags.Public | BindingFlags.Static).Invoke(null, a));
            // AddOmrInfo runs with page, 1, 1 once for page 1 and once for page 2.
            foreach (byte page in new byte[] { 1, 2 })
                def("AddOmrInfo", new object[] { page, (byte)1, (byte)1 });
            // The id returned for a block added on page 2 receives one point from AddOmrPoint
            // before SaveSubFile writes the file.
            ushort key = (ushort)def("AddOmrInfo", new object[] { (byte)2, (byte)3, (byte)1 });
            def("AddOmrPoint", new object[] { key, (byte)'0', 0, 0, 60, 680, 78, 692 });
            def("SaveSubFile", new object[] { sub });
            JObject j = JObject.Parse((string)typeof(FormScan).Assembly.GetType("HTTPScan.ReadSubFormatForJson").GetMethod("ReadSubFormat").Invoke(null, new object[] { sub }));
            // gsdy must give page 1 seven omrKh entries and page 2 one, so page 2's key block
            // stays separate from page 1's. qk must read 1.
            Assert.Equal(new[] { 7, 1 }, j["gsdy"].Select(p => p["omrKh"].Count()));
            Assert.Equal(1, (int)j["qk"]);
        }
    }
}

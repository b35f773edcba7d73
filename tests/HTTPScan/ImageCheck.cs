/*
 * Drives the image-check window (Formtxjc) end to end against a running server. Each test first
 * seeds a known batch through Batch, which draws four JPEGs per candidate, sends them with Upload
 * and rewrites the score, scan and marking tables with SQL. It then opens the window through LogIn
 * and Open and calls its click handlers by name. Private statics of the application (getpara,
 * gvar, Listener) are read and written by reflection through F, P, Set and Sm. xUnit runs the
 * tests of one collection one after another, and tests that change gdir, ibzxk, strServerIp or
 * TXFWQLX set them back, because those values are process-wide.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using HTTPScan;

namespace Tests.HTTPScan
{
    // Formtxjc (图像检查) jobs against the server stand-in: subject 001 with a submitted batch of two candidates
    // (2400101 as T12A, 2400102 as T12B; two pages and two crops each in the image store), one question of two pieces.
    [Collection("Server")]
    public class ImageCheck
    {
        /// <summary>
        /// Static members only, public or not, so private static fields and methods can be reached;
        /// instance members are not found with these flags.
        /// </summary>
        private const BindingFlags Any = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
        /// <summary>
        /// Every type name passed to F and Sm is looked up in this assembly with the "HTTPScan."
        /// prefix added.
        /// </summary>
        private static readonly Assembly asm = typeof(Formtxjc).Assembly;
        private static readonly string root = Root();
        /// <summary>
        /// Tests compare downloaded files with this folder byte for byte, and delete or damage
        /// files in it to cause integrity failures.
        /// </summary>
        private static readonly string store = Path.Combine(root, "stubs", "Server", "data", "store");
        /// <summary>
        /// Wiped at the start of every Batch, so files written by an earlier test cannot satisfy a
        /// later assertion.
        /// </summary>
        private static readonly string work = Path.Combine(Path.GetTempPath(), "t12test");
        /// <summary>
        /// Table prefix: for example, db + "001_smb" gives "db_1001.t_24001_001_smb".
        /// </summary>
        private const string db = "db_1001.t_24001_";

        private static string Root()
        {
            // Starts at the test binaries' folder and climbs one level per pass until a folder
            // holding stubs/Server/start.sh is found. Trimming a trailing '/' keeps
            // GetDirectoryName from returning the same folder. If the marker never appears,
            // GetDirectoryName ends at null and Path.Combine throws.
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "stubs", "Server", "start.sh")))
                dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            return dir;
        }

        private static FieldInfo F(string type, string name)
        {
            // A misspelt type or field name gives a NullReferenceException here or in the caller,
            // not a descriptive error.
            return asm.GetType("HTTPScan." + type).GetField(name, Any);
        }

        private static object P(string type, string name)
        {
            // The target is null because only static fields are looked up.
            return F(type, name).GetValue(null);
        }

        private static void Set(string type, string name, object v)
        {
            F(type, name).SetValue(null, v);
        }

        private static object Sm(string type, string name, params object[] args)
        {
            // Arguments are passed by position, so their count must match the method exactly. An
            // overloaded name makes GetMethod throw AmbiguousMatchException.
            return asm.GetType("HTTPScan." + type).GetMethod(name, Any).Invoke(null, args);
        }

        private static void Sql(params string[] s)
        {
            // All statements go in one call, and the test fails at once if executesqls reports
            // false.
            Assert.True(FormMain.executesqls(s.ToList()));
        }

        private static string Jpg(string file, string text, int w = 200, int h = 280)
        {
            // Creates the parent folders, so callers may pass paths under a freshly deleted work
            // folder.
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            using (Bitmap bm = new Bitmap(w, h))
            using (Graphics g = Graphics.FromImage(bm))
            {
                g.Clear(Color.White);
                // Drawing a distinct text on each image makes the files differ byte for byte,
                // which the download assertions rely on.
                g.DrawString(text, new Font("宋体", 12), Brushes.Black, 5, 5);
                bm.Save(file, ImageFormat.Jpeg);
            }
            return file;
        }

        // 图像服务器收图：gvar 的 SCANGS 上传
        private static void Upload(IEnumerable<string> files)
        {
            // Settings are loaded before the queue and connection below are used.
            Sm("gvar", "GetIni", 0);
            List<string> q = (List<string>)P("gvar", "filepaths");
            // Each entry has the form "1001 24001 001 <path>". This is the same layout as the
            // submit list file checked in ImportAndSubmit.
            foreach (string f in files)
                q.Add("1001 24001 001 " + f);
            // The SCANGS command must succeed before netstream is used below.
            Assert.True((bool)Sm("gvar", "sendcmdtoserver", "SCANGS,1001,24001,001,3"));
            // _nws is pointed at the stream left in netstream, so senddata and ReceiveMsg work on
            // that connection.
            Set("gvar", "_nws", P("gvar", "netstream"));
            ((byte[])P("gvar", "_cmdBuff"))[0] = 1;
            // Only the first byte of the command buffer, set to 1 just above, is sent.
            Sm("gvar", "senddata", P("gvar", "_cmdBuff"), 1);
            // A background thread does not keep the process alive and leaves this thread free to
            // poll.
            new Thread(() => Sm("gvar", "ReceiveMsg")) { IsBackground = true }.Start();
            // Polls at most 100 times at 100 ms, about ten seconds, and stops early once the queue
            // is empty. Assert.Empty then fails if entries remain.
            for (int i = 0; i < 100 && q.Count > 0; i++)
                Thread.Sleep(100);
            Assert.Empty(q);
        }

        // 已提交并识别的一批：两名考生的整图、切图及评阅任务
        private static void Batch()
        {
            // Logging in first sets strServerIp, which the server calls below need.
            LogIn();
            string d = Path.Combine(work, "up", "1001", "24001", "001");
            // The old work folder is removed before any file is drawn; Jpg recreates the folders.
            if (Directory.Exists(work)) Directory.Delete(work, true);
            List<string> files = new List<string>();
            // Two candidates with two pages each gives eight files. For T12A these are
            // T12A_full_1.jpg (200×280) and T12A_1.jpg (140×50), then the same for page 2.
            foreach (string b in new[] { "T12A", "T12B" })
                for (int k = 1; k <= 2; k++)
                {
                    files.Add(Jpg(Path.Combine(d, b, b + "_full_" + k + ".jpg"), b + " 第" + k + "页"));
                    files.Add(Jpg(Path.Combine(d, b, b + "_" + k + ".jpg"), b + " 切图" + k, 140, 50));
                }
            Upload(files);
            // The statements run in order. They clear earlier T12 rows, reset both candidates to
            // unscanned with fixed scores (KMCJ 8 = KGTCJ 3 + ZGTCJ 5), then insert the scan rows
            // and link them with smzt 2. They also define question 1 over regions 1 and 2 and
            // objective question 1 with answer A, and add one marking task for T12A only. Deleting
            // first lets a rerun start without leftover T12 rows.
            Sql("delete from " + db + "001_smb where bmh like 'T12%' or sbksh in ('2400101','2400102')",
                "delete from " + db + "001_pyrw where rwid like 'T12%'",
                "update " + db + "001_kmcjb set smzt = '0',bmh = NULL,DZDABZ = '0',KMCJ = 8,KGTCJ = 3,ZGTCJ = 5,ZGT_1 = 5,KGTXX_1 = 'A' where ksh in ('2400101','2400102')",
                "insert " + db + "001_smb (bmh,page_1,page_2,smyh,sbksh,dybz,zzdm,smsj) values ('T12A','a','b','scan01','2400101','0','101',NOW()),('T12B','a','b','scan01','2400102','0','101',NOW())",
                "update " + db + "001_kmcjb set bmh = 'T12A',smyh = 'scan01',smzt = '2' where ksh = '2400101'",
                "update " + db + "001_kmcjb set bmh = 'T12B',smyh = 'scan01',smzt = '2' where ksh = '2400102'",
                "replace into " + db + "zgtxxb (KMDM,STBH,STMC,TXQY) values ('001','1','第1题','1,2')",
                "replace into " + db + "txqyxxb (KMDM,QYID,QYWZ) values ('001',1,'1:10;150;190;200'),('001',2,'2:10;150;190;200')",
                "replace into " + db + "kgtxxb (KMDM,KGTBH,BZDA) values ('001','1','A')",
                "update " + db + "gsdyxxb set KGTXTWZ = '1,20,100,1|' where KMDM = '001'",
                "insert " + db + "001_pyrw (RWID,STBH,KSH,BMH,PYZT,PYCS,PYR_1,PYSJ_1,PYBZ_1,PYDFD_1) values ('T12A','1','2400101','T12A','9',1,'py01',NOW(),'好;0,优,50%,50%|','5')");
            // REG is sent only after the tables are filled, and the test fails if the server
            // refuses it.
            Assert.True((bool)Sm("gvar", "sendcmdtoserver", "REG,1001,24001,001,4"));
        }

        private static void LogIn()
        {
            // Shared by Batch and Open; CancelledImportAndFailedSubmit changes it for a moment and
            // sets it back.
            Set("getpara", "strServerIp", "http://127.0.0.1:8080");
            Set("getpara", "strDbUser", "");
            FormLogin f = new FormLogin();
            f.Show();
            // scan01 is the same user that the seeded rows carry in smyh and that OpenForImport
            // deletes by.
            Ui.Get<TextBox>(f, "textBox1").Text = "scan01";
            Ui.Get<TextBox>(f, "textBox2").Text = "123456";
            Ui.Call(f, "button1_Click");
            // button1_Click must set bLogin; only the session state is kept, so the form is
            // disposed.
            Assert.True(f.bLogin);
            f.Dispose();
        }

        // 登录、选科目 001，打开图像检查
        private static Formtxjc Open()
        {
            LogIn();
            FormMain m = new FormMain();
            m.Show();
            // Index 0 is subject 001, the first entry of lcurkmdm. FormMain is only needed for
            // this choice.
            Ui.Get<ComboBox>(m, "comboBox2").SelectedIndex = 0;
            m.Dispose();
            // Created in advance, because ListAndShowPages expects tmpimg_2.jpg in this folder.
            Directory.CreateDirectory(Path.Combine(Application.StartupPath, "tmpimg"));
            Formtxjc f = new Formtxjc();
            f.Show();
            return f;
        }

        private static DataGridView Grid(Formtxjc f, string name = "dataGridView1")
        {
            return Ui.Get<DataGridView>(f, name);
        }

        private static string[] Col(Formtxjc f, int col)
        {
            // Convert.ToString turns empty cells into "" instead of throwing.
            return Grid(f).Rows.Cast<DataGridViewRow>().Select(r => Convert.ToString(r.Cells[col].Value)).ToArray();
        }

        // 下一个选择文件夹对话框选 path
        private static void PickFolder(string path)
        {
            // Created first so the chosen path already exists when a handler writes into it.
            Directory.CreateDirectory(path);
            Ui.Answer(f =>
            {
                // The callback takes the dialog's "owner" object and writes its private
                // selectedPath field by reflection, then closes with OK.
                object d = Ui.Get(f, "owner");
                d.GetType().GetField("selectedPath", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(d, path);
                f.DialogResult = DialogResult.OK;
            });
        }

        private static string[] Files(string dir)
        {
            // Strips the folder and its separator and sorts the rest. For example, dir
            // "/tmp/t12test/d7" and file "/tmp/t12test/d7/a/1.jpg" give "a/1.jpg", so assertions
            // do not depend on enumeration order.
            return Directory.GetFiles(dir, "*", SearchOption.AllDirectories).Select(x => x.Substring(dir.Length + 1)).OrderBy(x => x).ToArray();
        }

        // Load: subject list, schools, shown buttons, version
        [Fact]
        public void LoadShowsTheSubjectAndItsSchools()
        {
            Ui.Run(() =>
            {
                // With gdir empty, buttons 18 and 24 are expected hidden; with ibzxk 1 and gdir
                // set to the store, they are expected visible.
                Set("Listener", "gdir", "");
                Formtxjc f = Open();
                Assert.Equal(new[] { "001", "002" }, (List<string>)P("getpara", "lcurkmdm"));
                Assert.Equal(new[] { "语文", "数学" }, (List<string>)P("getpara", "lcurkmmc"));
                Assert.Equal("全部", Ui.Get<ComboBox>(f, "comboBox1").Items[0]);
                Assert.Equal("101_第一中学", Ui.Get<ComboBox>(f, "comboBox1").Items[1]);
                // The image server address is expected to be set once the window has loaded.
                Assert.Equal("http://127.0.0.1:9000/", P("getpara", "txfwqdz"));
                Assert.False(Ui.Get<Button>(f, "button18").Visible);
                Assert.False(Ui.Get<Button>(f, "button24").Visible);
                Assert.Equal(2, Ui.Get<FlowLayoutPanel>(f, "panel1").Controls.Count);
                f.Dispose();
                Set("getpara", "ibzxk", 1);
                Set("Listener", "gdir", store);
                f = Open();
                Assert.True(Ui.Get<Button>(f, "button18").Visible);
                Assert.True(Ui.Get<Button>(f, "button24").Visible);
                f.Dispose();
                // Reset because ibzxk is shared by the other tests.
                Set("getpara", "ibzxk", 0);
            });
        }

        // button2 lists the scanned candidates; choosing a row downloads and shows its pages
        [Fact]
        public void ListAndShowPages()
        {
            Ui.Run(() =>
            {
                Batch();
                Formtxjc f = Open();
                // Filtering on one candidate number leaves only that candidate's row.
                Ui.Get<TextBox>(f, "textBox2").Text = "2400102";
                Ui.Call(f, "button2_Click");
                Assert.Equal(new[] { "T12B" }, Col(f, 0));
                List<PictureBox> pb = Ui.Get<List<PictureBox>>(f, "lpicbox");
                // 200×280 is the size Jpg gives full pages, so the page box holds a full page, not
                // a crop.
                Assert.Equal(new Size(200, 280), pb[1].Image.Size);
                Assert.True(File.Exists(Path.Combine(Application.StartupPath, "tmpimg", "tmpimg_2.jpg")));
                // An empty filter lists every scanned candidate again.
                Ui.Get<TextBox>(f, "textBox2").Text = "";
                Ui.Call(f, "button2_Click");
                Assert.Contains("T12A", Col(f, 0));
                f.Dispose();
            });
        }

        // button13 lists from a text file of "ksh⇥rank" lines in the file's order; button25 lists those not yet exported; button23 resets the export flags
        [Fact]
        public void ListsFromFileAndNotExported()
        {
            Ui.Run(() =>
            {
                Batch();
                Formtxjc f = Open();
                string txt = Path.Combine(work, "名单.txt");
                // Each line is a candidate number, a tab and a rank. 2400102 comes first, and the
                // grid must keep the file's order.
                File.WriteAllText(txt, "2400102\t1\n2400101\t2\n");
                Ui.PickFile(txt);
                Ui.Call(f, "button13_Click");
                Assert.Equal(new[] { "T12B", "T12A" }, Col(f, 0));
                // Column 6 holds the second field of each line.
                Assert.Equal(new[] { "1", "2" }, Col(f, 6));
                Assert.Equal(2, Grid(f).SelectedRows.Count);
                // DZDABZ 5 marks 2400101 as exported, so button25 leaves it out; after button23
                // resets the flags, it is listed again.
                Sql("update " + db + "001_kmcjb set DZDABZ = '5' where ksh = '2400101'");
                Ui.Call(f, "button25_Click");
                Assert.DoesNotContain("T12A", Col(f, 0));
                Assert.Contains("T12B", Col(f, 0));
                Ui.Call(f, "button23_Click");
                Ui.Call(f, "button25_Click");
                Assert.Contains("T12A", Col(f, 0));
                f.Dispose();
            });
        }

        private static void SelectMine(Formtxjc f)
        {
            // Lists all rows, then selects only T12 rows, so other candidates in the shared
            // database are not downloaded or exported. A row with an empty first cell would throw
            // here.
            Ui.Get<TextBox>(f, "textBox2").Text = "";
            Ui.Call(f, "button2_Click");
            Grid(f).ClearSelection();
            foreach (DataGridViewRow r in Grid(f).Rows)
                r.Selected = r.Cells[0].Value.ToString().StartsWith("T12");
        }

        // button7 full pages and crops by class, button9 original pages, button22 every candidate's pages again
        [Fact]
        public void Downloads()
        {
            Ui.Run(() =>
            {
                Batch();
                Formtxjc f = Open();
                SelectMine(f);
                PickFolder(Path.Combine(work, "d7"));
                Ui.Call(f, "button7_Click");
                // Each candidate gets a folder named by number and name under 100124001_001/001/1,
                // holding its crops as 1.jpg, 2.jpg and its pages as full-1.jpg, full-2.jpg.
                Assert.Equal(new[] { "100124001_001/001/1/2400101_张三/1.jpg", "100124001_001/001/1/2400101_张三/2.jpg", "100124001_001/001/1/2400101_张三/full-1.jpg", "100124001_001/001/1/2400101_张三/full-2.jpg",
                    "100124001_001/001/1/2400102_李四/1.jpg", "100124001_001/001/1/2400102_李四/2.jpg", "100124001_001/001/1/2400102_李四/full-1.jpg", "100124001_001/001/1/2400102_李四/full-2.jpg" },
                    Files(Path.Combine(work, "d7")));
                // The crop must be copied unchanged from the store.
                Assert.Equal(File.ReadAllBytes(Path.Combine(store, "1001/24001/001/T12B/T12B_2.jpg")), File.ReadAllBytes(Path.Combine(work, "d7/100124001_001/001/1/2400102_李四/2.jpg")));
                SelectMine(f);
                PickFolder(Path.Combine(work, "d9"));
                Ui.Call(f, "button9_Click");
                // Original pages are named by candidate name with a two-digit page number.
                Assert.Equal(new[] { "1001/24001/001/full/张三_full_01.jpg", "1001/24001/001/full/张三_full_02.jpg", "1001/24001/001/full/李四_full_01.jpg", "1001/24001/001/full/李四_full_02.jpg" },
                    Files(Path.Combine(work, "d9")));
                // No rows are selected again here; button22 takes every candidate and keeps the
                // store's folder layout.
                PickFolder(Path.Combine(work, "d22"));
                Ui.Call(f, "button22_Click");
                Assert.Equal(File.ReadAllBytes(Path.Combine(store, "1001/24001/001/T12A/T12A_full_2.jpg")), File.ReadAllBytes(Path.Combine(work, "d22/1001/24001/001/T12A/T12A_full_2.jpg")));
                Assert.True(File.Exists(Path.Combine(work, "d22/1001/24001/001/T12B/T12B_full_1.jpg")));
                f.Dispose();
            });
            // Only one message text is expected for all three downloads.
            Assert.Equal(new[] { "下载结束！" }, Ui.Messages);
        }

        // button8: the server builds the electronic archive (DZDABZ 1 → EA → 2), then its pages are downloaded
        [Fact]
        public void ServerBuiltArchive()
        {
            Ui.Run(() =>
            {
                Batch();
                Formtxjc f = Open();
                SelectMine(f);
                PickFolder(Path.Combine(work, "d8"));
                Ui.Call(f, "button8_Click");
                // Archive pages are named candidate number, underscore, page number, and must
                // equal the server's dzda copies.
                Assert.Equal(new[] { "1001/24001/001/2400101_1.jpg", "1001/24001/001/2400101_2.jpg", "1001/24001/001/2400102_1.jpg", "1001/24001/001/2400102_2.jpg" }, Files(Path.Combine(work, "d8")));
                Assert.Equal(File.ReadAllBytes(Path.Combine(store, "dzda/1001/24001/001/2400101_1.jpg")), File.ReadAllBytes(Path.Combine(work, "d8/1001/24001/001/2400101_1.jpg")));
                SelectMine(f);
                // Both selected rows must end with DZDABZ 2 once the archive is built.
                Assert.Equal(new[] { "2", "2" }, Grid(f).SelectedRows.Cast<DataGridViewRow>().Select(r => r.Cells["DZDABZ"].Value.ToString()));
                f.Dispose();
            });
            Assert.Equal(new[] { "下载结束！" }, Ui.Messages);
        }

        // button21 exports the grid to Excel through dgVprint1
        [Fact]
        public void ExportToExcel()
        {
            Ui.Run(() =>
            {
                Batch();
                Formtxjc f = Open();
                Ui.Get<TextBox>(f, "textBox2").Text = "2400101";
                Ui.Call(f, "button2_Click");
                Directory.CreateDirectory(work);
                Ui.PickFile(Path.Combine(work, "txjc.xlsx"));
                Ui.Call(f, "button21_Click");
                f.Dispose();
            });
            // Read only after Ui.Run returns. Row 0 is the header, and row 1, column 2 holds the
            // candidate's name.
            using (FileStream fs = File.OpenRead(Path.Combine(work, "txjc.xlsx")))
            {
                NPOI.SS.UserModel.ISheet sh = new NPOI.XSSF.UserModel.XSSFWorkbook(fs).GetSheetAt(0);
                Assert.Equal("编码号", sh.GetRow(0).GetCell(0).StringCellValue);
                Assert.Equal("T12A", sh.GetRow(1).GetCell(0).StringCellValue);
                Assert.Equal("张三", sh.GetRow(1).GetCell(2).StringCellValue);
            }
        }

        private static string Store(string rel)
        {
            // For example, Store("T12B/T12B_2.jpg") gives <store>/1001/24001/001/T12B/T12B_2.jpg.
            return Path.Combine(store, "1001/24001/001", rel);
        }

        private static string[] Rows(Formtxjc f, int n)
        {
            // Joins the first n cells with commas and keeps only rows containing T12. For example,
            // n = 4 gives "T12B,2,第一中学,101".
            return Grid(f).Rows.Cast<DataGridViewRow>().Select(r => string.Join(",", Enumerable.Range(0, n).Select(i => Convert.ToString(r.Cells[i].Value))))
                .Where(x => x.Contains("T12")).ToArray();
        }

        // on the image server's machine: button18 full pages (missing; with checkBox3 no wlk mark), button19 crops, button20 crops of marked tasks
        [Fact]
        public void IntegrityChecksOnTheImageServer()
        {
            Ui.Run(() =>
            {
                Batch();
                Set("Listener", "gdir", store);
                Formtxjc f = Open();
                // Removes T12B's second page and second crop and empties T12A's first crop. Only
                // the missing page is expected from button18.
                File.Delete(Store("T12B/T12B_full_2.jpg"));
                File.Delete(Store("T12B/T12B_2.jpg"));
                File.WriteAllBytes(Store("T12A/T12A_1.jpg"), new byte[0]);
                Ui.Call(f, "button18_Click");
                Assert.Equal(new[] { "T12B,2,第一中学,101" }, Rows(f, 4));
                Ui.Get<CheckBox>(f, "checkBox3").Checked = true;
                foreach (string b in new[] { "T12A/T12A_full_1.jpg", "T12A/T12A_full_2.jpg" })
                {
                    byte[] jpg = File.ReadAllBytes(Store(b));
                    // Writes "wlk" at byte offset 26 of both T12A pages. With checkBox3 on, those
                    // pass, while T12B page 1, lacking it, is reported as tampered and page 2 is
                    // still missing.
                    System.Text.Encoding.ASCII.GetBytes("wlk").CopyTo(jpg, 26);
                    File.WriteAllBytes(Store(b), jpg);
                }
                Ui.Call(f, "button18_Click");
                Assert.Equal(new[] { "T12B,1,图像被篡改！", "T12B,2,第一中学" }, Rows(f, 3));
                // Only the deleted crop is expected; the zero-byte T12A crop is not among these
                // rows.
                Ui.Call(f, "button19_Click");
                Assert.Equal(new[] { "T12B,2,第一中学,101" }, Rows(f, 4));
                Ui.Call(f, "button20_Click");
                // Rows are picked by the file path in column 0; columns 1 to 4 end with the size
                // shown as 0字节.
                Assert.Equal(new[] { "T12A,张三,1,0字节" }, Grid(f).Rows.Cast<DataGridViewRow>().Where(r => r.Cells[0].Value.ToString().Contains("T12A_1.jpg"))
                    .Select(r => string.Join(",", Enumerable.Range(1, 4).Select(i => r.Cells[i].Value))));
                f.Dispose();
                Set("Listener", "gdir", "");
            });
        }

        // with object storage (TXFWQLX 2) button18 asks the bucket whether each page is there
        [Fact]
        public void IntegrityCheckInObjectStorage()
        {
            Ui.Run(() =>
            {
                Batch();
                // Moves subject 001 to object storage (TXFWQLX 2) with bucket exam and prefix
                // Examimg.
                Sql("update " + db + "kskm set TXFWQLX = '2',OSS_ENDPOINT = 'oss.local',OSS_INNER_ENDPOINT = '',OSS_BUCKET = 'exam',OSS_PRENAME = 'Examimg',OSS_ACCESSKEY = 'id',OSS_SECRET = '' where KMDM = '001'");
                try
                {
                    Set("Listener", "gdir", store);
                    Formtxjc f = Open();
                    // A folder under the test binaries mirrors bucket, prefix and 1001/24001/001.
                    // It is wiped, then only T12A's two pages and first crop are copied in.
                    string oss = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "oss", "exam", "Examimg", "1001", "24001", "001");
                    if (Directory.Exists(oss)) Directory.Delete(oss, true);
                    Directory.CreateDirectory(Path.Combine(oss, "T12A"));
                    foreach (string b in new[] { "T12A_full_1.jpg", "T12A_full_2.jpg", "T12A_1.jpg" })
                        File.Copy(Store("T12A/" + b), Path.Combine(oss, "T12A", b));
                    Ui.Call(f, "button18_Click");
                    // T12A is complete, so only both T12B pages are reported.
                    Assert.Equal(new[] { "T12B,1,第一中学,101", "T12B,2,第一中学,101" }, Rows(f, 4));
                    Ui.Call(f, "button19_Click");
                    // Crops missing: T12A's second one and both of T12B's.
                    Assert.Equal(new[] { "T12A,2,第一中学,101", "T12B,1,第一中学,101", "T12B,2,第一中学,101" }, Rows(f, 4));
                    f.Dispose();
                }
                finally
                {
                    // Runs even when an assertion fails, since kskm and gdir are shared by later
                    // tests.
                    Sql("update " + db + "kskm set TXFWQLX = '1' where KMDM = '001'");
                    Set("Listener", "gdir", "");
                }
            });
        }

        private static int Red(string file)
        {
            int n = 0;
            using (Bitmap bm = new Bitmap(file))
                for (int y = 0; y < bm.Height; y++)
                    for (int x = 0; x < bm.Width; x++)
                    {
                        Color c = bm.GetPixel(x, y);
                        // Counts strongly red pixels. (200,40,40) counts, while white
                        // (255,255,255) and black (0,0,0) do not.
                        if (c.R > 180 && c.G < 100 && c.B < 100) n++;
                    }
            return n;
        }

        // button14 builds the archive on the image server's machine: scores, answers and marks drawn on the pages
        [Fact]
        public void LocallyBuiltArchive()
        {
            Ui.Run(() =>
            {
                Batch();
                Set("Listener", "gdir", store);
                string dz = Path.Combine(store, "dzda/1001/24001/001");
                // File.Delete does not throw for an absent file, so this works on a first run. It
                // forces button14 to write both pages again.
                foreach (string k in new[] { "2400101_1.jpg", "2400101_2.jpg" })
                    File.Delete(Path.Combine(dz, k));
                Formtxjc f = Open();
                Ui.Call(f, "button14_Click");
                // Page 1 must carry more than 100 red pixels and page 2 none.
                Assert.True(Red(Path.Combine(dz, "2400101_1.jpg")) > 100);
                Assert.Equal(0, Red(Path.Combine(dz, "2400101_2.jpg")));
                f.Dispose();
                Set("Listener", "gdir", "");
            });
        }

        // button24 exports every not yet exported candidate, button26 the chosen rows: pages, and crops joined by JpgJoinJpg; DZDABZ 1 or 5
        [Fact]
        public void BatchExports()
        {
            Ui.Run(() =>
            {
                Batch();
                Set("Listener", "gdir", store);
                // ibzxk 1 is the setting under which button24 was shown in
                // LoadShowsTheSubjectAndItsSchools.
                Set("getpara", "ibzxk", 1);
                Formtxjc f = Open();
                PickFolder(Path.Combine(work, "d24"));
                Ui.Call(f, "button24_Click");
                string d = Path.Combine(work, "d24");
                // Pages go under 整图/subject/the first six digits of the number, e.g. 2400101 gives
                // 240010.
                Assert.True(File.Exists(Path.Combine(d, "整图/001/240010/2400101_01.jpg")));
                Assert.True(File.Exists(Path.Combine(d, "整图/001/240010/2400102_02.jpg")));
                // 140×100 is the two 140×50 crops of question 1 stacked one above the other. Their
                // folder splits the number as 240/010.
                using (Image im = Image.FromFile(Path.Combine(d, "切分图/001/1/240/010/2400102_1.jpg")))
                    Assert.Equal(new Size(140, 100), im.Size);
                SelectMine(f);
                // button24 leaves both candidates at DZDABZ 1.
                Assert.Equal(new[] { "1", "1" }, Grid(f).SelectedRows.Cast<DataGridViewRow>().Select(r => r.Cells["DZDABZ"].Value.ToString()));
                // T12B's second crop is deleted before button26. Afterwards T12A stays at 1 and
                // T12B moves to 5; sorting makes selection order irrelevant.
                File.Delete(Store("T12B/T12B_2.jpg"));
                PickFolder(Path.Combine(work, "d26"));
                Ui.Call(f, "button26_Click");
                Assert.True(File.Exists(Path.Combine(work, "d26/整图/001/240010/2400101_02.jpg")));
                SelectMine(f);
                Assert.Equal(new[] { "T12A,1", "T12B,5" }, Grid(f).SelectedRows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value + "," + r.Cells["DZDABZ"].Value).OrderBy(x => x));
                f.Dispose();
                // Both shared settings are restored for later tests.
                Set("getpara", "ibzxk", 0);
                Set("Listener", "gdir", "");
            });
        }

        // room 01 (2400101-2400103) unscanned, the subject's template loaded by FormScan's load, scans kept under work/scan
        private static Formtxjc OpenForImport()
        {
            Formtxjc f = Open();
            // Resets room 01 to unscanned, deletes every scan01 scan row, Batch's included, and
            // drops 2400198 so it is unknown again.
            Sql("update " + db + "001_kmcjb set SMZT = '0',BMH = NULL where KC = '01'", "delete from " + db + "001_smb where SMYH = 'scan01'", "delete from " + db + "001_kmcjb where KSH = '2400198'");
            // Sheets.Template receives the template path tmpimg/24001_001.sub.
            Sheets.Template(Path.Combine(Application.StartupPath, "tmpimg", "24001_001.sub"));
            FormScan s = new FormScan();
            // Shown and disposed only so its load runs.
            s.Show();
            s.Dispose();
            // Imported copies are expected under work/scan (see ImportAndSubmit).
            Set("getpara", "ScanFilePath", Path.Combine(work, "scan"));
            // button3 writes its .list files into this folder.
            Directory.CreateDirectory(Path.Combine(Application.StartupPath, "data"));
            return f;
        }

        private static string[] Cells(Formtxjc f, string col)
        {
            // Same as Col, but by column name.
            return Grid(f).Rows.Cast<DataGridViewRow>().Select(r => Convert.ToString(r.Cells[col].Value)).ToArray();
        }

        // button6 imports sheets from a folder (the roster shown, as on the image server): copied under the scan folder, recognised
        // and matched; numbers outside the room are put right through ErrKeyImg2, one as a candidate of the room, one added to it;
        // button3 submits them (list file, smb rows, kmcjb smzt 2)
        [Fact]
        public void ImportAndSubmit()
        {
            Ui.Run(() =>
            {
                Set("Listener", "gdir", store);
                Formtxjc f = OpenForImport();
                // Sheets for 2400102, 2400199 and 2400198.
                PickFolder(Sheets.Batch("2400102", "2400199", "2400198"));
                // The first callback types 2400101 and clicks button1, putting 2400199 right as a
                // candidate of the room.
                Ui.Answer(d =>
                {
                    Ui.Get<TextBox>(d, "textBox1").Text = "2400101";
                    Ui.Call(d, "button1_Click");
                });
                // The second callback clicks button1 through BeginInvoke, so the click runs from
                // the message loop after the dialog is shown.
                Ui.Answer(d => d.BeginInvoke(new Action(() => Ui.Call(d, "button1_Click"))));
                Ui.Call(f, "button6_Click");
                // Rows keep the sheet order, with 2400199 now read as 2400101.
                Assert.Equal(new[] { "2400102", "2400101", "2400198" }, Cells(f, "sbksh"));
                Assert.Equal(new[] { "9", "9", "9" }, Cells(f, "sbbz"));
                Assert.Equal(new[] { "李四", "张三", "" }, Cells(f, "xm"));
                string front = Grid(f).Rows[1].Cells[1].Value.ToString(), key = Grid(f).Rows[1].Cells[0].Value.ToString();
                // The expected path is joined with backslashes.
                Assert.Equal(Path.Combine(work, "scan") + "\\1001\\24001\\001\\" + key + "\\" + key + "_full_1.jpg", front);
                // The imported front must equal the source sheet byte for byte.
                Assert.Equal(File.ReadAllBytes(Path.Combine(Path.GetTempPath(), "scanbatch", "01a.jpg")), File.ReadAllBytes(front));
                Ui.Call(f, "button3_Click");
                Assert.Equal(0, Grid(f).RowCount);
                // Takes the newest list file by write time; its third line must hold the corrected
                // sheet's front.
                string list = Directory.GetFiles(Path.Combine(Application.StartupPath, "data"), "1001_24001_001_*.list").OrderBy(x => File.GetLastWriteTime(x)).Last();
                Assert.Equal("1001 24001 001 " + front, File.ReadAllLines(list)[2]);
                // postsql is private and static, so it is called by reflection with the
                // webService_select.do endpoint.
                MethodInfo m = typeof(FormMain).GetMethod("postsql", BindingFlags.NonPublic | BindingFlags.Static);
                Newtonsoft.Json.Linq.JObject jo = (Newtonsoft.Json.Linq.JObject)m.Invoke(null, new object[] { "webService_select.do",
                    "select a.KSH,a.SMZT,b.SBKSH,b.DYBZ from " + db + "001_kmcjb a," + db + "001_smb b where a.BMH = b.BMH and a.KC = '01' order by a.KSH" });
                // All three must be SMZT 2 with DYBZ 1 and matching SBKSH.
                Assert.Equal("2400101,2,2400101,1|2400102,2,2400102,1|2400198,2,2400198,1", string.Join("|", jo["result"].Select(r => r["KSH"] + "," + r["SMZT"] + "," + r["SBKSH"] + "," + r["DYBZ"])));
                f.Dispose();
                // Removes the added candidate so the next run finds it unknown again.
                Sql("delete from " + db + "001_kmcjb where KSH = '2400198'");
                Set("Listener", "gdir", "");
            });
            // First the question about the unknown number, then the confirmation of unscanned
            // records.
            Assert.Equal(new[] { "考生号2400198不在考生库中。\r\n是：新增该考生  否：强制以此考号提交", "未扫描列表中有4条记录未扫描，确定缺扫并提交吗？" }, Ui.Messages);
        }

        // a row left unmatched: submitting is refused; 删除 removes it but keeps a matched row
        [Fact]
        public void UnmatchedRowBlocksSubmit()
        {
            Ui.Run(() =>
            {
                Formtxjc f = OpenForImport();
                PickFolder(Sheets.Batch("2400102", "2400199"));
                Ui.Call(f, "button6_Click");
                // 2400199 without correction stays at sbbz 4, so button3 refuses and both rows
                // remain.
                Assert.Equal(new[] { "9", "4" }, Cells(f, "sbbz"));
                Ui.Call(f, "button3_Click");
                Assert.Equal(2, Grid(f).RowCount);
                Grid(f).SelectAll();
                // After the confirmation, the matched row is refused and only the unmatched one is
                // removed.
                Ui.Call(f, "删除ToolStripMenuItem_Click");
                Assert.Equal(new[] { "2400102" }, Cells(f, "sbksh"));
                f.Dispose();
            });
            Assert.Equal(new[] { "请处理完毕扫描表中的异常再提交！", "您确定删除选中的行吗?", "识别正常的行不允许单张删除" }, Ui.Messages);
        }

        // button6 with the folder choice cancelled adds nothing; a submit that cannot reach the server is reported and keeps the rows
        [Fact]
        public void CancelledImportAndFailedSubmit()
        {
            Ui.Run(() =>
            {
                Formtxjc f = OpenForImport();
                PickFolder(Sheets.Batch("2400102"));
                Ui.Call(f, "button6_Click");
                // The second click must add nothing, so one row remains.
                Ui.Call(f, "button6_Click");
                Assert.Equal(new[] { "2400102" }, Cells(f, "sbksh"));
                // Port 1 has no server, so the submit fails. The address is set back right after
                // the click.
                Set("getpara", "strServerIp", "http://127.0.0.1:1");
                Ui.Call(f, "button3_Click");
                Set("getpara", "strServerIp", "http://127.0.0.1:8080");
                Assert.Equal(1, Grid(f).RowCount);
                f.Dispose();
            });
            // Only the last message is checked, and it must begin with 提交失败！.
            Assert.StartsWith("提交失败！", Ui.Messages.Last());
        }

        // button1 chooses the scanner (its folder from db.ini); closing the window closes it
        [Fact]
        public void ChooseAndCloseTheScanner()
        {
            Ui.Run(() =>
            {
                // db.ini beside the test assembly gets section ScanDll, key dir, pointing at a
                // folder of two sheets.
                string ini = Path.Combine(Path.GetDirectoryName(typeof(ImageCheck).Assembly.Location), "db.ini");
                asm.GetType("HTTPScan.getpara").GetMethod("WritePrivateProfileString", Any).Invoke(null, new object[] { "ScanDll", "dir", Sheets.Batch("2400101", "2400102"), ini });
                Formtxjc f = Open();
                Ui.Call(f, "button1_Click");
                // Scan is expected to return 2 and the state 1; after Close the state must be 0.
                Assert.Equal(2, Sm("getpara", "Scan"));
                Assert.Equal(1, Sm("getpara", "GetScanState"));
                f.Close();
                Assert.Equal(0, Sm("getpara", "GetScanState"));
            });
        }
    }
}

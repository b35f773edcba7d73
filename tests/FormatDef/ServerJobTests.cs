/*
 * Runs the editor's subject-context starts and its saving paths against the local server under
 * stubs/Server, then checks the files it leaves in tmpimg and that server's store, and the rows in
 * its database. Start writes para.ini, puts the sample pages into tmpimg for the chosen mode and
 * sets the getpara statics, then runs one timer tick by hand to start the editor. Sql reads and
 * resets the database around each test, and Close clears the subject statics again. Every test in
 * the Server collection shares one server and database, and each one resets the rows and files it
 * checks before it runs.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FormatDef;
using Xunit;

namespace Tests.FormatDef
{
    // The jobs that go through the server stand-in: save and upload, save for all subjects, save as, open XML, the subject-context starts.
    [Collection("Server")]
    public class ServerJobTests
    {
        /// <summary>
        /// Tmp is the tmpimg folder under the test's own startup path. The editor reads its sample
        /// pages and XML from there and writes its .sub files there.
        /// </summary>
        static readonly string Root = FindRoot(), Tmp = Path.Combine(Application.StartupPath, "tmpimg");
        /// <summary>
        /// This is the server's file store for instance 1001 and exam 24001. Uploaded formats land
        /// in a folder named after the subject code, under sample.
        /// </summary>
        static readonly string Store = Path.Combine(Root, "stubs", "Server", "data", "store", "1001", "24001");
        /// <summary>
        /// The distance, in pixels, that the mode 5 front is drawn right of and below its original
        /// position.
        /// </summary>
        const int Shift = 24;

        static string FindRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // BaseDirectory ends with a separator, and GetDirectoryName of a path with a trailing
            // slash returns that same folder. The slash is trimmed first so that each pass really
            // climbs one level.
            while (!File.Exists(Path.Combine(dir, "stubs", "Server", "start.sh")))
                dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            return dir;
        }

        // the stand-in's database, through its socket
        static string Sql(string q)
        {
            // The client connects through the server's socket file. -N and -B make it print bare
            // rows, with tab-separated values and one row per line.
            var p = Process.Start(new ProcessStartInfo("mariadb", "--no-defaults -u root -N -B --socket=" + Path.Combine(Root, "stubs", "Server", "data", "run", "mysqld.sock"))
            { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true });
            p.StandardInput.Write("use db_1001;\n" + q);
            // Closing stdin ends the client's input, so it runs the query and exits.
            p.StandardInput.Close();
            // The output is read to the end before WaitForExit, so a full output pipe cannot block
            // the client. Trim drops the final newline: one row comes back as a bare value, and
            // several rows stay joined by newline.
            string s = p.StandardOutput.ReadToEnd().Trim();
            p.WaitForExit();
            return s;
        }

        // FormatDef started for subject km of exam 24001 (instance 1001) in a mode, the sample pages in tmpimg (none in mode 4, in mode 5 the front only, scanned 4 mm off), the image server on port
        static mainFrm Start(string km, string mode, string sqyyhms = "0", int port = 9000)
        {
            Directory.CreateDirectory(Tmp);
            // Setting port to 1 points the image server at a port that
            // SaveWithImageServerDownSaysSo expects to fail to connect.
            File.WriteAllText(Path.Combine(Application.StartupPath, "para.ini"), "[connect]\nip=127.0.0.1\nport=" + port + "\nfwqlx=1\n");
            for (int i = 1; i <= 2; i++)
            {
                string page = Path.Combine(Root, "stubs", "Server", "seedstore", "dtk", "DTK001", "DTK001_" + i + ".jpg"), sample = Path.Combine(Tmp, "sample_full_" + i + ".jpg");
                // Any sample left by an earlier test is deleted first. This also lets File.Copy
                // run without an overwrite flag.
                File.Delete(sample);
                if (mode == "5" && i == 1)
                    using (var src = new System.Drawing.Bitmap(page))
                    using (var b = new System.Drawing.Bitmap(src.Width, src.Height))
                    using (var g = System.Drawing.Graphics.FromImage(b))
                    {
                        g.Clear(System.Drawing.Color.White);
                        // The canvas has the source's size, so drawing at (Shift, Shift) moves the
                        // page right and down and crops its right and bottom edges. The uncovered
                        // strips stay white.
                        g.DrawImage(src, Shift, Shift, src.Width, src.Height);
                        b.Save(sample, System.Drawing.Imaging.ImageFormat.Jpeg);
                    }
                else if (mode != "4" && mode != "5") File.Copy(page, sample);
            }
            getpara.strServerIp = "http://127.0.0.1:8080"; getpara.strDatabase = "db_1001"; getpara.strDbUser = "scan01";
            getpara.sslid = "1001"; getpara.scurksdm = "24001"; getpara.scurkmdm = km; getpara.scurkmmc = "数学"; getpara.istxsl = 1;
            getpara.slzxms = mode; getpara.sqyyhms = sqyyhms; getpara.byzxml = false; getpara.sdtkewm = "";
            global::HTTPScan.getpara.scurksdm = "24001";
            global::HTTPScan.aloss.sfwqlx = "1";
            var m = new mainFrm();
            Ui.Get<Timer>(m, "timer1").Enabled = false;
            m.Show();
            // timer1 was disabled above, so this single manual tick is the one that starts the
            // editor in the chosen mode.
            Ui.Call(m, "timer1_Tick");
            return m;
        }

        static void Close(mainFrm m)
        {
            // Setting bsave makes the form close without its save prompt.
            typeof(mainFrm).GetField("bsave", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(m, true);
            m.Close();
            // The subject context is cleared so that a later form does not start in this test's
            // mode.
            getpara.sslid = ""; getpara.slzxms = "0"; getpara.sqyyhms = "0"; getpara.byzxml = false;
        }

        /// <summary>
        /// Gives the texts of the children of one face of the first sheet, where 0 is face A and 1
        /// is face B.
        /// </summary>
        static string[] Face(mainFrm m, int face) { return m.treeView1.Nodes[0].Nodes[0].Nodes[face].Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray(); }

        // The XML layout of App. 4 for the sample sheet: marks on both pages, five objective questions and one key column, a header area.
        static void Xml(string km)
        {
            // Question q and choice j get the box from (298 + 94j, 908 + 80q) to (354 + 94j, 936 +
            // 80q). For example, question 2, choice C is the box 486,988 to 542,1016.
            string omr = string.Concat(Enumerable.Range(0, 5).Select(q => string.Format("<g used=\"object\" selectType=\"single\" fullScore=\"2\" partScore=\"0\" answer=\"A\" name=\"{0}\">{1}</g>", q + 1,
                string.Concat(Enumerable.Range(0, 4).Select(j => string.Format("<p x1=\"{0}\" y1=\"{1}\" x2=\"{2}\" y2=\"{3}\" value=\"{4}\"/>", 298 + 94 * j, 908 + 80 * q, 354 + 94 * j, 936 + 80 * q, "ABCD"[j]))))));
            // The key column has ten boxes, one per digit. Each is 28 pixels tall and starts 38
            // pixels below the one before it.
            string key = "<g used=\"examNumber\" selectType=\"single\" fullScore=\"\" partScore=\"\" answer=\"\" name=\"kh\">" +
                string.Concat(Enumerable.Range(0, 10).Select(j => string.Format("<p x1=\"1432\" y1=\"{0}\" x2=\"1476\" y2=\"{1}\" value=\"{2}\"/>", 314 + 38 * j, 342 + 38 * j, j))) + "</g>";
            string marks = "<helpPoints><p x1=\"116\" y1=\"116\" x2=\"164\" y2=\"164\" isMain=\"0\"/><p x1=\"2312\" y1=\"3374\" x2=\"2360\" y2=\"3422\" isMain=\"0\"/></helpPoints>";
            // Only the first page has a header and bubbles. The second page has the two marks
            // alone.
            File.WriteAllText(Path.Combine(Tmp, "24001_" + km + ".xml"), "<subject id=\"1\" courseCode=\"" + km + "\" pageCount=\"2\" sheetCount=\"1\" paperType=\"A\" examType=\"\">" +
                "<page width=\"2480\" height=\"3508\" sheetIndex=\"1\" hasHeader=\"1\" x1=\"200\" y1=\"320\" x2=\"500\" y2=\"620\">" + marks + "<omrInfo>" + omr + key + "</omrInfo></page>" +
                "<page width=\"2480\" height=\"3508\" sheetIndex=\"1\" hasHeader=\"0\">" + marks + "</page></subject>");
        }

        // Mode 4 fetches the subject's answer sheet by its QR code and builds the format from its pages, with a clean TEMP; saving uploads the .sub and writes the rows.
        [Fact]
        public void AnswerSheetStartThenSaveUploadsAndWritesRows()
        {
            // Both apps' build folders must already have tmpimg. The assertion message names the
            // app that is missing it.
            foreach (string app in new[] { "FormatDef", "HTTPScan" })
                Assert.True(Directory.Exists(Path.Combine(Root, app, "bin", "Debug", "tmpimg")), app);
            string temp = Path.Combine(Path.GetTempPath(), "fd_clean");
            if (Directory.Exists(temp)) Directory.Delete(temp, true);
            // A fresh, empty TEMP means the answer-sheet start cannot pick up files left there by
            // earlier runs.
            Environment.SetEnvironmentVariable("TEMP", Directory.CreateDirectory(temp).FullName);
            // The test resets subject 002: it sets its answer-sheet QR text, clears its saved
            // format and deletes its question and area rows. The counts checked after the run then
            // come from this run only.
            Sql("update t_24001_gsdyxxb set DTKEWM = 'DTK-24001-002', GSDY = NULL where KMDM = '002'; delete from t_24001_kgtxxb where KMDM = '002'; delete from t_24001_zgtxxb where KMDM = '002'; delete from t_24001_txqyxxb where KMDM = '002';");
            string up = Path.Combine(Store, "002", "sample", "24001_002.sub");
            File.Delete(up);
            Ui.Run(() =>
            {
                var m = Start("002", "4");
                Assert.Equal("002_数学", m.treeView1.Nodes[0].Text);
                Assert.Contains("OMR关键字", Face(m, 0));
                Assert.Equal(5, m.treeView1.Nodes[0].Nodes[0].Nodes[0].Nodes[0].Nodes.Count);
                Assert.True(File.Exists(Path.Combine(Tmp, "24001_002_dtk.sub")));
                Ui.Call(m, "保存格式文件SToolStripMenuItem_Click");
                Assert.Contains("保存格式文件成功!", Ui.Messages);
                // saving again reads the objective questions afresh, once each
                for (int i = 0; i < 2; i++) Ui.Call(m, "保存格式文件SToolStripMenuItem_Click");
                // Three saves still leave five grid rows, one per objective question, so the rows
                // are read afresh on each save and are not added to.
                Assert.Equal(5, Ui.Get<DataGridView>(m, "dataGridView1").Rows.Cast<DataGridViewRow>().Count(r => !r.IsNewRow));
                Close(m);
            });
            // The uploaded .sub matches the local copy byte for byte.
            Assert.Equal(File.ReadAllBytes(Path.Combine(Tmp, "24001_002.sub")), File.ReadAllBytes(up));
            Assert.Equal("5\t10.0", Sql("select count(*), sum(MFFS) from t_24001_kgtxxb where KMDM = '002'"));
            Assert.Equal("简答题\t10.0\t1\n作文\t40.0\t2", Sql("select STMC, STMF, TXQY from t_24001_zgtxxb where KMDM = '002' order by STBH"));
            Assert.Equal("1:99;701;1140;1052;1240;1754;0", Sql("select QYWZ from t_24001_txqyxxb where KMDM = '002' and QYID = 1"));
            // The LIKE test prints 1 when the stored format begins with this exam id and one
            // answer sheet.
            Assert.Equal("scan01\t1", Sql("select GSDYYH, GSDY like '{\"ksid\":\"24001\",\"dtkzs\":1,%' from t_24001_gsdyxxb where KMDM = '002'"));
        }

        [Fact]
        public void SaveWithImageServerDownSaysSo()
        {
            Ui.Run(() =>
            {
                var m = Start("001", "0", port: 1);
                Ui.Call(m, "保存格式文件SToolStripMenuItem_Click");
                Assert.Contains("联接图像服务器失败,请检查网络或服务器配置", Ui.Messages);
                Assert.DoesNotContain("保存格式文件成功!", Ui.Messages);
                Close(m);
            });
        }

        [Fact]
        public void SaveForAllSubjectsCopiesTheFormat()
        {
            Directory.CreateDirectory(Path.Combine(Store, "001", "sample"));
            File.WriteAllText(Path.Combine(Store, "001", "sample", "24001_001.sub"), "sub");
            File.Delete(Path.Combine(Store, "002", "sample", "24001_002.sub"));
            // Subject 001 is given an objective-question string, and subject 002's is cleared.
            // Copying it to 002 is then the only way it can appear there.
            Sql("update t_24001_gsdyxxb set KGTXX = '1_5_ABCD_0|' where KMDM = '001'; update t_24001_gsdyxxb set KGTXX = NULL where KMDM = '002';");
            Ui.Run(() =>
            {
                // sqyyhms is set to 2 for this start, the only test that sets it.
                var m = Start("001", "0", "2");
                Ui.Call(m, "保存为所有科目ToolStripMenuItem_Click");
                // The copy to every subject must finish without showing any message.
                Assert.Empty(Ui.Messages);
                Close(m);
            });
            Assert.Equal("sub", File.ReadAllText(Path.Combine(Store, "002", "sample", "24001_002.sub")));
            Assert.Equal("1_5_ABCD_0|", Sql("select KGTXX from t_24001_gsdyxxb where KMDM = '002'"));
        }

        [Fact]
        public void SaveAsWritesCopyAndChosenFile()
        {
            // The chosen file goes under the system temp path, while the handler also writes a
            // copy into tmpimg named with a leading 0.
            string file = Path.Combine(Path.GetTempPath(), "fd_saveas.sub"), copy = Path.Combine(Tmp, "0_24001_001.sub");
            File.Delete(file);
            File.Delete(copy);
            Ui.Run(() =>
            {
                var m = Start("001", "0");
                Ui.PickFile(file);
                Ui.Call(m, "保存并上传格式ToolStripMenuItem_Click");
                Close(m);
            });
            Assert.True(File.Exists(copy));
            Assert.Equal(File.ReadAllBytes(copy), File.ReadAllBytes(file));
        }

        // 打开XML reads tmpimg\{ksdm}_{kmdm}.xml into a new format; saving is then refused.
        [Fact]
        public void OpenXmlBuildsTheLayoutAndRefusesSaving()
        {
            Xml("001");
            string sub = Path.Combine(Tmp, "24001_001.sub");
            File.Delete(sub);
            Ui.Run(() =>
            {
                var m = Start("001", "0");
                Ui.Call(m, "打开XMLToolStripMenuItem_Click");
                Assert.Equal(new[] { "标记点01", "标记点02", "第1张A面客观题", "OMR关键字" }, Face(m, 0));
                Assert.Equal(new[] { "标记点01", "标记点02" }, Face(m, 1));
                // The five objective groups in the XML give five rows for kgt_xmlsqls.
                Assert.Equal(5, mainFrm.kgt_xmlsqls.Count);
                Assert.Contains(mainFrm.zgt_xmlsqls, s => s.Contains("'卷首区_1','1:92;152;258;318;1240;1754;1'"));
                Ui.Call(m, "保存格式文件SToolStripMenuItem_Click");
                Assert.Contains("验证XML方式下不能保存格式，请退出格式定义重新加载格式再保存！", Ui.Messages);
                Close(m);
            });
            // Saving was refused, so no .sub has been written for subject 001.
            Assert.False(File.Exists(sub));
        }

        // The other subject-context starts: new format (0), open the .sub (7), the XML modes (2, 3), the answer sheet in two passes (5).
        [Theory]
        [InlineData("0", null, null)]
        [InlineData("7", "24001_001.sub", null)]
        [InlineData("2", "24001_001_tmp.sub", "OMR关键字")]
        [InlineData("3", "24001_001.sub", null)]
        [InlineData("5", "24001_002.sub", "OMR关键字")]
        public void SubjectStartBuildsOrOpensTheFormat(string mode, string written, string label)
        {
            // Only subject 002 has an answer-sheet QR text, set on the next line, so mode 5 runs
            // on 002 and the other modes on 001.
            string km = mode == "5" ? "002" : "001";
            Sql("update t_24001_gsdyxxb set DTKEWM = 'DTK-24001-002' where KMDM = '002'");
            Xml(km);
            // Every exam .sub is deleted first, so the file check at the end can only find one
            // that this start wrote.
            foreach (string f in Directory.GetFiles(Tmp, "24001_*.sub")) File.Delete(f);
            Ui.Run(() =>
            {
                // Modes 7 and 3 open an existing 24001_001.sub, so a mode 0 start is saved to that
                // file first.
                if (mode == "7" || mode == "3")
                {
                    var m0 = Start(km, "0");
                    LoadDll.SaveSubFile(Path.Combine(Tmp, "24001_001.sub"));
                    Close(m0);
                }
                var m = Start(km, mode);
                Assert.Equal(km + "_数学", m.treeView1.Nodes[0].Text);
                Assert.Equal(new[] { "A面", "B面" }, m.treeView1.Nodes[0].Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text));
                if (label != null) Assert.Contains(label, Face(m, 0));
                Assert.NotNull(GlobalX.GetFormByPageid(2));
                if (mode == "5")
                {
                    // the first objective and key bubbles and the bottom-right mark as designed, moved to where the shifted front has them
                    foreach (int[] p in new[] { new[] { 2, 149, 1286, 177, 1300 }, new[] { 27, 716, 1583, 738, 1597 }, new[] { 72, 1156, 67, 1180, 43 } })
                    {
                        int x1 = 0, y1 = 0, x2 = 0, y2 = 0;
                        LoadDll.GetBlockPos((ushort)p[0], ref x1, ref y1, ref x2, ref y2);
                        // The shift moves content right and down, and the asserted y values drop
                        // by Shift, so LoadDll's y runs up from the bottom edge. For example, the
                        // first bubble's 149,1286 becomes 173,1262.
                        Assert.Equal(new[] { p[1] + Shift, p[2] - Shift, p[3] + Shift, p[4] - Shift }, new[] { x1, y1, x2, y2 });
                    }
                    // The shifted front and the unshifted back must end up in different image
                    // buffers.
                    Assert.NotEqual(LoadDll.GetImgByPageId(1, LoadDll.ImgBuf), LoadDll.GetImgByPageId(2, LoadDll.ImgBuf));
                }
                Close(m);
            });
            // A null entry skips the file check for that mode.
            Assert.True(written == null || File.Exists(Path.Combine(Tmp, written)));
        }
    }
}

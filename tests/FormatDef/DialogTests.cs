/*
 * Tests that drive the format editor's block-definition dialogs end to end, then check the results
 * in tree node texts and through the LoadDll getters. Each test builds a fresh one-sheet format
 * with Page, which returns the picture form for face A. It then sets a drag rectangle, runs a
 * handler, and reads the stored values back. The answers for a dialog are always arranged before
 * the handler that opens it is called. Every test ends with Done, so closing never stops on the
 * save prompt.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using FormatDef;
using Xunit;

namespace Tests.FormatDef
{
    // The block-definition dialogs, each reached through BasePicFrm's context menu, the tree's menus or the tool strip.
    public class DialogTests
    {
        /// <summary>
        /// Static field initializers run before the static constructor, so this path is built from
        /// the temp folder as it was before TEMP is redirected to Dir itself.
        /// </summary>
        static readonly string Dir = Path.Combine(Path.GetTempPath(), "fddlg");
        static readonly string Img = Path.Combine(Dir, "omr.jpg");

        /// <summary>
        /// Runs once per test class. The sheet image and the TEMP redirection are shared by every
        /// test, so no test may delete or rewrite omr.jpg.
        /// </summary>
        static DialogTests()
        {
            Directory.CreateDirectory(Dir);
            Sheet.Make(Img, "DTK-1");
            Environment.SetEnvironmentVariable("TEMP", Dir);
        }

        // A new one-sheet format with the sheet image on face A.
        static BasePicFrm Page(out mainFrm m)
        {
            // getpara members are static and outlive each mainFrm, so this one is cleared before
            // every new form is built.
            getpara.sslid = "";
            m = new mainFrm();
            // Disabled before Show, so timer1's Tick handler cannot fire partway through a test.
            Ui.Get<Timer>(m, "timer1").Enabled = false;
            m.Show();
            // The subject dialog opened by the new-format handler gets subject code 02 and a name.
            // The answer has to be arranged before that handler runs.
            Ui.Answer(f =>
            {
                Ui.Get<TextBox>(f, "txtKmdm").Text = "02";
                Ui.Get<TextBox>(f, "txtKmmc").Text = "数学";
                Ui.Get<Button>(f, "btnOK").PerformClick();
            });
            Ui.Call(m, "新建格式文件NToolStripMenuItem_Click");
            // The first child of the format node is the sheet. After its image handler runs, the
            // sheet's first child (face A) is selected, and that is the node the picture form is
            // looked up by.
            m.treeView1.SelectedNode = m.treeView1.Nodes[0].Nodes[0];
            Ui.Call(m, "打开图像ToolStripMenuItem1_Click");
            m.treeView1.SelectedNode = m.treeView1.SelectedNode.Nodes[0];
            // The file choice is arranged before the handler that asks for a file.
            Ui.PickFile(Img);
            Ui.Call(m, "打开图像ToolStripMenuItem_Click");
            return (BasePicFrm)GlobalX.GetFormByNode(m.treeView1.SelectedNode);
        }

        // Drags r (image pixels) and runs the handler.
        static void Define(BasePicFrm f, string handler, Rectangle r)
        {
            // g_start and g_end are scaled image pixels. At a rate of 0.5, for example, the
            // rectangle (130, 440, 260, 40) becomes (65, 220) to (195, 240). A zero-size rectangle
            // gives equal points.
            f.g_start = new PointF(r.Left * f.rate, r.Top * f.rate);
            f.g_end = new PointF(r.Right * f.rate, r.Bottom * f.rate);
            Ui.Call(f, handler);
        }

        // The next dialog gets its fields set by name (number, combo index or text), then OK.
        static void Fill(params object[] nv)
        {
            // Arguments come in name/value pairs, and the control's type decides how each value is
            // applied. A ComboBox value must be a boxed int and a TextBox value a string, or the
            // cast throws. An odd count throws on nv[i + 1]. A NumericUpDown value outside its
            // range throws ArgumentOutOfRangeException.
            Ui.Answer(f =>
            {
                for (int i = 0; i < nv.Length; i += 2)
                {
                    object c = Ui.Get(f, (string)nv[i]);
                    if (c is NumericUpDown) ((NumericUpDown)c).Value = Convert.ToDecimal(nv[i + 1]);
                    else if (c is ComboBox) ((ComboBox)c).SelectedIndex = (int)nv[i + 1];
                    else ((TextBox)c).Text = (string)nv[i + 1];
                }
                Ui.Get<Button>(f, "btnOK").PerformClick();
            });
        }

        // Closes without the save prompt.
        static void Done(mainFrm m)
        {
            // The field is found by its name as a string. If bsave is renamed, GetField returns
            // null and this line throws NullReferenceException.
            typeof(mainFrm).GetField("bsave", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(m, true);
            m.Close();
        }

        static int[] Pos(int id)
        {
            int a = 0, b = 0, c = 0, d = 0;
            // id is narrowed to ushort, so ids above 65535 wrap. The four values come back in
            // GetBlockPos's argument order, and the tests compare index 0 with button Left.
            LoadDll.GetBlockPos((ushort)id, ref a, ref b, ref c, ref d);
            return new[] { a, b, c, d };
        }

        static string[] Texts(TreeNode n) { return n.Nodes.Cast<TreeNode>().Select(x => x.Text).ToArray(); }

        /// <summary>
        /// Goes from the tree node to its button, then to the block id, then to the OMR info id
        /// that GetOmrinfoByOmrPoint returns for it.
        /// </summary>
        static int OmrOf(TreeNode n) { return LoadDll.GetOmrinfoByOmrPoint(GlobalX.GetBlockidByBtn(GlobalX.GetBlockBtnByNode(n))); }

        static void Objective(BasePicFrm f, int rows)
        {
            // Always 4 columns, 4 options and format index 0 over Sheet.Bubbles, and only the row
            // count varies. The tests expect one question node per row.
            Fill("numRows", rows, "numCols", 4, "numXt", 4, "cmbFormat", 0);
            Define(f, "定义客观题ToolStripMenuItem_Click", Sheet.Bubbles);
        }

        [Fact]
        public void ObjectiveOmrFindsBubblesAndAddsQuestions()
        {
            Ui.Run(() =>
            {
                BasePicFrm f = Page(out mainFrm m);
                Objective(f, 5);
                Assert.Equal(new[] { "客观题[单选]01", "客观题[单选]02", "客观题[单选]03", "客观题[单选]04", "客观题[单选]05" }, Texts(f.OmrNode));
                // Index 4 is the fifth question. Point index 3 is its fourth bubble, which the
                // assertion below expects to carry the text D.
                int omr = LoadDll.GetNextOmrId(1, 4), pt = LoadDll.GetNextOmrPointId((ushort)omr, 3);
                Assert.Equal(4, LoadDll.GetUsedByOmrinfoId((ushort)omr));
                int[] p = Pos(pt);
                // The two-pixel ranges allow for bubble detection placing the edges a little off
                // the nominal position.
                Assert.InRange(p[0], 328, 332);
                Assert.InRange(p[3], Sheet.H - 612, Sheet.H - 608);
                Assert.Equal("D", GlobalX.GetBtnByBlockid((ushort)pt).Text);
                Done(m);
            });
        }

        [Fact]
        public void ScoreOmrStoresBoxScores()
        {
            Ui.Run(() =>
            {
                BasePicFrm f = Page(out mainFrm m);
                // getpara is static, so this value stays 1 for any test that runs later in the
                // same process.
                getpara.iomrdylx = 1;
                // The scores separated by | must come back unchanged from GetOmrScore. The full
                // mark of 3 shows up both in the node text and as mf.
                Fill("numRows", 1, "numCols", 4, "numXt", 4, "txtScore", "0|1|2|3", "numFull", 3);
                Define(f, "定义OMR分数ToolStripMenuItem_Click", new Rectangle(130, 440, 260, 40));
                Assert.Contains("OMR打分01:3分", Texts(m.treeView1.Nodes[0].Nodes[0].Nodes[0]));
                var sb = new StringBuilder(200);
                double mf = 0, bc = 0;
                LoadDll.GetOmrScore((ushort)LoadDll.GetNextOmrId(1, 0), sb, ref mf, ref bc);
                Assert.Equal("0|1|2|3", sb.ToString());
                Assert.Equal(3, mf);
                Done(m);
            });
        }

        [Fact]
        public void ToolStripCopiesAndPastesOmr()
        {
            Ui.Run(() =>
            {
                BasePicFrm f = Page(out mainFrm m);
                Objective(f, 1);
                // checkedbtn is static and shared. It is cleared first, then filled with every
                // btnmanage index whose form is f, which selects all of this page's blocks for the
                // copy.
                BasePicFrm.checkedbtn.Clear();
                for (int i = 0; i < BasePicFrm.btnmanage.Length; i++)
                    if (BasePicFrm.btnmanage[i].Frm == f) BasePicFrm.checkedbtn.Add(i);
                // Copy, then paste at g_start. These points are set directly and, unlike in
                // Define, are not multiplied by f.rate.
                Ui.Call(m, "toolStripButton9_Click");
                f.g_start = new PointF(130, 500);
                f.g_end = new PointF(390, 540);
                Ui.Call(m, "toolStripButton10_Click");
                Assert.Equal(new[] { "客观题[单选]01", "客观题[单选]02" }, Texts(f.OmrNode));
                int[] a = Pos(LoadDll.GetNextOmrPointId((ushort)LoadDll.GetNextOmrId(1, 0), 0));
                int[] b = Pos(LoadDll.GetNextOmrPointId((ushort)LoadDll.GetNextOmrId(1, 1), 0));
                // The pasted bubble must equal the original shifted by 80 in the second and fourth
                // coordinates only. For example, (330, 900, 360, 930) becomes (330, 820, 360,
                // 850).
                Assert.Equal(new[] { a[0], a[1] - 80, a[2], a[3] - 80 }, b);
                Done(m);
            });
        }

        [Fact]
        public void ModifyOmrSwitchesToMultiAndMoves()
        {
            Ui.Run(() =>
            {
                BasePicFrm f = Page(out mainFrm m);
                Objective(f, 2);
                // The OMR id and the first bubble's position are read before the dialog changes
                // them. This lets the test check that the id survives and that the bubble only
                // moved 10 along x.
                TreeNode n = f.OmrNode.Nodes[0];
                int omr = OmrOf(n);
                int[] before = Pos(LoadDll.GetNextOmrPointId((ushort)omr, 0));
                m.treeView1.SelectedNode = n;
                Ui.Answer(d =>
                {
                    // Index 1 switches to multiple choice, which the node text and GetOmrSelType
                    // (1) both reflect.
                    Ui.Get<ComboBox>(d, "cmbSel").SelectedIndex = 1;
                    Ui.Get<NumericUpDown>(d, "numX").Value += 10;
                    Ui.Get<Button>(d, "btnOK").PerformClick();
                });
                Ui.Call(m, "修改OMRToolStripMenuItem_Click");
                Assert.Equal("客观题[多选]01", n.Text);
                Assert.Equal(1, LoadDll.GetOmrSelType((ushort)omr));
                Assert.Equal(omr, OmrOf(n));
                Assert.Equal(Color.Teal, GlobalX.GetBlockBtnByNode(n).BackColor);
                Assert.Equal(before[0] + 10, Pos(LoadDll.GetNextOmrPointId((ushort)omr, 0))[0]);
                Done(m);
            });
        }

        [Fact]
        public void DeleteOmrItemRenumbers()
        {
            Ui.Run(() =>
            {
                BasePicFrm f = Page(out mainFrm m);
                Objective(f, 3);
                // Deletes the middle of three questions. The rest must be renumbered 01 and 02,
                // and a third OMR index no longer exists, which GetNextOmrId reports as 0.
                m.treeView1.SelectedNode = f.OmrNode.Nodes[1];
                Ui.Call(m, "删除小题ToolStripMenuItem_Click");
                Assert.Equal(new[] { "客观题[单选]01", "客观题[单选]02" }, Texts(f.OmrNode));
                Assert.Equal(0, LoadDll.GetNextOmrId(1, 2));
                Done(m);
            });
        }

        [Fact]
        public void SubjectiveAreaAndItsExtension()
        {
            Ui.Run(() =>
            {
                BasePicFrm f = Page(out mainFrm m);
                // The main area takes output number 3. The extension defined next takes 4 and is
                // tied to the main area through cmbMain index 0, so its info reports type 1 with
                // the main area's txt id as sel.
                Fill("numOutid", 3);
                Define(f, "定义主观题ToolStripMenuItem_Click", new Rectangle(100, 700, 1040, 300));
                Fill("numOutid", 4, "cmbMain", 0);
                Define(f, "定义卷首区_Click", new Rectangle(100, 1000, 1040, 300));
                TreeNode face = m.treeView1.Nodes[0].Nodes[0].Nodes[0];
                Assert.Equal(new[] { "扩展区域输出区域号4", "主区域号：3" }, Texts(face.Nodes[1]));
                byte outid = 0, type = 0;
                ushort sel = 0;
                LoadDll.GetTxtInfoById((ushort)LoadDll.GetNextTxtId(1, 1), ref outid, ref type, ref sel);
                Assert.Equal(new[] { 4, 1, LoadDll.GetNextTxtId(1, 0) }, new int[] { outid, type, sel });
                Done(m);
            });
        }

        [Fact]
        public void DefTxtRefusesOutputNumberInUse()
        {
            Ui.Run(() =>
            {
                BasePicFrm f = Page(out mainFrm m);
                Fill("numOutid", 3);
                Define(f, "定义主观题ToolStripMenuItem_Click", new Rectangle(100, 700, 1040, 300));
                // The clicks are posted with BeginInvoke, so they run once the shown dialog is
                // processing messages. After OK is refused, setting DialogResult to Cancel closes
                // the dialog and lets the define call return.
                Ui.Answer(d => d.BeginInvoke(new Action(() =>
                {
                    Ui.Get<NumericUpDown>(d, "numOutid").Value = 3;
                    Ui.Get<Button>(d, "btnOK").PerformClick();     // its message box is answered by Ui's timer
                    d.DialogResult = DialogResult.Cancel;
                })));
                Define(f, "定义主观题ToolStripMenuItem_Click", new Rectangle(100, 1000, 1040, 300));
                // The duplicate number 3 must be refused with this message, and no second text
                // area may exist, so index 1 gives 0.
                Assert.Contains("输出区域号已存在！", Ui.Messages);
                Assert.Equal(0, LoadDll.GetNextTxtId(1, 1));
                Done(m);
            });
        }

        [Fact]
        public void NoRectangleIsRefused()
        {
            Ui.Run(() =>
            {
                BasePicFrm f = Page(out mainFrm m);
                // No answer is arranged, because the test expects the refusal message and no OMR
                // at index 0.
                Define(f, "定义客观题ToolStripMenuItem_Click", new Rectangle(200, 500, 0, 0));
                Assert.Contains("请指定区域！", Ui.Messages);
                Assert.Equal(0, LoadDll.GetNextOmrId(1, 0));
                Done(m);
            });
        }

        [Fact]
        public void BarcodeAndOcrAreas()
        {
            Ui.Run(() =>
            {
                BasePicFrm f = Page(out mainFrm m);
                // The expected read-back 1, 2, 2, 9 follows GetCodeInfo's argument order.
                Fill("cmbUse", 1, "numBegin", 2, "numEnd", 9);
                Define(f, "定义条码ToolStripMenuItem_Click", new Rectangle(600, 1450, 400, 80));
                Fill("numRegCnt", 8);
                Define(f, "定义OCR考生号ToolStripMenuItem_Click", new Rectangle(600, 200, 400, 60));
                TreeNode face = m.treeView1.Nodes[0].Nodes[0].Nodes[0];
                Assert.Equal("***关键字+页码***", face.Nodes[0].Nodes[0].Text);
                byte t = 0, u = 0, b = 0, e = 0;
                LoadDll.GetCodeInfo((ushort)LoadDll.GetNextCodeId(1, 0), ref t, ref u, ref b, ref e);
                Assert.Equal(new[] { 1, 2, 2, 9 }, new int[] { t, u, b, e });
                // The same byte variables are reused. GetOcrInfoA writes the first three, so the
                // barcode values have been replaced before the assertion.
                LoadDll.GetOcrInfoA((ushort)getpara.OcrId, ref t, ref u, ref b);
                Assert.Equal(new[] { 8, 0, 0 }, new int[] { t, u, b });
                Assert.Equal("OCR01", face.Nodes[1].Text);
                Done(m);
            });
        }

        [Fact]
        public void ReviseEachKindFromTree()
        {
            Ui.Run(() =>
            {
                BasePicFrm f = Page(out mainFrm m);
                Fill("numOutid", 3);
                Define(f, "定义主观题ToolStripMenuItem_Click", new Rectangle(100, 700, 1040, 300));
                Fill("cmbUse", 0);
                Define(f, "定义条码ToolStripMenuItem_Click", new Rectangle(600, 1450, 400, 80));
                Fill("numRegCnt", 8);
                Define(f, "定义OCR考生号ToolStripMenuItem_Click", new Rectangle(600, 200, 400, 60));
                Define(f, "定义卷首区ToolStripMenuItem_Click", Sheet.Header);
                TreeNode face = m.treeView1.Nodes[0].Nodes[0].Nodes[0];
                // id(i) relies on the face's children staying in definition order: text area,
                // barcode, OCR, then header.
                Func<int, int> id = i => GlobalX.GetBlockidByBtn(GlobalX.GetBlockBtnByNode(face.Nodes[i]));
                // answers[i] is the dialog input for face.Nodes[i], so this order must match the
                // order in which the blocks were defined.
                object[][] answers = {
                    new object[] { "numOutid", 6 }, new object[] { "cmbUse", 2, "numEnd", 5 },
                    new object[] { "cmbUsed", 0, "numScore", 12 }, new object[] { "numX1", 110 } };
                for (int i = 0; i < 4; i++)
                {
                    m.treeView1.SelectedNode = face.Nodes[i];
                    Fill(answers[i]);
                    Ui.Call(m, "查看修改ToolStripMenuItem_Click");
                }
                byte a = 0, b = 0, c = 0, d = 0;
                ushort s = 0;
                LoadDll.GetTxtInfoById((ushort)id(0), ref a, ref b, ref s);
                Assert.Equal(6, a);
                Assert.Equal("输出区域号6", face.Nodes[0].Nodes[0].Text);
                LoadDll.GetCodeInfo((ushort)id(1), ref a, ref b, ref c, ref d);
                Assert.Equal(new[] { 3, 5 }, new int[] { b, d });
                LoadDll.GetOcrInfoA((ushort)id(2), ref a, ref b, ref c);
                Assert.Equal(new[] { 8, 1, 12 }, new int[] { a, b, c });
                Assert.Equal("12", face.Nodes[2].Nodes[0].Text);
                Assert.Equal(110, Pos(id(3))[0]);
                Assert.Equal(110, GlobalX.GetBlockBtnByNode(face.Nodes[3]).Left);
                Done(m);
            });
        }

        [Fact]
        public void OmrParaWritesEightValues()
        {
            Ui.Run(() =>
            {
                Page(out mainFrm m);
                // nums is read as an array field. The first value is set to 30 and the rest to
                // their one-based position, so the read-back must be 30, 2, 3 and so on up to 8.
                Ui.Answer(d =>
                {
                    var nums = Ui.Get<NumericUpDown[]>(d, "nums");
                    for (int i = 0; i < 8; i++) nums[i].Value = i == 0 ? 30 : i + 1;
                    Ui.Get<Button>(d, "btnOK").PerformClick();
                });
                // The parameter dialog is reached through the Ctrl+P key handler, which is called
                // directly with a null sender.
                Ui.Call(m, "mainFrm_KeyDown", null, new KeyEventArgs(Keys.Control | Keys.P));
                int[] v = new int[8];
                LoadDll.GetOmrPara(ref v[0], ref v[1], ref v[2], ref v[3], ref v[4], ref v[5], ref v[6], ref v[7]);
                Assert.Equal(new[] { 30, 2, 3, 4, 5, 6, 7, 8 }, v);
                Done(m);
            });
        }

        [Fact]
        public void PresetsBecomeOmrDefDefaults()
        {
            Ui.Run(() =>
            {
                BasePicFrm f = Page(out mainFrm m);
                // These presets are answered in toolStripButton4's dialog and kept in BasePicFrm's
                // static fields.
                Fill("cmbUsed", 1, "cmbDirect", 1, "cmbFormat", 1, "numXt", 10);
                Ui.Call(m, "toolStripButton4_Click");
                string used = null, opts = null;
                // The objective dialog is only read and then cancelled, so no OMR is created. Its
                // used type and its options show the presets: ten options for XtCnt 10.
                Ui.Answer(d => { used = Ui.Get<ComboBox>(d, "cmbUsed").Text; opts = Ui.Get<TextBox>(d, "txtOptions").Text; d.DialogResult = DialogResult.Cancel; });
                Define(f, "定义客观题ToolStripMenuItem_Click", Sheet.Bubbles);
                // The statics are reset before the assertions, so a failing assertion still leaves
                // defaults of 0 for later tests.
                BasePicFrm.UsedType = BasePicFrm.SelDirectIndex = BasePicFrm.SelFormatIndex = BasePicFrm.XtCnt = 0;
                Assert.Equal("关键字", used);
                Assert.Equal("0123456789", opts);
                Done(m);
            });
        }

        [Fact]
        public void AboutShowsVersion()
        {
            Ui.Run(() =>
            {
                Page(out mainFrm m);
                string text = null;
                // Reads lblInfo and closes with OK. Only 版本 has to appear somewhere in the text.
                Ui.Answer(d => { text = Ui.Get<Label>(d, "lblInfo").Text; d.DialogResult = DialogResult.OK; });
                Ui.Call(m, "关于AToolStripMenuItem_Click");
                Assert.Contains("版本", text);
                Done(m);
            });
        }
    }
}

/*
 * Drives the editor's menu, tool-strip, tree and key handlers on a live mainFrm and checks both
 * the tree it builds and what LoadDll then holds. The sheet images come from Sheet.Make and are
 * made once, in the static constructor. Each test builds its form with Main, starts a format with
 * NewFormat, adds faces with Face, draws areas with Define and ends with Close. LoadDll, GlobalX,
 * getpara and the BasePicFrm button lists are static and outlive each form, so every test closes
 * its form and puts back any static it changed.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FormatDef;
using Xunit;

namespace Tests.FormatDef
{
    // The editor's jobs, each through mainFrm's and BasePicFrm's own handlers, on sheets made by Sheet.
    public class JobTests
    {
        /// <summary>
        /// Every file these tests write goes here, and so does TEMP once the static constructor has
        /// run.
        /// </summary>
        static readonly string Dir = Path.Combine(Path.GetTempPath(), "fdjobs");
        static readonly string Front = Path.Combine(Dir, "front.jpg"), Back = Path.Combine(Dir, "back.jpg");

        /// <summary>
        /// Runs once, before the first test. It makes the empty folder that PickImage opens the
        /// file dialog in, and writes the front and back sheets. The text passed to Sheet.Make for
        /// the front is the text that MarksQrCodeAndAreasAreDefined later expects the QR definition
        /// to have read.
        /// </summary>
        static JobTests()
        {
            Directory.CreateDirectory(Path.Combine(Dir, "empty"));
            Sheet.Make(Front, "DTK-2024-001");
            Sheet.Make(Back, "BACK-2");
            // This is process-wide, so anything the editor copies to TEMP lands in Dir and not in
            // the shared system folder.
            Environment.SetEnvironmentVariable("TEMP", Dir);
        }

        /// <summary>
        /// An empty sslid makes the new-format handler ask through its dialog instead of starting
        /// from a subject context. SubjectStartBuildsFacesFromSampleImages sets sslid after Main
        /// and clears it again straight after.
        /// </summary>
        static mainFrm Main()
        {
            getpara.sslid = "";
            var m = new mainFrm();
            // The timer is stopped so that its tick never runs in the middle of a test. The tests
            // call the handlers themselves.
            Ui.Get<Timer>(m, "timer1").Enabled = false;
            m.Show();
            return m;
        }

        // 新建格式文件 with the dialog answered: code 02, name 数学, two sheets.
        static void NewFormat(mainFrm m, int sheets)
        {
            // The answer is registered before the handler is called, because the dialog is modal
            // and the call returns only after the dialog has closed. The exam code 01 and subject
            // code 02 make the saved file name 01_02.sub in SaveWritesSubAndOpenRestoresIt.
            Ui.Answer(f =>
            {
                Ui.Get<TextBox>(f, "txtKsdm").Text = "01";
                Ui.Get<TextBox>(f, "txtKmdm").Text = "02";
                Ui.Get<TextBox>(f, "txtKmmc").Text = "数学";
                Ui.Get<NumericUpDown>(f, "numPage").Value = sheets;
                Ui.Get<Button>(f, "btnOK").PerformClick();
            });
            Ui.Call(m, "新建格式文件NToolStripMenuItem_Click");
        }

        // Mono's file dialog can deadlock stopping its thumbnails of a folder of images, so it opens in an empty one;
        // a full path left in FileName from the last pick would open the dialog in that path's folder instead.
        static void PickImage(mainFrm m, string image)
        {
            OpenFileDialog d = Ui.Get<OpenFileDialog>(m, "openFileDialog2");
            d.InitialDirectory = Path.Combine(Dir, "empty");
            d.FileName = "";
            Ui.PickFile(image);
        }

        // 打开图像 on the sheet node adds a face, 打开图像 on the face loads the picked image.
        static BasePicFrm Face(mainFrm m, int sheet, string image)
        {
            // sheet counts from 1 and indexes the sheet nodes under the first subject. The first
            // call adds a face, which becomes the sheet's last child and is selected for the image
            // pick.
            m.treeView1.SelectedNode = m.treeView1.Nodes[0].Nodes[sheet - 1];
            Ui.Call(m, "打开图像ToolStripMenuItem1_Click");
            m.treeView1.SelectedNode = m.treeView1.SelectedNode.Nodes[m.treeView1.SelectedNode.Nodes.Count - 1];
            PickImage(m, image);
            Ui.Call(m, "打开图像ToolStripMenuItem_Click");
            // GlobalX maps the selected face node to the page form that holds the loaded image.
            return (BasePicFrm)GlobalX.GetFormByNode(m.treeView1.SelectedNode);
        }

        // Drags a rectangle (image pixels, top-down) on the page and runs a define item.
        static void Define(BasePicFrm f, string item, System.Drawing.Rectangle r)
        {
            // g_start and g_end are in displayed pixels, so each image coordinate is scaled by the
            // page's rate. For example, at rate 0.5 a left edge of 480 becomes 240.
            f.g_start = new System.Drawing.PointF(r.Left * f.rate, r.Top * f.rate);
            f.g_end = new System.Drawing.PointF(r.Right * f.rate, r.Bottom * f.rate);
            Ui.Call(f, item + "ToolStripMenuItem_Click");
        }

        // 关闭 without the save prompt
        static void Close(mainFrm m)
        {
            typeof(mainFrm).GetField("bsave", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(m, true);
            m.Close();
        }

        /// <summary>
        /// Gives the texts of a node's direct children, in tree order.
        /// </summary>
        static string[] Children(TreeNode n) { return n.Nodes.Cast<TreeNode>().Select(x => x.Text).ToArray(); }

        [Fact]
        public void NewFormatDialogBuildsSubjectAndSheets()
        {
            Ui.Run(() =>
            {
                var m = Main();
                NewFormat(m, 2);
                // The root text joins the subject code and name from the dialog, and each sheet
                // gets its own child node.
                Assert.Equal("02_数学", m.treeView1.Nodes[0].Text);
                Assert.Equal(new[] { "第1张", "第2张" }, Children(m.treeView1.Nodes[0]));
                // The same sheet count must reach LoadDll's own model, not only the tree.
                Assert.Equal(2, LoadDll.GetSubSheetCnt(mainFrm.Subid));
                Close(m);
            });
        }

        [Fact]
        public void SubjectStartBuildsFacesFromSampleImages()
        {
            Ui.Run(() =>
            {
                // With a subject context set, the new-format handler builds the faces from
                // sample_full_1 and sample_full_2 in tmpimg instead of opening the dialog. The
                // front becomes page 1 and the back page 2.
                string tmp = Path.Combine(Application.StartupPath, "tmpimg");
                Directory.CreateDirectory(tmp);
                File.Copy(Front, Path.Combine(tmp, "sample_full_1.jpg"), true);
                File.Copy(Back, Path.Combine(tmp, "sample_full_2.jpg"), true);
                var m = Main();
                getpara.sslid = "9"; getpara.scurksdm = "01"; getpara.scurkmdm = "03"; getpara.scurkmmc = "英语"; getpara.istxsl = 1; getpara.slzxms = "0";
                Ui.Call(m, "新建格式文件NToolStripMenuItem_Click");
                // sslid is cleared at once so that forms made later start without a subject
                // context.
                getpara.sslid = "";
                Assert.Equal("03_英语", m.treeView1.Nodes[0].Text);
                Assert.Equal(new[] { "A面", "B面" }, Children(m.treeView1.Nodes[0].Nodes[0]));
                // Page ids are handed out in order: 1 follows 0 and 2 follows 1.
                Assert.Equal(1, LoadDll.GetNextPageId(mainFrm.Subid, 0));
                Assert.Equal(2, LoadDll.GetNextPageId(mainFrm.Subid, 1));
                // The back sheet has been loaded into page 2 at full size.
                Assert.Equal(Sheet.H, ((BasePicFrm)GlobalX.GetFormByPageid(2)).pictureBox1.Image.Height);
                // a right press gives each node its own menu; a left press on a face brings its page forward, where the tool strip zooms
                TreeNode sheet = m.treeView1.Nodes[0].Nodes[0];
                foreach (TreeNode n in new[] { sheet, sheet.Nodes[0], sheet.Nodes[1] })
                {
                    Ui.Call(m.treeView1, "OnMouseDown", new MouseEventArgs(MouseButtons.Right, 1, n.Bounds.X + 2, n.Bounds.Y + 2, 0));
                    // A right press on the sheet node selects the page menu, and a right press on
                    // a face selects the face menu.
                    Assert.Same(n == sheet ? m.contextMenuStrip_page : m.contextMenuStrip_Face, m.treeView1.ContextMenuStrip);
                }
                foreach (TreeNode n in sheet.Nodes)
                {
                    Ui.Call(m.treeView1, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, n.Bounds.X + 2, n.Bounds.Y + 2, 0));
                    Assert.Same(GlobalX.GetFormByNode(n), m.ActiveMdiChild);
                }
                // The B face was the last one brought forward, so it is the active page. The zoom
                // should raise only its rate above page 1's.
                Ui.Call(m, "toolStripButton1_Click");
                Assert.True(((BasePicFrm)GlobalX.GetFormByPageid(2)).rate > ((BasePicFrm)GlobalX.GetFormByPageid(1)).rate);
                Close(m);
            });
        }

        [Fact]
        public void FaceImageAddsPageAndReplacesItsImage()
        {
            Ui.Run(() =>
            {
                var m = Main();
                NewFormat(m, 1);
                BasePicFrm f = Face(m, 1, Front);
                // The tab text joins the sheet node's text and the face node's text.
                Assert.Equal("第1张---A面", f.TabText);
                Assert.NotNull(f.pictureBox1.Image);
                // A result above zero shows that LoadDll holds an image buffer for page 1.
                Assert.True(LoadDll.GetImgByPageId(1, LoadDll.ImgBuf) > 0);
                PickImage(m, Back);
                // Running the handler on a face that already has an image replaces that image. It
                // warns, and it adds no second page, so nothing follows page 1.
                Ui.Call(m, "打开图像ToolStripMenuItem_Click");
                Assert.Contains("更换图像后，建议重新识别标记点！", Ui.Messages);
                Assert.Equal(0, LoadDll.GetNextPageId(mainFrm.Subid, 1));
                // a .jpeg image is read as a JPG, not left to the last image's temp copy
                string jpeg = Path.Combine(Dir, "half.jpeg");
                // A half-size copy saved as .jpeg makes the result easy to check: a height of
                // Sheet.H / 2 can only come from this file, not from the back sheet loaded just
                // before it.
                using (var s = new System.Drawing.Bitmap(Front))
                using (var h = new System.Drawing.Bitmap(s, Sheet.W / 2, Sheet.H / 2))
                    h.Save(jpeg, System.Drawing.Imaging.ImageFormat.Jpeg);
                PickImage(m, jpeg);
                Ui.Call(m, "打开图像ToolStripMenuItem_Click");
                Assert.Equal(Sheet.H / 2, f.pictureBox1.Image.Height);
                Close(m);
            });
        }

        [Fact]
        public void MarksQrCodeAndAreasAreDefined()
        {
            Ui.Run(() =>
            {
                var m = Main();
                NewFormat(m, 1);
                BasePicFrm f = Face(m, 1, Front);
                // Each rectangle is given in image pixels and placed over the part of the front
                // sheet that Sheet draws for it. The QR rectangle is Sheet.Qr grown by 10 pixels
                // on every side.
                Define(f, "定义标记点", new System.Drawing.Rectangle(0, 30, Sheet.W, 80));
                Define(f, "定义差异定位点", new System.Drawing.Rectangle(0, 1650, 400, 80));
                Define(f, "定义二维码", System.Drawing.Rectangle.Inflate(Sheet.Qr, 10, 10));
                Define(f, "定义卷首区", Sheet.Header);
                Define(f, "定义二次识别区域", Sheet.Answer);
                Define(f, "定义答题卡标题", new System.Drawing.Rectangle(480, 90, 300, 50));
                Define(f, "定义答题卡页脚", new System.Drawing.Rectangle(540, 1580, 150, 60));
                // Nodes whose text starts with *** are left out of the comparison. The QR node's
                // text is matched with its trailing space.
                Assert.Equal(new[] { "标记点01", "标记点02", "差异标记点01", "二维码01 ", "卷首区", "二次识别区", "答题卡标题", "答题卡页脚" },
                    Children(m.treeView1.Nodes[0].Nodes[0].Nodes[0]).Where(s => !s.StartsWith("***")).ToArray());
                Assert.Equal("DTK-2024-001", global::HTTPScan.gvar.skmewm);
                int x1 = 0, y1 = 0, x2 = 0, y2 = 0;
                // The asserted y values count down from Sheet.H, so LoadDll measures block y from
                // the bottom edge of the image.
                LoadDll.GetBlockPos((ushort)LoadDll.GetNextSynId(1, 1), ref x1, ref y1, ref x2, ref y2);
                Assert.Equal(new[] { 1140, Sheet.H - 80, 1179, Sheet.H - 61 }, new[] { x1, y1, x2, y2 });
                Assert.Equal(1, LoadDll.BeMainSyn((ushort)LoadDll.GetNextSynId(1, 2)));
                m.treeView1.SelectedNode = m.treeView1.Nodes[0].Nodes[0].Nodes[0].Nodes[0];
                // The selected node is the first mark. Once it is deleted, the list on page 1 ends
                // one entry earlier and the second mark moves up to the first child.
                Ui.Call(m, "删除信息ToolStripMenuItem_Click");
                Assert.Equal(0, LoadDll.GetNextSynId(1, 2));
                Assert.Equal("标记点02", m.treeView1.Nodes[0].Nodes[0].Nodes[0].Nodes[0].Text);
                Close(m);
            });
        }

        // the seventh page has no image buffer of its own, so its marks are not looked for in another page's image
        [Fact]
        public void MarksNeedThePagesOwnImage()
        {
            Ui.Run(() =>
            {
                var m = Main();
                NewFormat(m, 4);
                BasePicFrm f = null;
                // i / 2 + 1 spreads the seven faces over sheets 1, 1, 2, 2, 3, 3 and 4. Only the
                // seventh face, alone on sheet 4, gets the back image, and it is that face's page
                // that marks are then defined on.
                for (int i = 0; i < 7; i++) f = Face(m, i / 2 + 1, i == 6 ? Back : Front);
                Define(f, "定义标记点", new System.Drawing.Rectangle(0, 30, Sheet.W, 80));
                Assert.Contains("该页图像未载入缓存,无法识别!", Ui.Messages);
                // Because of the refusal, page 7 has no mark block at all.
                Assert.Equal(0, LoadDll.GetNextSynId(7, 0));
                Close(m);
            });
        }

        [Fact]
        public void ToolStripAlignsZoomsSelectsAndDeletes()
        {
            Ui.Run(() =>
            {
                var m = Main();
                NewFormat(m, 1);
                BasePicFrm f = Face(m, 1, Front);
                Define(f, "定义卷首区", Sheet.Header);
                Define(f, "定义答题卡标题", new System.Drawing.Rectangle(480, 90, 300, 50));
                // The header is the first block defined and the title the second, so their ids are
                // 1 and 2.
                Label head = GlobalX.GetBtnByBlockid(1), title = GlobalX.GetBtnByBlockid(2);
                // checkedbtn is static and may still hold buttons from an earlier test, so it is
                // emptied before the two buttons are checked.
                BasePicFrm.checkedbtn.Clear();
                BasePicFrm.checkedbtn.Add(GlobalX.GetBtnManageIndexByButton(head));
                BasePicFrm.checkedbtn.Add(GlobalX.GetBtnManageIndexByButton(title));
                // Aligning to the left moves the title's label onto the header's left edge and
                // also writes the new image x into block 2.
                Ui.Call(m, "toolStripButton7_Click");
                int x1 = 0, y1 = 0, x2 = 0, y2 = 0;
                LoadDll.GetBlockPos(2, ref x1, ref y1, ref x2, ref y2);
                Assert.Equal(head.Left, title.Left);
                Assert.Equal(Sheet.Header.Left, x1);
                Ui.Call(m, "toolStripButton1_Click");
                Assert.True(f.rate > 1f);
                // At the new rate, the label width should be the header's image width times rate.
                // The range allows two pixels either way for rounding.
                Assert.InRange(head.Width, (int)(Sheet.Header.Width * f.rate) - 2, (int)(Sheet.Header.Width * f.rate) + 2);
                // an arrow key moves the marked area on screen and keeps its image position
                int hi = GlobalX.GetBtnManageIndexByButton(head);
                // The arrow key acts only on buttons whose mark flag is set. The flag is cleared
                // again so it does not carry over into later steps.
                BasePicFrm.btnmanage[hi].mark = true;
                Ui.Call(f, "ProcessDialogKey", Keys.Right);
                BasePicFrm.btnmanage[hi].mark = false;
                // A move of one displayed pixel at a rate above 1 shifts the image x by at most
                // one pixel.
                Assert.InRange(BasePicFrm.btnmanage[hi].x1, Sheet.Header.Left, Sheet.Header.Left + 1);
                TreeNode face = m.treeView1.Nodes[0].Nodes[0].Nodes[0];
                // Pressing on the title node selects it, which is the selection the delete handler
                // then acts on.
                Ui.Call(m, "treeView1_MouseDown", null, new TreeNodeMouseClickEventArgs(face.Nodes[1], MouseButtons.Left, 1, face.Nodes[1].Bounds.X + 2, face.Nodes[1].Bounds.Y + 2));
                Assert.Same(face.Nodes[1], m.treeView1.SelectedNode);
                Ui.Call(m, "删除ToolStripMenuItem_Click");
                Assert.Equal(new[] { "卷首区" }, Children(face));
                // Deleting the title removes its block from page 1 as well as its node.
                Assert.Equal(0, LoadDll.GetNextTxtId(1, 1));
                Close(m);
            });
        }

        [Fact]
        public void SaveWritesSubAndOpenRestoresIt()
        {
            Ui.Run(() =>
            {
                var m = Main();
                NewFormat(m, 1);
                BasePicFrm f = Face(m, 1, Front);
                Define(f, "定义标记点", new System.Drawing.Rectangle(0, 30, Sheet.W, 80));
                Define(f, "定义卷首区", Sheet.Header);
                Define(f, "定义答题卡页脚", new System.Drawing.Rectangle(540, 1580, 150, 60));
                // The file name joins the exam code and subject code given in NewFormat. The old
                // file is deleted first, so its existence afterwards proves that the save wrote
                // it.
                string sub = Path.Combine(Application.StartupPath, "tmpimg", "01_02.sub");
                Directory.CreateDirectory(Path.GetDirectoryName(sub));
                File.Delete(sub);
                // no upload and no server here: the save stops at its first query, after the file is written
                global::HTTPScan.aloss.sfwqlx = "";
                getpara.strServerIp = "";
                Assert.ThrowsAny<Exception>(() => Ui.Call(m, "保存格式文件SToolStripMenuItem_Click"));
                global::HTTPScan.aloss.sfwqlx = "1";
                Assert.True(File.Exists(sub));
                // The names are sorted before they are compared, because the order of the reopened
                // nodes is not relied on.
                string[] before = Children(m.treeView1.Nodes[0].Nodes[0].Nodes[0]).OrderBy(x => x).ToArray();
                // This handler closes the format: the tree is left with no nodes at all.
                Ui.Call(m, "toolStripMenuItem1_Click_1");
                Assert.Empty(m.treeView1.Nodes);
                Ui.Get<OpenFileDialog>(m, "openFileDialog1").InitialDirectory = Path.Combine(Dir, "empty");
                Ui.PickFile(sub);
                Ui.Call(m, "打开格式文件FToolStripMenuItem_Click");
                Assert.Equal("02_数学", m.treeView1.Nodes[0].Text);
                Assert.Equal(before, Children(m.treeView1.Nodes[0].Nodes[0].Nodes[0]).OrderBy(x => x));
                // The mark takes block ids 1 and 2, so the reopened header comes back as block 3.
                Assert.Equal("卷首区", GlobalX.GetBtnByBlockid(3).Text);
                Ui.PickFile(sub);
                Ui.Call(m, "打开格式文件FToolStripMenuItem_Click");
                // A second open while a format is loaded is refused with a message.
                Assert.Contains("请先关闭当前格式文件!", Ui.Messages);
                Close(m);
            });
        }

        // A file of two sub-files, each with its own sheet 1; the second one's face B has a mark but no image.
        [Fact]
        public void OpenShowsEachSubFileWithItsOwnSheets()
        {
            Ui.Run(() =>
            {
                var m = Main();
                NewFormat(m, 1);
                Face(m, 1, Front);
                // A second subject with one sheet is added straight through LoadDll. Its face A
                // gets the back image, and its face B gets a mark block but no image.
                byte sub = (byte)LoadDll.AddSub("03", "英语", 1, 0);
                byte a = (byte)LoadDll.AddPage(sub, 1, (byte)'A', 1), b = (byte)LoadDll.AddPage(sub, 1, (byte)'B', 2);
                LoadDll.AddImg(a, newFormat.dpi, LoadDll.ImgBuf, LoadDll.Read_File(Back, LoadDll.ImgBuf), 0, Sheet.H, Sheet.W);
                LoadDll.AddSynInfo(b, 60, 60, 100, 80, 1);
                string file = Path.Combine(Dir, "two.sub");
                // SaveSubFile writes both subjects into one file.
                LoadDll.SaveSubFile(file);
                Ui.Call(m, "toolStripMenuItem1_Click_1");
                Ui.Get<OpenFileDialog>(m, "openFileDialog1").InitialDirectory = Path.Combine(Dir, "empty");
                Ui.PickFile(file);
                Ui.Call(m, "打开格式文件FToolStripMenuItem_Click");
                // Each subject becomes its own root. Face B of the second subject, which has no
                // image, does not appear in the tree.
                Assert.Equal(new[] { "02_数学", "03_英语" }, m.treeView1.Nodes.Cast<TreeNode>().Select(n => n.Text));
                Assert.Equal(new[] { "A面" }, Children(m.treeView1.Nodes[0].Nodes[0]));
                Assert.Equal(new[] { "A面" }, Children(m.treeView1.Nodes[1].Nodes[0]));
                Close(m);
            });
        }
    }
}

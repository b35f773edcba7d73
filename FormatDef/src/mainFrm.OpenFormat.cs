/*
 * Loads a format file through LoadDll into the editor. For each sub-file and page it writes the
 * page image to a temporary JPEG, opens a docked BasePicFrm window for it, and builds a tree of
 * sub-file, sheet and side nodes. It then places labels for each kind of region on the image and
 * adds matching nodes under the side node: OMR groups, OCR regions, text areas, mark points,
 * barcodes and 8-digit codes. Each LoadDll.GetNext…Id call takes a running index and returns a
 * positive id until the list ends. treeView1_MouseDown later uses the node texts and the links
 * made by GlobalX.AddNodeInfo to pick context menus, activate windows and highlight labels.
 */
using HTTPScan;
namespace FormatDef
{
    public partial class mainFrm : System.Windows.Forms.Form
    {
        /// <summary>
        /// The loops nest sub-file, then page, then region kind. On each page the region kinds are
        /// read in a fixed order after that page's window exists, because every region section
        /// looks its window up again by page id through GlobalX.GetFormByPageid.
        /// </summary>
        private void opensubfile(string sfilename)
        {
            int i;
            for (i = 0; i < NTF.Length; i++)
            {
                // An open is refused while any NTF entry still has a window or a non-empty node
                // name. Because the GlobalX resets below come after this loop, a refused open
                // leaves the current state untouched.
                if (NTF[i].frm != null || NTF[i].nodename != "")
                {
                    System.Windows.Forms.MessageBox.Show("请先关闭当前格式文件!", "提示", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                    return;
                }
            }

            // 初始化全局控件和缓冲区
            GlobalX.InitNTF();
            GlobalX.InitBmpBuffM();
            GlobalX.InitManageBtn();
            GlobalX.InitSelManage();
            gvar.skmewm = "";

            // er_counter numbers the nodes of one region kind and is set back to 1 before each
            // kind on each page, so names like "OCR01" restart per page. synm_counter numbers
            // difference mark points on its own.
            int er_counter = 1;
            int synm_counter = 1;
            string sfullpathname = "";
            string spages = "";
            int sc = 0;
            int pc = 0;
            int ec = 0;
            int subfileid, pageid, omrid, txtid, blockid, synid, codeid;
            int type_value = 0, left = 0, right = 0, top = 0, bottom = 0;
            int width;
            char cx = '\0';
            byte outid = 0, regcnt = 0, score = 0, used = 0;
            byte txtkind = 0;
            byte page_index = 0, page_n = 0;
            ushort selectid = 0;
            byte used_x = 0;
            System.Windows.Forms.TreeNode root_node = null;
            BasePicFrm frm;
            string skx = null;
            string spz = null;
            // GetSubKm fills sb with the sub-file code and sf with its name. Both builders are
            // reused for each sub-file.
            System.Text.StringBuilder sb = new System.Text.StringBuilder(32);
            System.Text.StringBuilder sf = new System.Text.StringBuilder(512);
            sfullpathname = sfilename;
            // The whole file is read here before the loops walk it. sc, pc and ec are the running
            // indexes for sub-files, pages and regions of one kind.
            LoadDll.ReadSubFile(sfullpathname);

            // 遍历子文件和页面
            while (((subfileid = LoadDll.GetNextSubId(sc)) > 0))
            {
                LoadDll.GetSubSheetCnt((byte)subfileid);
                width = LoadDll.GetSubKm((byte)subfileid, sb, sf);
                newFormat.kmdm = sb.ToString().Trim();
                newFormat.kmmc = sf.ToString().Trim();

                // The top-level node text joins the trimmed code and name with an underscore, so
                // code "01" and name "Physics" give "01_Physics".
                System.Windows.Forms.TreeNode node1 = treeView1.Nodes.Add(newFormat.kmdm + "_" + newFormat.kmmc);
                treeView1.ExpandAll();

                // pc restarts for each sub-file, so page indexes count within the current sub-file
                // only.
                pc = 0;
                while (((pageid = LoadDll.GetNextPageId((byte)subfileid, pc)) > 0))
                {
                    // The shared image buffer is zeroed before each page so that bytes from the
                    // previous page are not left in it.
                    LoadDll.memset(LoadDll.ImgBuf, 0, LoadDll.ImgBuf.Length);
                    width = LoadDll.GetImgByPageId((byte)pageid, LoadDll.ImgBuf);
                    // A page whose image width is not positive gets no window and no sheet or side
                    // node, and its regions are not shown.
                    if (width > 0)
                    {
                        // Each page gets its own temporary file beside the executable: page id 7
                        // gives StartupPath + "\tmpjpg7.jpg". An existing file with that name is
                        // deleted first.
                        spages = string.Format("\\tmpjpg{0}.jpg", pageid);
                        if (System.IO.File.Exists(System.Windows.Forms.Application.StartupPath + spages))
                        {
                            try
                            {
                                System.IO.File.Delete(System.Windows.Forms.Application.StartupPath + spages);
                            }
                            catch (System.IO.IOException e)
                            {
                                // If the old file cannot be deleted, the user is told, the
                                // toolStripMenuItem1 handler runs, and the whole open stops. Later
                                // pages and regions are then not loaded.
                                string trackmsg = string.Format(e.Message + "请先删除此文件!");
                                System.Windows.Forms.MessageBox.Show(trackmsg);
                                toolStripMenuItem1_Click_1(null, null);
                                return;
                            }
                        }

                        // Save_File writes the filled buffer using the returned width, and
                        // AddBmpBuff records the file path under the page id.
                        LoadDll.Save_File(System.Windows.Forms.Application.StartupPath + spages, LoadDll.ImgBuf, width);
                        GlobalX.AddBmpBuff((byte)pageid, (System.Windows.Forms.Application.StartupPath + spages));
                        // The window is shown before the image is attached. The picture box is
                        // then sized to the full image and the panel scrolls, so the page is
                        // displayed unscaled.
                        frm = new BasePicFrm(this);
                        frm.MdiParent = this;
                        frm.Show(dockPanel1);

                        // Replacing backslashes with the platform separator lets the same path
                        // string work where the separator is not a backslash.
                        System.Drawing.Image image = System.Drawing.Image.FromFile((System.Windows.Forms.Application.StartupPath + spages).Replace('\\', System.IO.Path.DirectorySeparatorChar));
                        frm.pictureBox1.Width = image.Width;
                        frm.pictureBox1.Height = image.Height;
                        frm.pictureBox1.Image = image;
                        frm.panel1.Controls.Add(frm.pictureBox1);
                        frm.panel1.AutoScroll = true;
                        // g_srcImg, g_srcH and g_srcW keep the original image and its size on the
                        // window.
                        frm.g_srcImg = image;
                        frm.g_srcH = frm.pictureBox1.Image.Height;
                        frm.g_srcW = frm.pictureBox1.Image.Width;

                        // page_index is the sheet number. page_n is the side, held as a character
                        // code.
                        LoadDll.GetPageInfoByPageId((byte)pageid, ref page_index, ref page_n);
                        type_value = 0;
                        left = 0;
                        top = 0;
                        // Only the third output of GetPageWH is kept, as newFormat.dpi. The same
                        // locals are reused later for region positions.
                        LoadDll.GetPageWH((byte)pageid, ref type_value, ref left, ref top);
                        newFormat.dpi = top;

                        // Sheets are keyed by their display text, for example "第2张", under their
                        // sub-file node. The sides of one sheet share a single sheet node, and it is
                        // created only the first time that sheet index appears.
                        spages = string.Format("第{0}张", page_index);
                        if ((root_node = GlobalX.GetSheetNodeByNodeName(spages, node1)) == null)
                        {
                            root_node = node1.Nodes.Add(spages);
                            GlobalX.AddNodeInfo(null, spages, 0, root_node, NODE_STYLE.STYLE_KM, null);
                        }

                        // The side byte is cast to a character, so page_n 65 gives the node text
                        // "A面".
                        spages = string.Format("{0}面", (char)page_n);
                        root_node = root_node.Nodes.Add(spages);
                        // The region sections below add their nodes under treeView1.SelectedNode,
                        // so selecting the new side node here makes it their parent.
                        treeView1.SelectedNode = root_node;
                        treeView1.ExpandAll();
                        frm.TabText = string.Format("第{0}张", page_index) + "---" + spages;
                        // The name registered is the sheet text plus the side text, e.g. "第2张A面".
                        // This is the same string that treeView1_MouseDown builds from Parent.Text
                        // + Text at level 2 when it searches NTF.
                        GlobalX.AddNodeInfo(frm, string.Format("第{0}张", page_index) + spages, (byte)pageid, root_node, NODE_STYLE.STYLE_BLOCK, null);
                    }
                    else
                    {
                        // pc is advanced before skipping, so the next call asks for the following
                        // page index.
                        pc = pc + 1;
                        continue;
                    }

                    // OMR点处理
                    ec = 0;
                    // Each id returned here is an OMR group. Its points are read in the inner loop
                    // and become labels on the image.
                    while (((omrid = LoadDll.GetNextOmrId((byte)pageid, ec)) > 0))
                    {
                        // seltype goes to every point label and to the tree entry.
                        // treeView1_MouseDown uses it to choose between YellowGreen and Teal when
                        // recoloring.
                        int seltype = LoadDll.GetOmrSelType((ushort)omrid);
                        int ec2 = 0, j2 = 0;
                        System.Text.StringBuilder zsb = new System.Text.StringBuilder(200);
                        frm = (BasePicFrm)GlobalX.GetFormByPageid((byte)pageid);
                        used_x = (byte)LoadDll.GetUsedByOmrinfoId((ushort)omrid);

                        // spz is the kind text given to every point label of this group, chosen
                        // from used_x. Any value not listed falls to "OMR其他".
                        if (used_x == DefOmrType.TYPE_SCORE_ZGTDMZK)
                        {
                            spz = "OMR打分";
                            // For a scoring group, zsb receives the point values separated by '|'.
                            // The dmff and dbcc fields are written by the same call.
                            LoadDll.GetOmrScore((ushort)omrid, zsb, ref dmff, ref dbcc);
                            if (zsb.ToString() == "")
                            {
                                // An empty score string only triggers a message. Loading
                                // continues, and every point of the group then gets an empty label
                                // text.
                                System.Windows.Forms.MessageBox.Show("分数数据格式有误");
                            }
                        }
                        else if (used_x == DEF_OCR)
                        {
                            spz = "OMR同步头";
                        }
                        else if (used_x == DefOmrType.TYPE_CHECK)
                        {
                            spz = "OMR检测点";
                        }
                        else if (used_x == DefOmrType.TYPE_OBJ)
                        {
                            spz = "OMR";
                        }
                        else if (used_x == DefOmrType.TYPE_SND)
                        {
                            spz = "OMR关键字";
                        }
                        else
                        {
                            spz = "OMR其他";
                        }

                        while (((blockid = LoadDll.GetNextOmrPointId((ushort)omrid, j2)) > 0))
                        {
                            // GetBlockPos runs after GetOmrPointInfo and overwrites left and top.
                            // The position used is therefore the block position, and only cx is
                            // kept from the point info.
                            type_value = LoadDll.GetOmrPointInfo((ushort)blockid, ref left, ref top, ref cx);
                            LoadDll.GetBlockPos((ushort)blockid, ref left, ref top, ref right, ref bottom);
                            skx = cx.ToString();

                            if (used_x == DefOmrType.TYPE_SCORE_ZGTDMZK)
                            {
                                // The point at position ec2 takes the matching piece of the split
                                // score string. For "1|2|3", the fourth point finds only 3 pieces
                                // and gets an empty label.
                                string scpoint = zsb.ToString();
                                char[] chars = { '|' };
                                string[] scopes = scpoint.Split(chars);
                                if (scopes.Length < ec2 + 1)
                                {
                                    skx = "";
                                }
                                else
                                {
                                    skx = scopes[ec2];
                                }
                            }

                            // Sync-head and check-point labels carry no text.
                            if (used_x == DEF_OCR || used_x == DefOmrType.TYPE_CHECK)
                            {
                                skx = "";
                            }

                            // A window's objective-question node is created once, on the first
                            // point of an objective group, under the side node. It is named from
                            // sheet, side and "客观题", e.g. "第1张A面客观题".
                            if (frm.OmrNode == null && used_x == DefOmrType.TYPE_OBJ)
                            {
                                System.Windows.Forms.TreeNode posnode = GlobalX.GetFaceNodeByForm(frm);
                                string posnn = posnode.Parent.Text + posnode.Text + "客观题";
                                frm.OmrNode = posnode.Nodes.Add(posnn);
                                GlobalX.AddNodeInfo(frm, "客观题", (byte)pageid, frm.OmrNode, DefNodeData.NODE_OMR, null);
                                frm.mainform.treeView1.ExpandAll();
                            }

                            // The keyword node is likewise created once per window, on the first
                            // keyword point.
                            if (frm.KeyNode == null && used_x == DefOmrType.TYPE_SND)
                            {
                                System.Windows.Forms.TreeNode posnode = GlobalX.GetFaceNodeByForm(frm);
                                string posnn = "OMR关键字";
                                frm.KeyNode = posnode.Nodes.Add(posnn);
                                GlobalX.AddNodeInfo(frm, "OMR关键字", (byte)pageid, frm.KeyNode, DefNodeData.NODE_OMR, null);
                                frm.mainform.treeView1.ExpandAll();
                            }

                            // OMR labels are scaled by frm.rate and placed from the bottom-up
                            // block position. With rate 1, height 1000, top 200 and bottom 300,
                            // the label sits at y 700 with height 100.
                            System.Windows.Forms.Label blockBtn = CreateOmrBtnM(
                                (ushort)blockid,
                                (int)(left * frm.rate),
                                (int)((frm.pictureBox1.Height - bottom) * frm.rate),
                                (int)((right - left) * frm.rate),
                                (int)((bottom - top) * frm.rate),
                                skx,
                                spz,
                                frm,
                                seltype);

                            // OmrBtn is set to the first point label of each group. After the loop
                            // it holds the first label of the last group that has points.
                            if (j2 == 0)
                            {
                                OmrBtn = blockBtn;
                            }
                            ec2 = ec2 + 1;
                            j2 = j2 + 1;
                        }

                        // The group's tree entry is added only after all of its point labels have
                        // been created.
                        AddOmrTypeToTree(used_x, (byte)pageid, (ushort)omrid, frm, seltype);
                        ec = ec + 1;
                        er_counter++;
                    }

                    // OCR处理
                    ec = 0;
                    // er_counter is set back so OCR nodes start at "OCR01". The D2 format pads to
                    // two digits, and 100 prints as "100".
                    er_counter = 1;
                    while (((codeid = LoadDll.GetNextOcrId((byte)pageid, ec)) > 0))
                    {
                        LoadDll.GetOcrInfoA((ushort)codeid, ref regcnt, ref used, ref score);
                        LoadDll.GetBlockPos((ushort)codeid, ref left, ref top, ref right, ref bottom);
                        frm = (BasePicFrm)GlobalX.GetFormByPageid((byte)pageid);
                        // Positions are flipped against the picture-box height. With height 1000,
                        // top 200 and bottom 300, top becomes 800 and bottom 700, so the label
                        // starts at y 700 and is 100 high. Unlike OMR labels, these labels are not
                        // scaled by frm.rate.
                        top = frm.pictureBox1.Height - top;
                        bottom = frm.pictureBox1.Height - bottom;
                        spages = string.Format("OCR{0:D2}", er_counter);
                        root_node = treeView1.SelectedNode.Nodes.Add(spages);

                        // The score value is shown as a child node only when used is 1.
                        if (used == 1)
                        {
                            // When used is not 1, the OCR node is added without a score child.
                            root_node.Nodes.Add(score.ToString());
                        }

                        System.Windows.Forms.Label ocrBtn = frm.CreateNewBtn((ushort)codeid, left, bottom, right - left, top - bottom, "OCR", frm, 0);
                        GlobalX.AddNodeInfo(frm, "", (byte)pageid, root_node, DefNodeData.NODE_OMR, ocrBtn);
                        treeView1.ExpandAll();
                        ec = ec + 1;
                        er_counter++;
                        treeView1.ExpandAll();
                    }

                    // 文本区域处理
                    ec = 0;
                    er_counter = 1;
                    // txtkind selects the kind of text area. Only kinds 0 and 1 carry a running number.
                    // A value above 5 leaves spages holding the previous node's text and creates a
                    // node with no label.
                    while (((txtid = LoadDll.GetNextTxtId((byte)pageid, ec)) > 0))
                    {
                        // outid is the output area number, txtkind the area kind and selectid an
                        // id used differently per kind.
                        LoadDll.GetTxtInfoById((ushort)txtid, ref outid, ref txtkind, ref selectid);
                        LoadDll.GetBlockPos((ushort)txtid, ref left, ref top, ref right, ref bottom);
                        frm = (BasePicFrm)GlobalX.GetFormByPageid((byte)pageid);
                        top = frm.pictureBox1.Height - top;
                        bottom = frm.pictureBox1.Height - bottom;

                        // er_counter also rises for kinds 2 to 5, so numbering is shared across
                        // kinds. A header area followed by a main area names the main area
                        // "主观题区域02".
                        if (txtkind == 0)
                        {
                            spages = string.Format("主观题区域{0:D2}", er_counter);
                        }
                        else if (txtkind == 1)
                        {
                            spages = string.Format("扩展主观题区域{0:D2}", er_counter);
                        }
                        else if (txtkind == 2)
                        {
                            spages = string.Format("卷首区");
                        }
                        else if (txtkind == 3)
                        {
                            spages = string.Format("二次识别区");
                        }
                        else if (txtkind == 4)
                        {
                            spages = string.Format("答题卡标题");
                        }
                        else if (txtkind == 5)
                        {
                            spages = string.Format("答题卡页脚");
                        }

                        root_node = treeView1.SelectedNode.Nodes.Add(spages);

                        // A main area gets two children, its output number and its full mark. Its
                        // label text contains "主观题", which treeView1_MouseDown uses to hide such
                        // labels and to show the selected one.
                        if (txtkind == 0)
                        {
                            spages = string.Format("输出区域号{0:D2}", outid);
                            root_node.Nodes.Add(spages);
                            // For a main written-answer area, selectid is treated as an OCR id, and its
                            // score value is shown and stored as the full mark.
                            LoadDll.GetOcrInfoA(selectid, ref regcnt, ref used, ref score);
                            spages = string.Format("满分{0}", score);
                            root_node.Nodes.Add(spages);
                            er_counter++;
                            spages = string.Format("主观题----输出区域号{0}", outid);
                            System.Windows.Forms.Label ocrBtn = frm.CreateNewBtn((ushort)txtid, left, bottom, right - left, top - bottom, spages, frm, 0);
                            GlobalX.AddNodeInfo(frm, "", (byte)pageid, root_node, DefNodeData.NODE_OMR, ocrBtn);
                            // The main area is entered in the selection table with its output
                            // number as the name, the full mark, and a flag of 0.
                            GlobalX.AddSelItemA((ushort)txtid, outid.ToString(), score, 0, 0);
                        }
                        else if (txtkind == 1)
                        {
                            spages = string.Format("输出区域号{0:D2}", outid);
                            root_node.Nodes.Add(spages);
                            er_counter++;
                            spages = string.Format("主观题----输出区域号{0}", outid);
                            System.Windows.Forms.Label ocrBtn = frm.CreateNewBtn((ushort)txtid, left, bottom, right - left, top - bottom, spages, frm, 0);
                            GlobalX.AddNodeInfo(frm, "", (byte)pageid, root_node, DefNodeData.NODE_OMR, ocrBtn);
                            // Extended areas pass a flag of 1 and selectid to the selection table in
                            // place of a full mark.
                            GlobalX.AddSelItemA((ushort)txtid, outid.ToString(), 0, 1, selectid);
                        }
                        else if (txtkind == 2)
                        {
                            // Kinds 2 to 5 share one pattern: one child node with the kind text, a
                            // label with the same text, and a selection entry named by that text
                            // with flag 1 and selectid.
                            spages = string.Format("卷首区");
                            root_node.Nodes.Add(spages);
                            er_counter++;
                            spages = string.Format("卷首区");
                            System.Windows.Forms.Label ocrBtn = frm.CreateNewBtn((ushort)txtid, left, bottom, right - left, top - bottom, spages, frm, 0);
                            GlobalX.AddNodeInfo(frm, "", (byte)pageid, root_node, DefNodeData.NODE_OMR, ocrBtn);
                            GlobalX.AddSelItemA((ushort)txtid, spages, 0, 1, selectid);
                        }
                        else if (txtkind == 3)
                        {
                            spages = string.Format("二次识别区");
                            root_node.Nodes.Add(spages);
                            er_counter++;
                            spages = string.Format("二次识别区");
                            System.Windows.Forms.Label ocrBtn = frm.CreateNewBtn((ushort)txtid, left, bottom, right - left, top - bottom, spages, frm, 0);
                            GlobalX.AddNodeInfo(frm, "", (byte)pageid, root_node, DefNodeData.NODE_OMR, ocrBtn);
                            GlobalX.AddSelItemA((ushort)txtid, spages, 0, 1, selectid);
                        }
                        else if (txtkind == 4)
                        {
                            spages = string.Format("答题卡标题");
                            root_node.Nodes.Add(spages);
                            er_counter++;
                            spages = string.Format("答题卡标题");
                            System.Windows.Forms.Label ocrBtn = frm.CreateNewBtn((ushort)txtid, left, bottom, right - left, top - bottom, spages, frm, 0);
                            GlobalX.AddNodeInfo(frm, "", (byte)pageid, root_node, DefNodeData.NODE_OMR, ocrBtn);
                            GlobalX.AddSelItemA((ushort)txtid, spages, 0, 1, selectid);
                        }
                        else if (txtkind == 5)
                        {
                            spages = string.Format("答题卡页脚");
                            root_node.Nodes.Add(spages);
                            er_counter++;
                            spages = string.Format("答题卡页脚");
                            System.Windows.Forms.Label ocrBtn = frm.CreateNewBtn((ushort)txtid, left, bottom, right - left, top - bottom, spages, frm, 0);
                            GlobalX.AddNodeInfo(frm, "", (byte)pageid, root_node, DefNodeData.NODE_OMR, ocrBtn);
                            GlobalX.AddSelItemA((ushort)txtid, spages, 0, 1, selectid);
                        }

                        // ec advances for every text area, whatever its kind, so the list walk
                        // always moves on.
                        treeView1.ExpandAll();
                        ec = ec + 1;
                    }

                    // 同步点处理
                    ec = 0;
                    er_counter = 1;
                    synm_counter = 1;
                    // Mark points come next. Each one's outline is drawn on the image, and each
                    // gets a label and a node.
                    while (((synid = LoadDll.GetNextSynId((byte)pageid, ec)) > 0))
                    {
                        int beitem = 0;
                        LoadDll.GetSynInfo((ushort)synid, ref beitem);
                        LoadDll.GetBlockPos((ushort)synid, ref left, ref top, ref right, ref bottom);
                        frm = (BasePicFrm)GlobalX.GetFormByPageid((byte)pageid);
                        top = frm.pictureBox1.Height - top;
                        bottom = frm.pictureBox1.Height - bottom;
                        // The outline is drawn directly on the picture box through CreateGraphics,
                        // outside its Paint handling, so a later repaint such as the Refresh in
                        // treeView1_MouseDown clears it. The pen and graphics are disposed after
                        // drawing.
                        System.Drawing.Graphics g = frm.pictureBox1.CreateGraphics();
                        System.Drawing.Pen p = new System.Drawing.Pen(System.Drawing.Color.Red, 1);
                        System.Drawing.Point po = new System.Drawing.Point(0, 0);
                        System.Drawing.Point pd = new System.Drawing.Point(0, 0);

                        // beitem 1 to 4 each draw a triangle on three corners of the box. 1 leaves
                        // out (right, top), 2 leaves out (left, top), 3 leaves out (right, bottom)
                        // and 4 leaves out (left, bottom). 5 draws the four sides of the
                        // rectangle, and any other value draws nothing.
                        if (beitem == 1)
                        {
                            po.X = left;
                            po.Y = bottom;
                            pd.X = left;
                            pd.Y = top;
                            g.DrawLine(p, po, pd);
                            po.X = right;
                            po.Y = bottom;
                            pd.X = left;
                            pd.Y = top;
                            g.DrawLine(p, po, pd);
                            po.X = left;
                            po.Y = bottom;
                            pd.X = right;
                            pd.Y = bottom;
                            g.DrawLine(p, po, pd);
                        }
                        else if (beitem == 2)
                        {
                            po.X = left;
                            po.Y = bottom;
                            pd.X = right;
                            pd.Y = bottom;
                            g.DrawLine(p, po, pd);
                            po.X = right;
                            po.Y = bottom;
                            pd.X = right;
                            pd.Y = top;
                            g.DrawLine(p, po, pd);
                            po.X = right;
                            po.Y = top;
                            pd.X = left;
                            pd.Y = bottom;
                            g.DrawLine(p, po, pd);
                        }
                        else if (beitem == 3)
                        {
                            po.X = left;
                            po.Y = bottom;
                            pd.X = left;
                            pd.Y = top;
                            g.DrawLine(p, po, pd);
                            po.X = left;
                            po.Y = top;
                            pd.X = right;
                            pd.Y = top;
                            g.DrawLine(p, po, pd);
                            po.X = right;
                            po.Y = top;
                            pd.X = left;
                            pd.Y = bottom;
                            g.DrawLine(p, po, pd);
                        }
                        else if (beitem == 4)
                        {
                            po.X = left;
                            po.Y = top;
                            pd.X = right;
                            pd.Y = top;
                            g.DrawLine(p, po, pd);
                            po.X = right;
                            po.Y = top;
                            pd.X = right;
                            pd.Y = bottom;
                            g.DrawLine(p, po, pd);
                            po.X = right;
                            po.Y = bottom;
                            pd.X = left;
                            pd.Y = top;
                            g.DrawLine(p, po, pd);
                        }
                        else if (beitem == 5)
                        {
                            po.X = left;
                            po.Y = bottom;
                            pd.X = left;
                            pd.Y = top;
                            g.DrawLine(p, po, pd);
                            po.X = left;
                            po.Y = top;
                            pd.X = right;
                            pd.Y = top;
                            g.DrawLine(p, po, pd);
                            po.X = right;
                            po.Y = top;
                            pd.X = right;
                            pd.Y = bottom;
                            g.DrawLine(p, po, pd);
                            po.X = right;
                            po.Y = bottom;
                            pd.X = left;
                            pd.Y = bottom;
                            g.DrawLine(p, po, pd);
                        }
                        p.Dispose();
                        g.Dispose();

                        // A main mark point is numbered by synm_counter as "差异标记点NN", and other
                        // mark points by er_counter as "标记点NN". Both texts contain "标记点", so
                        // treeView1_MouseDown treats both as mark points.
                        if (LoadDll.BeMainSyn((ushort)synid)==1)
                        {
                            spages = string.Format("差异标记点{0:D2}", synm_counter);
                            root_node = treeView1.SelectedNode.Nodes.Add(spages);
                            System.Windows.Forms.Label markBtn = frm.CreateNewBtn((ushort)synid, left, bottom, right - left, top - bottom, "差异标记点", frm, 0);
                            GlobalX.AddNodeInfo(frm, "差异标记点", (byte)pageid, root_node, DefNodeData.NODE_OMR, markBtn);
                            treeView1.ExpandAll();
                            ec = ec + 1;
                            synm_counter++;
                        }
                        else
                        {
                            spages = string.Format("标记点{0:D2}", er_counter);
                            root_node = treeView1.SelectedNode.Nodes.Add(spages);
                            System.Windows.Forms.Label markBtn = frm.CreateNewBtn((ushort)synid, left, bottom, right - left, top - bottom, "标记点", frm, 0);
                            GlobalX.AddNodeInfo(frm, "标记点", (byte)pageid, root_node, DefNodeData.NODE_OMR, markBtn);
                            treeView1.ExpandAll();
                            ec = ec + 1;
                            er_counter = er_counter + 1;
                        }
                    }

                    // 条码处理
                    ec = 0;
                    er_counter = 1;
                    // Barcode nodes are numbered "条码01" and onward. Only code_index is used from
                    // GetCodeInfo.
                    while (((codeid = LoadDll.GetNextCodeId((byte)pageid, ec)) > 0))
                    {
                        byte code_attrib = 0, code_index = 0, code_len = 0, ak_value = 0;
                        LoadDll.GetCodeInfo((ushort)codeid, ref code_attrib, ref code_index, ref code_len, ref ak_value);
                        LoadDll.GetBlockPos((ushort)codeid, ref left, ref top, ref right, ref bottom);
                        frm = (BasePicFrm)GlobalX.GetFormByPageid((byte)pageid);
                        top = frm.pictureBox1.Height - top;
                        bottom = frm.pictureBox1.Height - bottom;
                        spages = string.Format("条码{0:D2}", er_counter);
                        root_node = treeView1.SelectedNode.Nodes.Add(spages);

                        // code_index 1 to 3 add a child describing what the barcode holds. Any
                        // other value adds none.
                        if (code_index == 1)
                        {
                            spages = string.Format("***关键字***");
                            root_node.Nodes.Add(spages);
                        }
                        else if (code_index == 2)
                        {
                            spages = string.Format("*关键字+页码*");
                            root_node.Nodes.Add(spages);
                        }
                        else if (code_index == 3)
                        {
                            spages = string.Format("*关键字+科目+页码*");
                            root_node.Nodes.Add(spages);
                        }

                        System.Windows.Forms.Label blockBtn = frm.CreateNewBtn((ushort)codeid, left, bottom, right - left, top - bottom, "条码", frm, 0);
                        GlobalX.AddNodeInfo(frm, "", (byte)pageid, root_node, DefNodeData.NODE_OMR, blockBtn);
                        treeView1.ExpandAll();
                        ec = ec + 1;
                        er_counter++;
                        treeView1.ExpandAll();
                    }

                    // 8字码处理
                    ec = 0;
                    er_counter = 1;
                    // 8-digit code regions get the node text "二维码NN" and the label text "8字码".
                    // regcnt is read but not shown.
                    while (((codeid = LoadDll.GetNextCode8Id((byte)pageid, ec)) > 0))
                    {
                        LoadDll.GetCode8Info((ushort)codeid, ref regcnt);
                        LoadDll.GetBlockPos((ushort)codeid, ref left, ref top, ref right, ref bottom);
                        frm = (BasePicFrm)GlobalX.GetFormByPageid((byte)pageid);
                        top = frm.pictureBox1.Height - top;
                        bottom = frm.pictureBox1.Height - bottom;
                        spages = string.Format("二维码{0:D2}", er_counter);
                        root_node = treeView1.SelectedNode.Nodes.Add(spages);
                        System.Windows.Forms.Label blockBtn = frm.CreateNewBtn((ushort)codeid, left, bottom, right - left, top - bottom, "8字码", frm, 0);
                        GlobalX.AddNodeInfo(frm, "", (byte)pageid, root_node, DefNodeData.NODE_OMR, blockBtn);
                        treeView1.ExpandAll();
                        ec = ec + 1;
                        er_counter++;
                    }

                    // DragCtrl is set up once per page, after every region label of that page
                    // exists.
                    frm = (BasePicFrm)GlobalX.GetFormByPageid((byte)pageid);
                    frm.DragCtrl.initProperty(frm.pictureBox1);
                    pc = pc + 1;
                }
                sc = sc + 1;
            }
        }

        private void panel1_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
        }

        /// <summary>
        /// The cast accepts null, so nothing happens when no child window is active. An active
        /// child that is not a BasePicFrm makes the cast throw. BaseFrm keeps the last window acted
        /// on.
        /// </summary>
        private void toolStripButton1_Click(object sender, System.EventArgs e)
        {
            BaseFrm = (BasePicFrm)ActiveMdiChild;
            if (BaseFrm != null)
            {
                BaseFrm.ImageZoomLarge();
            }
        }

        private void toolStripButton2_Click(object sender, System.EventArgs e)
        {
            BaseFrm = (BasePicFrm)ActiveMdiChild;
            if (BaseFrm != null)
            {
                BaseFrm.ImageZoomSmart();
            }
        }

        /// <summary>
        /// Tree levels are 0 sub-file, 1 sheet, 2 side, 3 region and 4 region child. A right click
        /// picks a context menu from the level and node text; a left click resets label highlights
        /// and then acts on the clicked node.
        /// </summary>
        private void treeView1_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (ActiveMdiChild != null)
            {
                // Refreshing the active window also clears anything drawn on it directly, such as
                // the mark-point outlines drawn while loading.
                ActiveMdiChild.Refresh();
            }

            // 右键菜单处理
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                System.Drawing.Point loc = new System.Drawing.Point(e.X, e.Y);
                System.Windows.Forms.TreeNode selNode = treeView1.GetNodeAt(loc);
                // The menu is cleared first, so a click on empty space or at level 0 leaves no
                // context menu.
                treeView1.ContextMenuStrip = null;

                if (selNode != null)
                {
                    treeView1.SelectedNode = selNode;
                    switch (treeView1.SelectedNode.Level)
                    {
                        case 0:
                            break;
                        case 1:
                            treeView1.ContextMenuStrip = contextMenuStrip_page;
                            break;
                        case 2:
                            treeView1.ContextMenuStrip = contextMenuStrip_Face;
                            break;
                        case 3:
                            // A region node whose text contains none of these words gets the block
                            // menu, for example "OCR01". Any match gives the logic menu, for
                            // example "标记点01" or "OMR关键字".
                            if (treeView1.SelectedNode.Text.IndexOf("客观题") < 0 &&
                                treeView1.SelectedNode.Text.IndexOf("选做题") < 0 &&
                                treeView1.SelectedNode.Text.IndexOf("缺考") < 0 &&
                                treeView1.SelectedNode.Text.IndexOf("关键字") < 0 &&
                                treeView1.SelectedNode.Text.IndexOf("座号") < 0 &&
                                treeView1.SelectedNode.Text.IndexOf("违纪") < 0 &&
                                treeView1.SelectedNode.Text.IndexOf("标记点") < 0 &&
                                treeView1.SelectedNode.Text.IndexOf("分数") < 0 &&
                                treeView1.SelectedNode.Text.IndexOf("科目") < 0 &&
                                treeView1.SelectedNode.Text.IndexOf("试卷类型") < 0 &&
                                treeView1.SelectedNode.Text.IndexOf("打分") < 0 &&
                                treeView1.SelectedNode.Text.IndexOf("同步头") < 0 &&
                                treeView1.SelectedNode.Text.IndexOf("检测点") < 0)
                            {
                                treeView1.ContextMenuStrip = contextMenuStrip_Block;
                            }
                            else
                            {
                                treeView1.ContextMenuStrip = contextMenuStrip_Logic;
                            }
                            break;
                        case 4:
                            // Level-4 children get a menu only when their text contains "客观题" or
                            // "关键字". Others get none.
                            if (treeView1.SelectedNode.Text.IndexOf("客观题") >= 0 || treeView1.SelectedNode.Text.IndexOf("关键字") >= 0)
                            {
                                treeView1.ContextMenuStrip = contextMenuStrip_Omr;
                            }
                            break;
                    }
                }
            }

            // 左键点击处理
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                System.Drawing.Point loc2 = new System.Drawing.Point(e.X, e.Y);
                System.Windows.Forms.TreeNode selNode2 = treeView1.GetNodeAt(loc2);
                // On each left click every OMR label is recolored by its seltype and unmarked, and
                // every label whose text contains "主观题" is hidden. At most the one chosen below is
                // visible again afterwards.
                treeView1.ContextMenuStrip = null;

                // 重置按钮背景色
                for (int i = 0; i < BasePicFrm.btnmanage.Length; i++)
                {
                    if (BasePicFrm.btnmanage[i].btn != null && BasePicFrm.btnmanage[i].BtnName.IndexOf("OMR") >= 0)
                    {
                        if (BasePicFrm.btnmanage[i].seltype == 0)
                        {
                            BasePicFrm.btnmanage[i].btn.BackColor = System.Drawing.Color.YellowGreen;
                        }
                        else
                        {
                            BasePicFrm.btnmanage[i].btn.BackColor = System.Drawing.Color.Teal;
                        }
                        BasePicFrm.btnmanage[i].mark = false;
                    }
                    if (BasePicFrm.btnmanage[i].btn != null && BasePicFrm.btnmanage[i].btn.Text.IndexOf("主观题") >= 0)
                    {
                        BasePicFrm.btnmanage[i].btn.Visible = false;
                        BasePicFrm.btnmanage[i].mark = false;
                    }
                }

                if (selNode2 != null)
                {
                    treeView1.SelectedNode = selNode2;
                    switch (treeView1.SelectedNode.Level)
                    {
                        case 0:
                        case 1:
                            break;
                        case 2:
                            // The side node's lookup key is the parent text plus its own text,
                            // e.g. "第2张" + "A面". The first NTF entry with that name is activated,
                            // and the method returns.
                            string nostr = treeView1.SelectedNode.Parent.Text + treeView1.SelectedNode.Text;
                            for (int i = 0; i < NTF.Length; i++)
                            {
                                if (NTF[i].nodename.Equals(nostr))
                                {
                                    NTF[i].frm.Activate();
                                    return;
                                }
                            }
                            break;
                        case 3:
                            // Mark-point nodes do not activate their window. Every other region
                            // node does.
                            System.Windows.Forms.Form frm = GlobalX.GetFormByNode(treeView1.SelectedNode);
                            if (treeView1.SelectedNode.Text.IndexOf("标记点") < 0)
                            {
                                frm.Activate();
                            }

                            if (treeView1.SelectedNode.Text.IndexOf("标记点") >= 0)
                            {
                                System.Windows.Forms.Label ptbtn = GlobalX.GetBlockBtnByNode(treeView1.SelectedNode);
                                ushort blockId = GlobalX.GetBlockidByBtn(ptbtn);
                                // The clicked label gives the block id that MarkSingleSyn needs.
                                MarkSingleSyn((BasePicFrm)frm, blockId);
                            }
                            else if (treeView1.SelectedNode.Text.IndexOf("主观题") >= 0)
                            {
                                // The selected main area's label, hidden by the reset above, is
                                // shown, raised and drawn in red. It then falls through to the
                                // focus step below.
                                System.Windows.Forms.Label ptbtn = GlobalX.GetBlockBtnByNode(treeView1.SelectedNode);
                                ptbtn.Visible = true;
                                ptbtn.BringToFront();
                                ptbtn.ForeColor = System.Drawing.Color.Red;
                            }
                            else if (treeView1.SelectedNode.Text.IndexOf("OCR") >= 0)
                            {
                                System.Windows.Forms.Label ptbtn = GlobalX.GetBlockBtnByNode(treeView1.SelectedNode);
                                ptbtn.BringToFront();
                            }
                            else if (treeView1.SelectedNode.Text.IndexOf("选做题") >= 0 ||
                                     treeView1.SelectedNode.Text.IndexOf("缺考") >= 0 ||
                                     treeView1.SelectedNode.Text.IndexOf("座号") >= 0 ||
                                     treeView1.SelectedNode.Text.IndexOf("科目") >= 0 ||
                                     treeView1.SelectedNode.Text.IndexOf("试卷类型") >= 0 ||
                                     treeView1.SelectedNode.Text.IndexOf("OMR打分") >= 0 ||
                                     treeView1.SelectedNode.Text.IndexOf("OMR同步头") >= 0 ||
                                     treeView1.SelectedNode.Text.IndexOf("OMR检测点") >= 0 ||
                                     treeView1.SelectedNode.Text.IndexOf("违纪") >= 0)
                            {
                                // For logic groups the clicked label leads to its OMR group, and
                                // every point label of that group is collected into a fresh
                                // checkedbtn list, replacing the previous selection. The return
                                // skips the focus step.
                                System.Windows.Forms.Label ptbtn = GlobalX.GetBlockBtnByNode(treeView1.SelectedNode);
                                ushort blockId = GlobalX.GetBlockidByBtn(ptbtn);
                                ushort omrid = (ushort)LoadDll.GetOmrinfoByOmrPoint(blockId);
                                int ec1 = 0, ec2 = 0;
                                BasePicFrm.checkedbtn = new System.Collections.ArrayList();
                                while (((ec2 = LoadDll.GetNextOmrPointId(omrid, ec1)) > 0))
                                {
                                    ptbtn = GlobalX.GetBtnByBlockid((ushort)ec2);
                                    BasePicFrm.addBtnToChecked(ptbtn);
                                    ec1 = ec1 + 1;
                                }
                                return;
                            }

                            System.Windows.Forms.Label parbtn = GlobalX.GetBlockBtnByNode(treeView1.SelectedNode);
                            // Remaining nodes focus their label only when one exists and has a
                            // width other than zero.
                            if (parbtn != null && parbtn.Width != 0)
                            {
                                parbtn.Focus();
                            }
                            break;
                        case 4:
                            // A region child works through its parent's window. The two keyword
                            // branches collect the whole OMR group, as at level 3.
                            System.Windows.Forms.Form frm2 = GlobalX.GetFormByNode(treeView1.SelectedNode.Parent);
                            frm2.Activate();
                            if (treeView1.SelectedNode.Text.IndexOf("客观题") >= 0)
                            {
                                System.Windows.Forms.Label ptbtn = GlobalX.GetBlockBtnByNode(treeView1.SelectedNode);
                                ushort blockId = GlobalX.GetBlockidByBtn(ptbtn);
                                ushort omrid = (ushort)LoadDll.GetOmrinfoByOmrPoint(blockId);
                                int ec1 = 0, ec2 = 0;
                                BasePicFrm.checkedbtn = new System.Collections.ArrayList();
                                while (((ec2 = LoadDll.GetNextOmrPointId(omrid, ec1)) > 0))
                                {
                                    ptbtn = GlobalX.GetBtnByBlockid((ushort)ec2);
                                    BasePicFrm.addBtnToChecked(ptbtn);
                                    ec1 = ec1 + 1;
                                }
                            }
                            else if (treeView1.SelectedNode.Text.IndexOf("关键字") >= 0)
                            {
                                System.Windows.Forms.Label ptbtn = GlobalX.GetBlockBtnByNode(treeView1.SelectedNode);
                                ushort blockId = GlobalX.GetBlockidByBtn(ptbtn);
                                ushort omrid = (ushort)LoadDll.GetOmrinfoByOmrPoint(blockId);
                                int ec1 = 0, ec2 = 0;
                                BasePicFrm.checkedbtn = new System.Collections.ArrayList();
                                while (((ec2 = LoadDll.GetNextOmrPointId(omrid, ec1)) > 0))
                                {
                                    ptbtn = GlobalX.GetBtnByBlockid((ushort)ec2);
                                    BasePicFrm.addBtnToChecked(ptbtn);
                                    ec1 = ec1 + 1;
                                }
                            }
                            else
                            {
                                // Any other child, such as "输出区域号01" under a main area, focuses
                                // the label of its parent region.
                                System.Windows.Forms.Label parentBtn = GlobalX.GetBlockBtnByNode(treeView1.SelectedNode.Parent);
                                parentBtn.Focus();
                            }
                            break;
                    }
                }
            }
        }
    }
}

/*
 * Loads a binary format ("sub") file and rebuilds the editor from it: each subject becomes a tree
 * root, each page image is written to a temporary JPEG and shown in a docked BasePicFrm, and every
 * region type on that page is rebuilt. The region types are OMR groups, OCR areas, subjective
 * areas, sync marks, barcodes and 8-codes, each getting an on-image button and a tree node. All
 * data comes from LoadDll's loaded state through ordinal-based "GetNext…Id" enumerators, and nodes
 * and forms are registered in GlobalX so later lookups by page id or node work. A timer tick
 * drives startup: depending on getpara's mode it opens an existing sub file, or builds one from
 * answer-card or XML data, saves it, and reopens it. The remaining handlers cover window buttons,
 * tooltips, a server copy command, a Ctrl+P parameter dialog and disposal.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Security.Cryptography;
using Newtonsoft.Json;
using HTTPScan;

namespace FormatDef
{
    public partial class mainFrm : Form
    {
        /// <summary>
        /// Rebuilds the whole UI from sfilename; every region loop below depends on the per-page
        /// BasePicFrm and the selected face node created first for that page.
        /// </summary>
        private void opensubfile222(string sfilename)
        {
            int ireti = 0;

            // Loading is refused while any NTF slot still holds a form or a node name, so a
            // previously opened format must be closed first.
            for (int i = 0; i < NTF.Length; i++)
            {
                if (NTF[i].frm != null || NTF[i].nodename != "")
                {
                    MessageBox.Show("请先关闭当前格式文件!", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
            }

            //读取sub文件
            GlobalX.InitNTF();
            // The global node, bitmap, button and selection tables are reset before reading,
            // because the loops below only append to them.
            GlobalX.InitBmpBuffM();
            //初始化选中框
            GlobalX.InitManageBtn();
            GlobalX.InitSelManage();
            // iOmrIndex and iTxtIndex serve as 1-based display counters for node names; each
            // region loop resets its own counter.
            int iOmrIndex = 1;
            int iTxtIndex = 1;
            string sfilepath = "";

            int iSubId = 0;
            int iPageId = 0;
            int iCurSubId = 0;
            int ipagecnt = 0;
            int iomrcnt = 0;
            int j, z, n, y;
            int k = 0;
            // m, l, h and x are shared scratch outputs of GetBlockPos: m and h are the left and
            // right edges, and x and l are the vertical edges measured from the bottom, which is
            // why they are flipped against the picture height below.
            int m = 0;
            int h = 0;
            int x = 0;
            int l = 0;
            int ocrid = 0;
            int txtid = 0;
            int synid = 0;
            int synflag = 0;
            char cRegion = '\0';
            int selType = 0;
            byte byRegionIndex = 0;
            byte byTxtType = 0;
            byte codeflag = 0;
            byte regcnt = 0;
            byte used = 0;
            byte tmpint1 = 0;
            byte tmpint2 = 0;
            byte pageNo = 0;
            byte page = 0;
            byte usedByOmrinfoId = 0;

            ushort selectid = 0;
            TreeNode tempNode = null;

            TreeNode singlenode = null;
            BasePicFrm formtmp;
            StringBuilder ss = new StringBuilder();
            StringBuilder sp = new StringBuilder();

            string type = null;

            sfilepath = sfilename;
            // Every LoadDll query below reads the state filled by this call.
            LoadDll.ReadSubFile(sfilepath);

            // GetNextSubId takes an ordinal (0, 1, 2 …) and returns the subject id, so a result of
            // 0 or less ends the subject loop.
            while ((iCurSubId = LoadDll.GetNextSubId(iSubId)) > 0)
            {
                ipagecnt = LoadDll.GetSubSheetCnt((byte)iCurSubId);
                // GetSubKm writes the subject code into ss and the name into sp; the root node
                // text is code + "_" + name.
                ireti = LoadDll.GetSubKm((byte)iCurSubId, ss, sp);
                newFormat.kmdm = ss.ToString();
                newFormat.kmmc = sp.ToString();
                TreeNode nk = this.treeView1.Nodes.Add(newFormat.kmdm + "_" + newFormat.kmmc);
                treeView1.ExpandAll();
                // Page ordinal k starts again at 0 for each subject.
                k = 0;
                while ((iPageId = LoadDll.GetNextPageId((byte)iCurSubId, k)) > 0)
                {
                    // ImgBuf is one shared buffer, zeroed before each page; GetImgByPageId returns
                    // the image byte length, and a value above 0 means the page has an image.
                    LoadDll.memset(LoadDll.ImgBuf, 0, LoadDll.ImgBuf.Length);
                    ireti = LoadDll.GetImgByPageId((byte)iPageId, LoadDll.ImgBuf);
                    if (ireti > 0)
                    {
                        // The image goes to a per-page file under the startup folder, e.g. page id
                        // 3 gives "\tmpjpg3.jpg"; sfilepath is reused afterwards as a scratch
                        // string for node texts.
                        sfilepath = string.Format("\\tmpjpg{0}.jpg", iPageId);
                        if (File.Exists(System.Windows.Forms.Application.StartupPath + sfilepath))
                        {
                            try
                            {
                                File.Delete(System.Windows.Forms.Application.StartupPath + sfilepath);
                            }
                            catch (IOException exp)
                            {
                                // If an old temp image cannot be deleted, the message is shown,
                                // toolStripMenuItem1_Click_1 runs, and loading stops without
                                // reading any further pages or subjects.
                                string s = string.Format(exp.Message + "请先删除此文件!");
                                System.Windows.Forms.MessageBox.Show(s);
                                toolStripMenuItem1_Click_1(null, null);
                                return;
                            }
                        }
                        // Only the first ireti bytes of the buffer are written.
                        LoadDll.Save_File(System.Windows.Forms.Application.StartupPath + sfilepath, LoadDll.ImgBuf, ireti);
                        // Registering the path under the page id lets GlobalX map the page back to
                        // its image file.
                        GlobalX.AddBmpBuff((byte)iPageId, System.Windows.Forms.Application.StartupPath + sfilepath);
                        //显示
                        BasePicFrm frm = new BasePicFrm(this);
                        frm.MdiParent = this;
                        frm.Show(this.dockPanel1);

                        // Image.FromFile keeps the file locked while the image is alive, so the
                        // same tmpjpg file stays in use while this form shows it.
                        Image m_img = Image.FromFile(System.Windows.Forms.Application.StartupPath + sfilepath);

                        frm.pictureBox1.Width = m_img.Width;
                        frm.pictureBox1.Height = m_img.Height;
                        frm.pictureBox1.Image = m_img;
                        frm.panel1.Controls.Add(frm.pictureBox1);
                        frm.panel1.AutoScroll = true;
                        // The source image and its height and width are kept on the form; the
                        // timer's mode 5 later reads g_srcH and g_srcW from page 1.
                        frm.g_srcImg = m_img;
                        frm.g_srcH = frm.pictureBox1.Image.Height;
                        frm.g_srcW = frm.pictureBox1.Image.Width;

                        LoadDll.GetPageInfoByPageId((byte)iPageId, ref pageNo, ref page);
                        int W, H, dpi;
                        W = 0;
                        H = 0;
                        dpi = 0;
                        // Only dpi is kept, and newFormat.dpi is overwritten per page, so after
                        // loading it holds the last page's value.
                        LoadDll.GetPageWH((byte)iPageId, ref W, ref H, ref dpi);
                        newFormat.dpi = dpi;

                        sfilepath = System.String.Format("第{0}张", pageNo);
                        // Sheet nodes are found or created by name, e.g. pageNo 2 gives "第2张", so
                        // both faces of one sheet share a single sheet node under the subject.
                        if ((tempNode = GlobalX.GetSheetNodeByNodeName(sfilepath, nk)) == null)
                        {
                            tempNode = nk.Nodes.Add(sfilepath);
                            GlobalX.AddNodeInfo(null, sfilepath, 0, tempNode, NODE_STYLE.STYLE_KM);
                        }


                        // The page byte is cast directly to a character to form the face label.
                        sfilepath = System.String.Format("{0}面", (char)(page));
                        tempNode = tempNode.Nodes.Add(sfilepath);

                        // This selection decides placement: the OCR, subjective, sync-mark and
                        // code loops all add their nodes under treeView1.SelectedNode, that is,
                        // under this face node.
                        treeView1.SelectedNode = tempNode;
                        treeView1.ExpandAll();

                        frm.TabText = string.Format("第{0}张", pageNo) + "---" + sfilepath;

                        // The form is registered under the sheet text plus face text with the page
                        // id, which GetFormByPageid relies on in the loops below.
                        GlobalX.AddNodeInfo(frm, string.Format("第{0}张", pageNo) + sfilepath, (byte)iPageId, tempNode, NODE_STYLE.STYLE_BLOCK);
                    }
                    else
                    {
                        // A page without an image gets no form or nodes, and its regions are not
                        // read; only the page ordinal advances.
                        k++;
                        continue;
                    }

                    j = 0;
                    // OMR groups are enumerated by ordinal j; inside each group the points are
                    // enumerated by ordinal z.
                    while ((iOmrIndex = LoadDll.GetNextOmrId((byte)iPageId, j)) > 0)
                    {
                        selType = LoadDll.GetOmrSelType((ushort)iOmrIndex);

                        z = 0;
                        formtmp = (BasePicFrm)GlobalX.GetFormByPageid((byte)iPageId);
                        while ((n = LoadDll.GetNextOmrPointId((ushort)iOmrIndex, z)) > 0)
                        {
                            // GetOmrPointInfo also fills m and l, but GetBlockPos overwrites them
                            // at once, so only cRegion from the first call is used, as the button
                            // text.
                            iomrcnt = LoadDll.GetOmrPointInfo((ushort)n, ref m, ref l, ref cRegion);
                            LoadDll.GetBlockPos((ushort)n, ref m, ref l, ref h, ref x);
                            usedByOmrinfoId = (byte)LoadDll.GetUsedByOmrinfoId((ushort)iOmrIndex);

                            sfilepath = cRegion.ToString();
                            // The group's usage id picks the button type text: objective, keyword,
                            // or other.
                            if (usedByOmrinfoId == DefOmrType.TYPE_OBJ)
                            {
                                type = "OMR";
                            }
                            else if (usedByOmrinfoId == DefOmrType.TYPE_SND)
                            {
                                type = "OMR关键字";
                            }
                            else
                            {
                                type = "OMR其他";
                            }
                            // The objective-question node is created once per form, on the first
                            // TYPE_OBJ point; its text joins the sheet and face texts with "客观题",
                            // and later groups reuse it.
                            if (formtmp.OmrNode == null && usedByOmrinfoId == DefOmrType.TYPE_OBJ)
                            {
                                TreeNode fnode = GlobalX.GetFaceNodeByForm(formtmp);

                                string se = fnode.Parent.Text + fnode.Text + "客观题";
                                formtmp.OmrNode = fnode.Nodes.Add(se);
                                GlobalX.AddNodeInfo(formtmp, "客观题", (byte)iPageId, formtmp.OmrNode, DefNodeData.NODE_OMR);
                                formtmp.mainform.treeView1.ExpandAll();
                            }
                            // The keyword node is created lazily the same way, once per form, on
                            // the first TYPE_SND point.
                            if (formtmp.KeyNode == null && usedByOmrinfoId == DefOmrType.TYPE_SND)
                            {
                                TreeNode fnode = GlobalX.GetFaceNodeByForm(formtmp);

                                string se = "OMR关键字";
                                formtmp.KeyNode = fnode.Nodes.Add(se);
                                GlobalX.AddNodeInfo(formtmp, "OMR关键字", (byte)iPageId, formtmp.KeyNode, DefNodeData.NODE_OMR);
                                formtmp.mainform.treeView1.ExpandAll();
                            }

                            // The block is flipped and scaled by formtmp.rate. With height 1000,
                            // rate 1, m=100, l=200, h=150, x=250, this gives left 100, top 750,
                            // width 50 and height 50.
                            Label omrLabel = CreateOmrBtnM((ushort)n, (int)(m * formtmp.rate), (int)(((formtmp.pictureBox1.Height) - x) * formtmp.rate), (int)((h - m) * formtmp.rate), (int)((x - l) * formtmp.rate), sfilepath, type, formtmp, selType);
                            // Only the first point of each group is kept in OmrBtn; each group
                            // overwrites it, so after loading it holds the last group's first
                            // point.
                            if (z == 0)
                            {
                                OmrBtn = omrLabel;
                            }

                            z++;
                        }

                        // The group is added to the tree only after all its point buttons exist.
                        AddOmrTypeToTree(usedByOmrinfoId, (byte)iPageId, (ushort)iOmrIndex, formtmp, selType);
                        j++;
                        iOmrIndex++;
                    }
                    //omr end
                    j = 0;
                    // OCR areas are numbered from 1 per page as "OCR01", "OCR02" ….
                    iOmrIndex = 1;
                    while ((ocrid = LoadDll.GetNextOcrId((byte)iPageId, j)) > 0)
                    {
                        LoadDll.GetOcrInfoA((ushort)ocrid, ref regcnt, ref used, ref tmpint1);
                        LoadDll.GetBlockPos((ushort)ocrid, ref m, ref l, ref h, ref x);
                        formtmp = (BasePicFrm)GlobalX.GetFormByPageid((byte)iPageId);
                        // Here the flip is done on the values themselves and no rate scaling is
                        // applied. With height 1000, l=200 and x=250 become 800 and 750, so the
                        // button top is 750 and its height is l-x = 50.
                        l = formtmp.pictureBox1.Height - l;
                        x = formtmp.pictureBox1.Height - x;
                        sfilepath = string.Format("OCR{0:D2}", iOmrIndex);
                        singlenode = treeView1.SelectedNode.Nodes.Add(sfilepath);
                        // When the OCR area is marked used, its tmpint1 value is shown as a child
                        // node.
                        if (used == 1)
                        {
                            singlenode.Nodes.Add(tmpint1.ToString());
                        }
                        Label m_labtxt = formtmp.CreateNewBtn((ushort)ocrid, m, x, h - m, l - x, "OCR", formtmp, 0);
                        GlobalX.AddNodeInfo(formtmp, "", (byte)iPageId, singlenode, DefNodeData.NODE_OMR, m_labtxt);
                        treeView1.ExpandAll();
                        j++;
                        iOmrIndex++;
                        treeView1.ExpandAll();
                    }

                    j = 0;
                    iTxtIndex = 1;

                    while ((txtid = LoadDll.GetNextTxtId((byte)iPageId, j)) > 0)
                    {
                        LoadDll.GetTxtInfoById((ushort)txtid, ref byRegionIndex, ref byTxtType, ref selectid);
                        LoadDll.GetBlockPos((ushort)txtid, ref m, ref l, ref h, ref x);
                        formtmp = (BasePicFrm)GlobalX.GetFormByPageid((byte)iPageId);
                        l = formtmp.pictureBox1.Height - l;
                        x = formtmp.pictureBox1.Height - x;
                        // Type 0 is a main subjective area and any other value is extended; both
                        // share iTxtIndex, so a main area then an extended one become "主观题区域01"
                        // and "扩展主观题区域02".
                        if (byTxtType == 0)
                        {
                            sfilepath = string.Format("主观题区域{0:D2}", iTxtIndex);
                        }
                        else
                        {
                            sfilepath = string.Format("扩展主观题区域{0:D2}", iTxtIndex);
                        }
                        singlenode = treeView1.SelectedNode.Nodes.Add(sfilepath);
                        if (byTxtType == 0)
                        {
                            sfilepath = string.Format("输出区域号{0:D2}", byRegionIndex);
                            singlenode.Nodes.Add(sfilepath);
                            // For a main subjective area the full score comes from GetOcrInfoA,
                            // queried with selectid as the id. tmpint1 is what is shown and
                            // registered.
                            LoadDll.GetOcrInfoA(selectid, ref regcnt, ref used, ref tmpint1);

                            sfilepath = string.Format("满分{0}", tmpint1);
                            singlenode.Nodes.Add(sfilepath);
                            iTxtIndex++;
                            sfilepath = string.Format("主观题----输出区域号{0}", byRegionIndex);

                            Label m_labtxt = formtmp.CreateNewBtn((ushort)txtid, m, x, h - m, l - x, sfilepath, formtmp, 0);
                            GlobalX.AddNodeInfo(formtmp, "", (byte)iPageId, singlenode, DefNodeData.NODE_OMR, m_labtxt);
                            // The main area is registered in the selection table with its region
                            // index as text and the full score just read.
                            GlobalX.AddSelItemA((ushort)txtid, byRegionIndex.ToString(), tmpint1, 0, 0);
                        }
                        else//扩展主观题
                        {
                            sfilepath = string.Format("输出区域号{0:D2}", byRegionIndex);
                            singlenode.Nodes.Add(sfilepath);

                            iTxtIndex++;
                            sfilepath = string.Format("主观题----输出区域号{0}", byRegionIndex);
                            Label m_labtxt = formtmp.CreateNewBtn((ushort)txtid, m, x, h - m, l - x, sfilepath, formtmp, 0);
                            GlobalX.AddNodeInfo(formtmp, "", (byte)iPageId, singlenode, DefNodeData.NODE_OMR, m_labtxt);
                            // Extended areas register a score of 0, flag 1, and pass selectid
                            // through unchanged.
                            GlobalX.AddSelItemA((ushort)txtid, byRegionIndex.ToString(), 0, 1, selectid);
                        }
                        treeView1.ExpandAll();
                        j++;
                    }

                    //标记点
                    j = 0;
                    iOmrIndex = 1;
                    // Difference marks and ordinary sync marks are numbered independently: iSyn
                    // for the former and iOmrIndex for the latter.
                    int iSyn = 1;
                    while ((synid = LoadDll.GetNextSynId((byte)iPageId, j)) > 0)
                    {
                        // synflag picks the outline drawn in red: values 1 to 4 draw a triangle
                        // and 5 draws the full rectangle; any other value draws nothing.
                        LoadDll.GetSynInfo((ushort)synid, ref synflag);
                        LoadDll.GetBlockPos((ushort)synid, ref m, ref l, ref h, ref x);
                        formtmp = (BasePicFrm)GlobalX.GetFormByPageid((byte)iPageId);
                        l = formtmp.pictureBox1.Height - l;
                        x = formtmp.pictureBox1.Height - x;

                        // The lines are drawn straight onto the picture box through
                        // CreateGraphics, using the flipped edges: m and h as left and right, x as
                        // top and l as bottom.
                        Graphics images = formtmp.pictureBox1.CreateGraphics();
                        Pen dpen = new Pen(Color.Red, 1);
                        Point pt1 = new Point(0, 0);
                        Point pt2 = new Point(0, 0);
                        // Flag 1 draws a triangle with corners at top-left, top-right and
                        // bottom-left.
                        if (synflag == 1)
                        {
                            pt1.X = m;
                            pt1.Y = x;
                            pt2.X = m;
                            pt2.Y = l;
                            images.DrawLine(dpen, pt1, pt2);
                            pt1.X = h;
                            pt1.Y = x;
                            pt2.X = m;
                            pt2.Y = l;
                            images.DrawLine(dpen, pt1, pt2);
                            pt1.X = m;
                            pt1.Y = x;
                            pt2.X = h;
                            pt2.Y = x;
                            images.DrawLine(dpen, pt1, pt2);
                        }
                        else if (synflag == 2)
                        {
                            pt1.X = m;
                            pt1.Y = x;
                            pt2.X = h;
                            pt2.Y = x;
                            images.DrawLine(dpen, pt1, pt2);
                            pt1.X = h;
                            pt1.Y = x;
                            pt2.X = h;
                            pt2.Y = l;
                            images.DrawLine(dpen, pt1, pt2);
                            pt1.X = h;
                            pt1.Y = l;
                            pt2.X = m;
                            pt2.Y = x;
                            images.DrawLine(dpen, pt1, pt2);
                        }
                        else if (synflag == 3)
                        {
                            pt1.X = m;
                            pt1.Y = x;
                            pt2.X = m;
                            pt2.Y = l;
                            images.DrawLine(dpen, pt1, pt2);
                            pt1.X = m;
                            pt1.Y = l;
                            pt2.X = h;
                            pt2.Y = l;
                            images.DrawLine(dpen, pt1, pt2);
                            pt1.X = h;
                            pt1.Y = l;
                            pt2.X = m;
                            pt2.Y = x;
                            images.DrawLine(dpen, pt1, pt2);
                        }
                        else if (synflag == 4)
                        {
                            pt1.X = m;
                            pt1.Y = l;
                            pt2.X = h;
                            pt2.Y = l;
                            images.DrawLine(dpen, pt1, pt2);
                            pt1.X = h;
                            pt1.Y = l;
                            pt2.X = h;
                            pt2.Y = x;
                            images.DrawLine(dpen, pt1, pt2);
                            pt1.X = h;
                            pt1.Y = x;
                            pt2.X = m;
                            pt2.Y = l;
                            images.DrawLine(dpen, pt1, pt2);
                        }
                        else if (synflag == 5)
                        {
                            pt1.X = m;
                            pt1.Y = x;
                            pt2.X = m;
                            pt2.Y = l;
                            images.DrawLine(dpen, pt1, pt2);
                            pt1.X = m;
                            pt1.Y = l;
                            pt2.X = h;
                            pt2.Y = l;
                            images.DrawLine(dpen, pt1, pt2);
                            pt1.X = h;
                            pt1.Y = l;
                            pt2.X = h;
                            pt2.Y = x;
                            images.DrawLine(dpen, pt1, pt2);
                            pt1.X = h;
                            pt1.Y = x;
                            pt2.X = m;
                            pt2.Y = x;
                            images.DrawLine(dpen, pt1, pt2);
                        }
                        // The pen and the Graphics object are released on every mark, since a new
                        // pair is created each iteration.
                        dpen.Dispose();
                        images.Dispose();

                        // A result of 1 from BeMainSyn makes this a difference mark ("差异标记点NN");
                        // otherwise it is an ordinary mark ("标记点NN"). The button gets a zero
                        // rectangle in both cases.
                        if (LoadDll.BeMainSyn((ushort)synid) == 1)
                        {
                            sfilepath = string.Format("差异标记点{0:D2}", iSyn);
                            singlenode = treeView1.SelectedNode.Nodes.Add(sfilepath);
                            Label m_labtxt = formtmp.CreateNewBtn((ushort)synid, 0, 0, 0, 0, "差异标记点", formtmp, 0);


                            GlobalX.AddNodeInfo(formtmp, "差异标记点", (byte)iPageId, singlenode, DefNodeData.NODE_OMR, m_labtxt);
                            treeView1.ExpandAll();
                            j++;
                            iSyn++;
                        }
                        else
                        {
                            sfilepath = string.Format("标记点{0:D2}", iOmrIndex);
                            singlenode = treeView1.SelectedNode.Nodes.Add(sfilepath);
                            Label m_labtxt = formtmp.CreateNewBtn((ushort)synid, 0, 0, 0, 0, "标记点", formtmp, 0);

                            GlobalX.AddNodeInfo(formtmp, "标记点", (byte)iPageId, singlenode, DefNodeData.NODE_OMR, m_labtxt);
                            treeView1.ExpandAll();
                            j++;
                            iOmrIndex++;
                        }
                    }

                    //黑标条码
                    j = 0;
                    iOmrIndex = 1;
                    // Barcodes are enumerated per page; when used is 1, a "***关键字***" child node
                    // is added.
                    while ((y = LoadDll.GetNextCodeId((byte)iPageId, j)) > 0)
                    {
                        LoadDll.GetCodeInfo((ushort)y, ref codeflag, ref used, ref tmpint1, ref tmpint2);
                        LoadDll.GetBlockPos((ushort)y, ref m, ref l, ref h, ref x);
                        formtmp = (BasePicFrm)GlobalX.GetFormByPageid((byte)iPageId);
                        l = formtmp.pictureBox1.Height - l;
                        x = formtmp.pictureBox1.Height - x;


                        sfilepath = string.Format("条码{0:D2}", iOmrIndex);
                        singlenode = treeView1.SelectedNode.Nodes.Add(sfilepath);
                        //关键字
                        if (used == 1)
                        {
                            sfilepath = string.Format("***关键字***");
                            singlenode.Nodes.Add(sfilepath);
                        }
                        Label m_labtxt = formtmp.CreateNewBtn((ushort)y, m, x, h - m, l - x, "条码", formtmp, 0);
                        GlobalX.AddNodeInfo(formtmp, "", (byte)iPageId, singlenode, DefNodeData.NODE_OMR, m_labtxt);
                        treeView1.ExpandAll();
                        j++;
                        iOmrIndex++;
                        treeView1.ExpandAll();
                    }
                    j = 0;
                    iOmrIndex = 1;
                    // 8-codes are listed in the tree as "二维码NN", with button type text "8字码".
                    while ((n = LoadDll.GetNextCode8Id((byte)iPageId, j)) > 0)
                    {
                        LoadDll.GetCode8Info((ushort)n, ref codeflag);
                        LoadDll.GetBlockPos((ushort)n, ref m, ref l, ref h, ref x);
                        formtmp = (BasePicFrm)GlobalX.GetFormByPageid((byte)iPageId);
                        l = formtmp.pictureBox1.Height - l;
                        x = formtmp.pictureBox1.Height - x;

                        sfilepath = string.Format("二维码{0:D2}", iOmrIndex);
                        singlenode = treeView1.SelectedNode.Nodes.Add(sfilepath);
                        Label m_labtxt = formtmp.CreateNewBtn((ushort)n, m, x, h - m, l - x, "8字码", formtmp, 0);
                        GlobalX.AddNodeInfo(formtmp, "", (byte)iPageId, singlenode, DefNodeData.NODE_OMR, m_labtxt);
                        treeView1.ExpandAll();
                        j++;
                        iOmrIndex++;
                    }
                    // initProperty runs on the page's picture box only after every region button
                    // for that page has been created.
                    BasePicFrm tmpfrm = (BasePicFrm)GlobalX.GetFormByPageid((byte)iPageId);
                    tmpfrm.DragCtrl.initProperty(tmpfrm.pictureBox1);


                    // The page ordinal advances only after a page is fully loaded; the image-less
                    // branch advances it separately.
                    k++;
                }
                // The subject ordinal is passed to GetNextSubId on the next pass.
                iSubId++;
            }
        }

        private void button3_Click(object sender, EventArgs e)
        {
            // 最小化主窗体

            this.WindowState = FormWindowState.Minimized;
        }

        private void button2_Click(object sender, EventArgs e)
        {
            // 关闭主窗体

            Close();
        }

        /// <summary>
        /// A single tooltip is shared by both hover handlers; it is created on first use inside
        /// components, so Dispose releases it.
        /// </summary>
        private ToolTip tip;

        private void button2_MouseEnter(object sender, EventArgs e)
        {
            // 信息提示

            if (tip == null) tip = new ToolTip(this.components);
            // Setting the tooltip again on each hover just replaces the text for the same control.
            tip.ShowAlways = true;
            tip.IsBalloon = true;
            tip.SetToolTip(this.button2, "关闭");
        }

        private void statusStrip1_MouseEnter(object sender, EventArgs e)
        {
            // 软件信息提示

            if (tip == null) tip = new ToolTip(this.components);
            tip.ShowAlways = true;
            tip.IsBalloon = true;

            string sVersion = string.Format("V20180328：自适应A3-B4");

            tip.SetToolTip(this.statusStrip1, sVersion);
        }




        #region 新增各手工闯入功能
        /// <summary>
        /// Runs the one-time startup load that getpara selects, then selects and activates the
        /// first face.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            if (getpara.btime1)
            {
                // The flag is cleared first, so later ticks do nothing until btime1 is set again.
                getpara.btime1 = false;
                
                // With NOMAX_def "1", the given sub file is opened before any mode handling below.
                if (getpara.NOMAX_def == "1" && getpara.ssubfilename != "")
                {
                    opensubfile(getpara.ssubfilename);
                }

                treeView1.ExpandAll();
                //答题卡模式: 按本科目格式记下的答题卡二维码取答题卡信息, 下载其页面图像
                if (!getpara.bopen && (getpara.slzxms == "4" || getpara.slzxms == "5"))
                {
                    getgstx();
                    if (sDTKEWM != "")
                    {
                        getdtkysbyewm(sDTKEWM, 1);
                    }
                }
                // The branches below are checked in order, so bopen takes precedence over every
                // slzxms mode.
                if (getpara.bopen)
                {
                    ToolStripMenuItem ts;
                    ts = (ToolStripMenuItem)menuStrip1.Items["文件ToolStripMenuItem"];
                    ts.DropDownItems["打开XMLToolStripMenuItem"].Visible = false;

                    // Files are named from the current exam and subject codes, e.g. codes "K1" and
                    // "M2" give tmpimg\K1_M2.sub.
                    string s = string.Format("{0}_{1}.sub", getpara.scurksdm, getpara.scurkmdm);
                    s = Application.StartupPath + "\\tmpimg\\" + s;
                    opensubfile((s));
                }
                else if (getpara.slzxms == "7")
                {
                    ToolStripMenuItem ts;
                    ts = (ToolStripMenuItem)menuStrip1.Items["文件ToolStripMenuItem"];
                    ts.DropDownItems["打开XMLToolStripMenuItem"].Visible = false;

                    string s = string.Format("{0}_{1}.sub", getpara.scurksdm, getpara.scurkmdm);
                    s = Application.StartupPath + "\\tmpimg\\" + s;
                    opensubfile((s));
                }
                else if (getpara.slzxms == "5")
                {
                    // Mode 5 builds the format twice, with ireadflag 0 and then 1; the first
                    // result is saved as *_dtk.sub and loaded for full-image registration.
                    ireadflag = 0;
                    新建格式文件NToolStripMenuItem_Click(null, null);

                    int iPageId = 1;
                    BasePicFrm formtmp;
                    // Page id 1 must already have a form after the new-format call, because its
                    // source height and width are copied into getpara.
                    formtmp = (BasePicFrm)GlobalX.GetFormByPageid((byte)iPageId);

                    getpara.idtkh = formtmp.g_srcH;
                    getpara.idtkw = formtmp.g_srcW;


                    string sfilepath = Application.StartupPath + "\\tmpimg\\dtkxx.tmp";
                    readdtkxx(sfilepath, 0);
                    string s = string.Format("{0}_{1}_dtk.sub", getpara.scurksdm, getpara.scurkmdm);
                    s = Application.StartupPath + "\\tmpimg\\" + s;
                    // Each branch that builds a format in memory saves it, calls
                    // toolStripMenuItem1_Click_1, and only then loads the saved file.
                    LoadDll.SaveSubFile(s);

                    toolStripMenuItem1_Click_1(null, null);
                    LoadDll.new_LoadSubFile(s);
                    int pageid = 1;
                    // For pageid 1 the two sample images are sample_full_1.jpg and
                    // sample_full_2.jpg (pageid*2-1 and pageid*2).
                    string s1 = string.Format("{0}\\tmpimg\\sample_full_{1}.jpg", Application.StartupPath, pageid*2 - 1);
                    string s2 = string.Format("{0}\\tmpimg\\sample_full_{1}.jpg", Application.StartupPath, pageid * 2);
                    // iregflag stays -1 if registration throws; the exception text is only shown,
                    // and loading continues.
                    iregflag = -1;
                    try
                    {
                        // new_setdef is set to 1 only around the registration call and reset to 0
                        // after it returns.
                        LoadDll.new_setdef(1);
                        iregflag =LoadDll.new_RegFullFileA(s1, s2, 150, 3, pageid);
                        LoadDll.new_setdef(0);
                    }
                    catch(Exception ex)
                    {
                       MessageBox.Show( ex.Message);
                    }

                    // The second pass rebuilds with ireadflag 1, saves to the plain *.sub name,
                    // and opens that file in the editor.
                    ireadflag = 1;
                    新建格式文件NToolStripMenuItem_Click(null, null);
                    sfilepath = Application.StartupPath + "\\tmpimg\\dtkxx.tmp";
                    readdtkxx(sfilepath, 0);
                    s = string.Format("{0}_{1}.sub", getpara.scurksdm, getpara.scurkmdm);
                    s = Application.StartupPath + "\\tmpimg\\" + s;
                    LoadDll.SaveSubFile(s);

                    toolStripMenuItem1_Click_1(null, null);
                    opensubfile(s);
                }
                else if (getpara.slzxms == "4")
                {
                    // Mode 4 makes a single pass: it builds from dtkxx.tmp, saves *_dtk.sub, and
                    // opens it.
                    新建格式文件NToolStripMenuItem_Click(null, null);

                    string sfilepath = Application.StartupPath + "\\tmpimg\\dtkxx.tmp";

                    readdtkxx(sfilepath, 0);
                    string s = string.Format("{0}_{1}_dtk.sub", getpara.scurksdm, getpara.scurkmdm);
                    s = Application.StartupPath + "\\tmpimg\\" + s;
                    LoadDll.SaveSubFile(s);

                    toolStripMenuItem1_Click_1(null, null);
                    opensubfile(s);
                }
                else if (getpara.slzxms == "3")
                {
                    // Mode 3 shows the Open XML menu item, reads the XML into a new format, then
                    // opens the plain *.sub file, which this branch does not save.
                    ToolStripMenuItem ts;
                    ts = (ToolStripMenuItem)menuStrip1.Items["文件ToolStripMenuItem"];
                    ts.DropDownItems["打开XMLToolStripMenuItem"].Visible = true;
                    ireadflag = 0;
                    新建格式文件NToolStripMenuItem_Click(null, null);
                    string s = string.Format("{0}_{1}.xml", getpara.scurksdm, getpara.scurkmdm);
                    s = Application.StartupPath + "\\tmpimg\\" + s;
                    readxml(s, 0);
                    toolStripMenuItem1_Click_1(null, null);
                    s = string.Format("{0}_{1}.sub", getpara.scurksdm, getpara.scurkmdm);
                    s = Application.StartupPath + "\\tmpimg\\" + s;
                    opensubfile(s);
                }
                else if (getpara.slzxms == "2")
                {
                    // Mode 2 reads the same XML twice: pass 0 handles the keyword part and is
                    // saved as *_xml.sub and loaded; pass 1 handles the remaining part and is
                    // saved as *_tmp.sub, which is what gets opened.
                    ToolStripMenuItem ts;
                    ts = (ToolStripMenuItem)menuStrip1.Items["文件ToolStripMenuItem"];
                    ts.DropDownItems["打开XMLToolStripMenuItem"].Visible = true;
                    //关键字处理
                    ireadflag = 0;
                    新建格式文件NToolStripMenuItem_Click(null, null);
                    string sxml = string.Format("{0}_{1}.xml", getpara.scurksdm, getpara.scurkmdm);
                    sxml = Application.StartupPath + "\\tmpimg\\" + sxml;
                    readxml(sxml, 0);


                    string s = string.Format("{0}_{1}_xml.sub", getpara.scurksdm, getpara.scurkmdm);
                    s = Application.StartupPath + "\\tmpimg\\" + s;
                    LoadDll.SaveSubFile(s);


                    toolStripMenuItem1_Click_1(null, null);
                    //读取二进制文件
                    LoadDll.new_LoadSubFile(s);
                    //读取非关健字
                    ireadflag = 1;
                    新建格式文件NToolStripMenuItem_Click(null, null);
                    readxml(sxml, 1);
                    s = string.Format("{0}_{1}_tmp.sub", getpara.scurksdm, getpara.scurkmdm);
                    s = Application.StartupPath + "\\tmpimg\\" + s;
                    LoadDll.SaveSubFile(s);
                    toolStripMenuItem1_Click_1(null, null);
                    opensubfile(s);
                }
                else
                {
                    // In every remaining mode the Open XML item is hidden.
                    ToolStripMenuItem ts;
                    ts = (ToolStripMenuItem)menuStrip1.Items["文件ToolStripMenuItem"];
                    ts.DropDownItems["打开XMLToolStripMenuItem"].Visible = false;
                    


                    // With NOMAX_def "1", a file was already opened at the start of the tick, so
                    // no blank format is created.
                    if (getpara.NOMAX_def != "1")
                    {
                        新建格式文件NToolStripMenuItem_Click(null, null);
                    }
                }
                try
                {
                    // Reading this text throws when the tree lacks a subject, sheet and face
                    // level; the empty catch then ends the tick quietly, without selecting or
                    // activating anything.
                    string tmp = treeView1.Nodes[0].Nodes[0].Nodes[0].Text;
                    treeView1.Focus();
                    treeView1.SelectedNode = treeView1.Nodes[0].Nodes[0].Nodes[0];
                    // treeView1_Click is invoked by hand so the selection takes effect as if the
                    // node had been clicked, before the matching form is activated.
                    treeView1_Click(null, null);

                    TreeNode cur = treeView1.SelectedNode;
                    BasePicFrm tmpfrm = (BasePicFrm)GlobalX.GetFormByNode(cur);
                    tmpfrm.Activate();
                }
                catch
                {
                }
            }
        }
        #endregion


        #region 右键添加功能

        /// <summary>
        /// Reloads settings, then asks the image server to copy the current subject's format to all
        /// subjects, e.g. "CPYSUBALL,slid,K1,M2,3".
        /// </summary>
        private void 保存为所有科目ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            gvar.GetIni(0);
            string cmd = string.Format("CPYSUBALL,{0},{1},{2},3", getpara.sslid, getpara.scurksdm, getpara.scurkmdm);
            bool bret = gvar.sendcmdtoserver(cmd);
            // A false result from sendcmdtoserver is reported as a connection failure.
            if (!bret)
            {
                MessageBox.Show("联接图像服务器失败,请检查网络或服务器配置");
            }
        }

        private void mainFrm_KeyDown(object sender, KeyEventArgs e)
        {
            // Only exactly Ctrl+P opens the parameter dialog; Modifiers must equal Control, so
            // Ctrl+Shift+P does not.
            if (e.KeyCode == Keys.P && e.Modifiers == Keys.Control)
            {
                OmrPara tmpfrm = new OmrPara();
                tmpfrm.ShowDialog();
            }
        }

        #endregion


        /// <summary>
        /// Disposing components also releases the shared tooltip created in the hover handlers.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}

/*
 * Code for the main form that turns region definitions read from XML nodes into layout entries,
 * on-screen labels and tree nodes, and queues SQL insert text for later use. Each read*Info method
 * walks the child nodes of one section and halves their coordinates. When ireadflag is 1 it remaps
 * them through LoadDll or rescales them to the form's source image. It then registers the region
 * with LoadDll, draws a label on the page form, adds it to treeView1 and appends rows to
 * zgt_xmlsqls. The methods share the fields istbh, ireadflag, iregflag, doc, DefTxt, DefOcr and
 * getpara, so the order of calls affects numbering and links. The file also has tree-node builders
 * for OMR items, a save-layout menu handler and toolbar handlers that pass work to the active page
 * form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Newtonsoft.Json;
using System.Xml;
using System.Linq;
using Aliyun.OSS;				//oss的依赖类
using System.Net;				//和阿里云交互需要 引入一些网络工具

using ZXing;
using ZXing.QrCode;
using ZXing.Common;
using System.IO.Compression;
using System.Globalization;


namespace FormatDef
{
    /// <summary>
    /// 阅卷格式设计界面
    /// </summary>
    public partial class mainFrm : Form
    {
        /// <summary>
        /// 添加节点
        /// </summary>
        /// <param name="omrtype">客观题类型定值</param>
        /// <param name="pageid">页序号</param>
        /// <param name="omrinfoid">客观题区域编号</param>
        /// <param name="basefrm">图片框</param>
        /// <param name="iseltype">为客观题时omrtype=4，附加属性（判断单选与多选）</param>
        internal void AddOmrTypeToTree(System.Byte omrtype, System.Byte pageid, System.UInt16 omrinfoid, BasePicFrm basefrm, int iseltype) {
            // Each branch picks a tree parent, builds the node text and links the new node to the
            // page form and to OmrBtn. An omrtype that matches no branch adds nothing. Only the
            // first four branches also call AddSelItem with omrinfoid.
            if (omrtype == DefOmrType.TYPE_JUKU_SELQ) {
                System.Windows.Forms.TreeNode relatednode = GlobalX.GetFaceNodeByForm(basefrm);
                // The assignment inside String.Format increments basefrm.selCnt and formats the
                // new value, so the count lives on the form across calls. {0:D2} pads to two
                // digits, so 7 shows as 07 and 123 stays 123.
                string nodetext = String.Format("选做题{0:D2}", basefrm.selCnt = (short)(basefrm.selCnt + 1));
                // relatednode is reassigned to the child just added, so AddNodeInfo links the new
                // node and not the page node.
                relatednode = relatednode.Nodes.Add(nodetext);
                // OmrBtn is read from the main form at this moment, so whichever label it holds is
                // tied to this node.
                GlobalX.AddNodeInfo(basefrm, nodetext, pageid, relatednode, DefNodeData.NODE_OMR, OmrBtn);
                GlobalX.AddSelItem(omrinfoid, nodetext);
                basefrm.mainform.treeView1.ExpandAll();
            } else if (omrtype == DefOmrType.TYPE_SCORE_ZGTDMZK) {
                System.Windows.Forms.TreeNode relatednode = GlobalX.GetFaceNodeByForm(basefrm);
                // dmff is read from the main form when the call runs and appears after the colon.
                // A count of 3 with dmff 5 gives "OMR打分03:5分".
                string nodetext = String.Format("OMR打分{0:D2}:{1}分", basefrm.OmrScoreCnt = (short)(basefrm.OmrScoreCnt + 1), dmff);
                relatednode = relatednode.Nodes.Add(nodetext);
                GlobalX.AddNodeInfo(basefrm, nodetext, pageid, relatednode, DefNodeData.NODE_OMR, OmrBtn);
                GlobalX.AddSelItem(omrinfoid, nodetext);
                basefrm.mainform.treeView1.ExpandAll();
            } else if (omrtype == DEF_OCR) {
                System.Windows.Forms.TreeNode relatednode = GlobalX.GetFaceNodeByForm(basefrm);
                // This branch is taken when omrtype equals DEF_OCR. It counts with OmrFrmCnt,
                // which is separate from the other counters.
                string nodetext = String.Format("OMR同步头{0:D2}", basefrm.OmrFrmCnt = (short)(basefrm.OmrFrmCnt + 1));
                relatednode = relatednode.Nodes.Add(nodetext);
                GlobalX.AddNodeInfo(basefrm, nodetext, pageid, relatednode, DefNodeData.NODE_OMR, OmrBtn);
                GlobalX.AddSelItem(omrinfoid, nodetext);
                basefrm.mainform.treeView1.ExpandAll();
            } else if (omrtype == DefOmrType.TYPE_CHECK) {
                System.Windows.Forms.TreeNode relatednode = GlobalX.GetFaceNodeByForm(basefrm);
                // OmrChkCnt numbers check points per form, in the same way as selCnt above.
                string nodetext = String.Format("OMR检测点{0:D2}", basefrm.OmrChkCnt = (short)(basefrm.OmrChkCnt + 1));
                relatednode = relatednode.Nodes.Add(nodetext);
                GlobalX.AddNodeInfo(basefrm, nodetext, pageid, relatednode, DefNodeData.NODE_OMR, OmrBtn);
                GlobalX.AddSelItem(omrinfoid, nodetext);
                basefrm.mainform.treeView1.ExpandAll();
            } else if (omrtype == DefOmrType.TYPE_OBJ) {
                string nodetext = "";
                // iseltype 0 gives the [单选] text and any other value gives [多选]. Both increment
                // the same OmrCnt, so numbering runs across single and multiple choice: 01 single,
                // 02 multiple, 03 single.
                if (iseltype == 0) {
                    nodetext = String.Format("客观题[单选]{0:D2}", basefrm.OmrCnt = basefrm.OmrCnt + 1);
                } else {
                    nodetext = String.Format("客观题[多选]{0:D2}", basefrm.OmrCnt = basefrm.OmrCnt + 1);
                }
                // Objective items hang under basefrm.OmrNode, not under the page node, and are
                // stored as NODE_OMRLEAF.
                System.Windows.Forms.TreeNode relatednode = basefrm.OmrNode.Nodes.Add(nodetext);
                GlobalX.AddNodeInfo(basefrm, nodetext, pageid, relatednode, DefNodeData.NODE_OMRLEAF, OmrBtn);
                basefrm.mainform.treeView1.ExpandAll();
            } else if (omrtype == DefOmrType.TYPE_SND) {
                // KeyPos is not padded, so the third position reads 关键字第3位. The node goes under
                // basefrm.KeyNode.
                string nodetext = String.Format("关键字第{0}位", basefrm.KeyPos = basefrm.KeyPos + 1);
                System.Windows.Forms.TreeNode relatednode = basefrm.KeyNode.Nodes.Add(nodetext);
                GlobalX.AddNodeInfo(basefrm, nodetext, pageid, relatednode, DefNodeData.NODE_OMRLEAF, OmrBtn);
                basefrm.mainform.treeView1.ExpandAll();
            } else if (omrtype == DefOmrType.TYPE_NOEXAM) {
                // This branch and the ones below use fixed text and no counter, so adding the same
                // type twice gives two nodes with identical text.
                System.Windows.Forms.TreeNode relatednode = GlobalX.GetFaceNodeByForm(basefrm);
                string nodetext = String.Format("缺考");
                relatednode = relatednode.Nodes.Add(nodetext);
                GlobalX.AddNodeInfo(basefrm, nodetext, pageid, relatednode, DefNodeData.NODE_OMR, OmrBtn);
                basefrm.mainform.treeView1.ExpandAll();
            } else if (omrtype == DefOmrType.TYPE_SEATNO) {
                System.Windows.Forms.TreeNode relatednode = GlobalX.GetFaceNodeByForm(basefrm);
                string nodetext = String.Format("座号");
                relatednode = relatednode.Nodes.Add(nodetext);
                GlobalX.AddNodeInfo(basefrm, nodetext, pageid, relatednode, DefNodeData.NODE_OMR, OmrBtn);
                basefrm.mainform.treeView1.ExpandAll();
            } else if (omrtype == DefOmrType.TYPE_CHEAT) {
                System.Windows.Forms.TreeNode relatednode = GlobalX.GetFaceNodeByForm(basefrm);
                string nodetext = String.Format("违纪");
                relatednode = relatednode.Nodes.Add(nodetext);
                GlobalX.AddNodeInfo(basefrm, nodetext, pageid, relatednode, DefNodeData.NODE_OMR, OmrBtn);
                basefrm.mainform.treeView1.ExpandAll();
            } else if (omrtype == DefOmrType.TYPE_TMKSDM) {
                System.Windows.Forms.TreeNode relatednode = GlobalX.GetFaceNodeByForm(basefrm);
                string nodetext = String.Format("科目");
                relatednode = relatednode.Nodes.Add(nodetext);
                GlobalX.AddNodeInfo(basefrm, nodetext, pageid, relatednode, DefNodeData.NODE_OMR, OmrBtn);
                basefrm.mainform.treeView1.ExpandAll();
            } else if (omrtype == DefOmrType.TYPE_TMKSLX) {
                System.Windows.Forms.TreeNode relatednode = GlobalX.GetFaceNodeByForm(basefrm);
                string nodetext = String.Format("试卷类型");
                relatednode = relatednode.Nodes.Add(nodetext);
                GlobalX.AddNodeInfo(basefrm, nodetext, pageid, relatednode, DefNodeData.NODE_OMR, OmrBtn);
                basefrm.mainform.treeView1.ExpandAll();
            } 
		}


        /// <summary>
        /// Empty handler: e.Cancel is left unset, so the menu opens as usual.
        /// </summary>
        private void contextMenuStrip_Logic_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {

        }


        private void mainFrm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Closing the main form runs the same handler as the toolStripMenuItem1 click, passing
            // the FormClosedEventArgs as its EventArgs.
            toolStripMenuItem1_Click_1(sender, e);
        }

        private void toolStripButton7_Click(object sender, EventArgs e)
        {
            // Every toolbar handler here casts ActiveMdiChild to BasePicFrm and stores it in
            // BaseFrm before acting. BaseFrm therefore always points at the last page form a
            // button acted on.
            BaseFrm = (BasePicFrm)ActiveMdiChild;
            BaseFrm.setBtnLeftAlign();
        }

        private void toolStripButton6_Click(object sender, EventArgs e)
        {
            BaseFrm = (BasePicFrm)ActiveMdiChild;
            // Top alignment is done by the page form itself; this handler only forwards the call.
            BaseFrm.setBtnTopAlign();
        }

        private void toolStripButton8_Click(object sender, EventArgs e)
        {
            BaseFrm = (BasePicFrm)ActiveMdiChild;
            BaseFrm.setBtnSize();
        }

        private void toolStripButton9_Click(object sender, EventArgs e)
        {
            BaseFrm = (BasePicFrm)ActiveMdiChild;
            // Copying and pasting OMR boxes is handled by the page form, so the clipboard state
            // lives there.
            BaseFrm.OmrCopy();
        }

        private void toolStripButton10_Click(object sender, EventArgs e)
        {
            BaseFrm = (BasePicFrm)ActiveMdiChild;
            BaseFrm.OmrPaste();
        }

        private void toolStripButton11_Click(object sender, EventArgs e)
        {
            BaseFrm = (BasePicFrm)ActiveMdiChild;
            BaseFrm.setBtnBottomAlign();
        }

        private void toolStripButton12_Click(object sender, EventArgs e)
        {
            BaseFrm = (BasePicFrm)ActiveMdiChild;
            BaseFrm.setBtnRightAlign();
        }

        private void toolStripButton13_Click(object sender, EventArgs e)
        {
            BaseFrm = (BasePicFrm)ActiveMdiChild;
            // Zoom is also forwarded to the active page form.
            BaseFrm.setZooming();
        }

        private void 保存并上传格式ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // CheckPreDefine with CHECK_OUT gates the save. A false result returns before any file
            // is written.
            if (!CheckPreDefine(DefCheck.CHECK_OUT))
            {
                return;
            }

            // Builds "0_<ksdm>_<kmdm>.sub" under tmpimg in the startup folder, e.g. ksdm 101 and
            // kmdm 02 give 0_101_02.sub. This copy is written before the dialog opens, so it
            // exists even if the user cancels.
            String pPath = String.Format("0_{0}_{1}.sub", getpara.scurksdm, getpara.scurkmdm);
            pPath = (System.Windows.Forms.Application.StartupPath + "\\tmpimg\\") + pPath;
            LoadDll.SaveSubFile(pPath);
            String filename = "";
            // The suggested name joins scurksdm, scurkmdm and newFormat.kmmc with underscores.
            saveFileDialog1.FileName = getpara.scurksdm + "_" + getpara.scurkmdm + "_" + newFormat.kmmc;
            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                filename = saveFileDialog1.FileName;
            }
            else
            {
                return;
            }
            // The same layout is written a second time, to the path the user picked.
            LoadDll.SaveSubFile(filename);
        }

        /// <summary>
        /// 因OMR画框方法与其他画框方法不通用，所以要独立写一个创建OMR框的方法
        /// </summary>
        /// <param name="blockid">客观题区域编号</param>
        /// <param name="x">x坐标</param>
        /// <param name="y">y坐标</param>
        /// <param name="width">宽度</param>
        /// <param name="height">高度</param>
        /// <param name="text">文本</param>
        /// <param name="name">插入框的名称</param>
        /// <param name="seltype">选项类型，单选还是多选</param>
        /// <param name="basefrm">图片框</param>
        public Label CreateOmrBtn(System.UInt16 blockid, int x, int y, int width, int height, String text, String name, int seltype, BasePicFrm basefrm) {
            // Builds a label at screen coordinates on the page form. seltype 0 gives YellowGreen
            // and any other value gives Teal, the same 0/non-0 split the tree text uses for single
            // and multiple choice.
            Label btn = new System.Windows.Forms.Label();
            btn.Location = new System.Drawing.Point(x, y);
            btn.Width = width;
            btn.Height = height;
            btn.Text = text;
            btn.Name = name;
            if (seltype == 0) {
                btn.BackColor = System.Drawing.Color.YellowGreen;
            } else {
                btn.BackColor = System.Drawing.Color.Teal;
            }
            btn.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            btn.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;

            // Each label gets its own 6-point 宋体 Font instance.
            Font newfont = new Font("宋体", 6.0f);
            btn.Font = newfont;
            // Adding the label to pictureBox1.Controls makes its Location relative to the picture
            // box, and clicks and key presses go to the page form's handlers.
            basefrm.pictureBox1.Controls.Add(btn);
            btn.Click += new EventHandler(basefrm.btn_click);
            btn.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(basefrm.btn_PreviewKeyDown);
            // Geometry is divided by basefrm.rate before it is stored, mapping display size back
            // to source size, e.g. X 100 at rate 0.5 gives 200. The int cast truncates. Height is
            // passed before width.
            basefrm.addbtn(blockid, btn, btn.Name, (int)(btn.Location.X / basefrm.rate), (int)(btn.Location.Y / basefrm.rate), (int)(btn.Height / basefrm.rate), (int)(btn.Width / basefrm.rate), basefrm.g_srcH, basefrm, seltype);
            // omrcnt counts labels made here and is separate from OmrCnt, which numbers the tree
            // text.
            basefrm.omrcnt++;
            return btn;
        } 

        /// <summary>
        /// Overload with iseltype before basefrm. It has no branch for TYPE_SCORE_ZGTDMZK, DEF_OCR
        /// or TYPE_CHECK, so those types add nothing through it. The remaining branches match the
        /// internal overload.
        /// </summary>
        private void AddOmrTypeToTree(System.Byte omrtype, System.Byte pageid, System.UInt16 omrinfoid, int iseltype, BasePicFrm basefrm) {
            if (omrtype == DefOmrType.TYPE_JUKU_SELQ) {
                System.Windows.Forms.TreeNode relatednode = GlobalX.GetFaceNodeByForm(basefrm);
                string nodetext = String.Format("选做题{0:D2}", basefrm.selCnt = (short)(basefrm.selCnt + 1));
                relatednode = relatednode.Nodes.Add(nodetext);
                GlobalX.AddNodeInfo(basefrm, nodetext, pageid, relatednode, DefNodeData.NODE_OMR, OmrBtn);
                GlobalX.AddSelItem(omrinfoid, nodetext);
                basefrm.mainform.treeView1.ExpandAll();
            } else if (omrtype == DefOmrType.TYPE_OBJ) {
                string nodetext = "";
                if (iseltype == 0) {
                    nodetext = String.Format("客观题[单选]{0:D2}", basefrm.OmrCnt = basefrm.OmrCnt + 1);
                } else {
                    nodetext = String.Format("客观题[多选]{0:D2}", basefrm.OmrCnt = basefrm.OmrCnt + 1);
                }
                System.Windows.Forms.TreeNode relatednode = basefrm.OmrNode.Nodes.Add(nodetext);
                GlobalX.AddNodeInfo(basefrm, nodetext, pageid, relatednode, DefNodeData.NODE_OMRLEAF, OmrBtn);
                basefrm.mainform.treeView1.ExpandAll();
            } else if (omrtype == DefOmrType.TYPE_SND) {
                String nodetext = String.Format("关键字第{0}位", basefrm.KeyPos = basefrm.KeyPos + 1);
                System.Windows.Forms.TreeNode relatednode = basefrm.KeyNode.Nodes.Add(nodetext);
                GlobalX.AddNodeInfo(basefrm, nodetext, pageid, relatednode, DefNodeData.NODE_OMRLEAF, OmrBtn);
                basefrm.mainform.treeView1.ExpandAll();
            } else if (omrtype == DefOmrType.TYPE_NOEXAM) {
                System.Windows.Forms.TreeNode relatednode = GlobalX.GetFaceNodeByForm(basefrm);
                string nodetext = String.Format("缺考");
                relatednode = relatednode.Nodes.Add(nodetext);
                GlobalX.AddNodeInfo(basefrm, nodetext, pageid, relatednode, DefNodeData.NODE_OMR, OmrBtn);
                basefrm.mainform.treeView1.ExpandAll();
            } else if (omrtype == DefOmrType.TYPE_SEATNO) {
                System.Windows.Forms.TreeNode relatednode = GlobalX.GetFaceNodeByForm(basefrm);
                string nodetext = String.Format("座号");
                relatednode = relatednode.Nodes.Add(nodetext);
                GlobalX.AddNodeInfo(basefrm, nodetext, pageid, relatednode, DefNodeData.NODE_OMR, OmrBtn);
                basefrm.mainform.treeView1.ExpandAll();
            } else if (omrtype == DefOmrType.TYPE_CHEAT) {
                System.Windows.Forms.TreeNode relatednode = GlobalX.GetFaceNodeByForm(basefrm);
                string nodetext = String.Format("违纪");
                relatednode = relatednode.Nodes.Add(nodetext);
                GlobalX.AddNodeInfo(basefrm, nodetext, pageid, relatednode, DefNodeData.NODE_OMR, OmrBtn);
                basefrm.mainform.treeView1.ExpandAll();
            } else if (omrtype == DefOmrType.TYPE_TMKSDM) {
                System.Windows.Forms.TreeNode relatednode = GlobalX.GetFaceNodeByForm(basefrm);
                string nodetext = String.Format("科目");
                relatednode = relatednode.Nodes.Add(nodetext);
                GlobalX.AddNodeInfo(basefrm, nodetext, pageid, relatednode, DefNodeData.NODE_OMR, OmrBtn);
                basefrm.mainform.treeView1.ExpandAll();
            } else if (omrtype == DefOmrType.TYPE_TMKSLX) {
                System.Windows.Forms.TreeNode relatednode = GlobalX.GetFaceNodeByForm(basefrm);
                string nodetext = String.Format("试卷类型");
                relatednode = relatednode.Nodes.Add(nodetext);
                GlobalX.AddNodeInfo(basefrm, nodetext, pageid, relatednode, DefNodeData.NODE_OMR, OmrBtn);
                basefrm.mainform.treeView1.ExpandAll();
            }
        }

        /// <summary>
        /// 根据读入的配置文件获取 结构个数，客观题个数
        /// </summary>
        /// <param name="node">节点文件</param>
        /// <param name="pageid">页面编号</param>
        /// <param name="iw">宽</param>
        /// <param name="ih">高</param>
        private void readstructInfo(System.Xml.XmlNode node, System.Byte pageid, int iw, int ih) {
            // Adds one SQL row per child node. Nothing is drawn or registered with LoadDll here.
            System.Xml.XmlNodeList pnodelist = node.ChildNodes;

            foreach (System.Xml.XmlNode pnode in pnodelist) {
                String nodename = pnode.Name;
                // Each child needs fullScore, scoreStep, relatedOutId and name attributes. A
                // missing one makes the indexer return null and .Value throws.
                String str_fullScore = pnode.Attributes["fullScore"].Value.ToString();          //满分
                String str_scoreStep = pnode.Attributes["scoreStep"].Value.ToString();          //给分步长
                String str_relatedOutId = pnode.Attributes["relatedOutId"].Value.ToString();    //相关输出ID
                String str_name = pnode.Attributes["name"].Value.ToString();                    //名称
                // istbh is a field that readocrInfo also increments, so question numbers keep
                // rising across sections. It is incremented before use, so from 0 the first row
                // gets 1.
                istbh++;
                // The table name comes from the exam code (t_<ksdm>_zgtxxb). STMC and DFDMC both
                // take the escaped name ({4}), STMF and DFDFS both take the checked score ({5}),
                // TXQY takes relatedOutId and DFDSL takes "1".
                String sql = String.Format("insert {0}.t_{1}_zgtxxb (KMDM,STBH,STMC,STMF,TXQY,DFDSL,DFDMC,DFDFS) values ('{2}','{3}','{4}',{5},'{6}','{7}','{4}','{5}')", getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, istbh, SqlText(str_name), SqlNumber(str_fullScore), SqlText(str_relatedOutId), "1");
                // Statements are only queued in zgt_xmlsqls here, not executed.
                zgt_xmlsqls.Add(sql);
            }

        }

        private static string SqlText(string s) {
            // Doubles each single quote so the text fits inside a '...' literal, e.g. a'b becomes
            // a''b. null is returned as is, and String.Format renders it as empty.
            return s == null ? s : s.Replace("'", "''");
        }

        private static string SqlNumber(string s) {
            double d;
            // The string is accepted only if it parses as a double with NumberStyles.Float under
            // the invariant culture, and it is then returned unchanged. "2.5" passes; "2,5", empty
            // or null throw FormatException, ending the caller's loop with earlier rows already
            // queued.
            if (!double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) {
                throw new System.FormatException("数值格式不正确: " + s);
            }
            return s;
        }

        //从xml文件中读入 条形码信息
        private void readcodeInfo(System.Xml.XmlNode node, System.Byte pageid, int iw, int ih) {
            System.UInt16 codeid = 0;
            int seqno = 0;
            int x1 = 0, y1 = 0, x2 = 0, y2 = 0;

            BasePicFrm basefrm = (BasePicFrm)GlobalX.GetFormByPageid(pageid);
            // ww1 and ww2 default to half the XML page height and width. With ireadflag 1 they
            // become the form's source size. ww1 is the height used to flip y between top-down
            // screen and bottom-up layout coordinates.
            int ww1 = ih / 2;
            int ww2 = iw / 2;
            if (ireadflag == 1) {
                ww1 = basefrm.g_srcH;
                ww2 = basefrm.g_srcW;
            }


            System.Xml.XmlNodeList pnodelist = node.ChildNodes;

            foreach (System.Xml.XmlNode pnode in pnodelist) {
                String nodename = pnode.Name;
                // XML coordinates are halved with integer division, e.g. 301 becomes 150.
                x1 = System.Convert.ToInt32(pnode.Attributes["x1"].Value.ToString()) / 2;
                x2 = System.Convert.ToInt32(pnode.Attributes["x2"].Value.ToString()) / 2;
                y1 = System.Convert.ToInt32(pnode.Attributes["y1"].Value.ToString()) / 2;
                y2 = System.Convert.ToInt32(pnode.Attributes["y2"].Value.ToString()) / 2;
                // With ireadflag 1 and iregflag >= 0, each corner is mapped through
                // new_GetX/new_GetY. With ireadflag 1 and iregflag < 0, values are rescaled
                // linearly. With any other ireadflag, the halved values are kept.
                if (ireadflag == 1 && iregflag >= 0) {
                    int xs1 = x1, xs2 = x2;
                    x1 = LoadDll.new_GetX(x1, ih / 2 - y1, pageid);
                    x2 = LoadDll.new_GetX(x2, ih / 2 - y2, pageid);
                    // new_GetX and new_GetY take a bottom-up y (ih/2 - y1), and the result is
                    // flipped back with ww1 - …. new_GetY is given the source x, kept in xs1/xs2.
                    y1 = ww1 - LoadDll.new_GetY(xs1, ih / 2 - y1, pageid);
                    y2 = ww1 - LoadDll.new_GetY(xs2, ih / 2 - y2, pageid);
                } else if (ireadflag == 1 && iregflag < 0) {
                    // Linear rescale, multiplying before dividing: x1 150, ww2 1000, iw 2400 gives
                    // 150*1000*2/2400 = 125.
                    x1 = x1 * ww2 * 2 / iw;
                    x2 = x2 * ww2 * 2 / iw;
                    y1 = y1 * ww1 * 2 / ih;
                    y2 = y2 * ww1 * 2 / ih;
                }
                // DefCode is set fully on every pass. AddCodeInfo and the tree text below both
                // read it, so these lines must come first.
                DefCode.CodeType = 1;   //扩展型
                DefCode.CodeUse = 1;    //关键字
                DefCode.BeginPos = 0;
                DefCode.EndPos = 0;
                DefCode.strCodeUse = "关键字";
                // y is flipped into bottom-up form, with ww1 - y2 as the low edge and ww1 - y1 as
                // the high edge. With ww1 1000, y1 100 and y2 150, that gives 850 and 900. The
                // returned id becomes the label id.
                codeid = (System.UInt16)LoadDll.AddCodeInfo(pageid, x1, ww1 - y2, x2, ww1 - y1, DefCode.CodeType, DefCode.CodeUse, 0, 0);

                // seqno is local, so barcode numbering restarts at 01 on each call. The text ends
                // with a space.
                String nodetext = String.Format("条码{0:D2} ", seqno = seqno + 1);
                System.Windows.Forms.TreeNode relatednode = GlobalX.GetFaceNodeByPageid(pageid);
                relatednode = relatednode.Nodes.Add(nodetext);
                nodetext = String.Format("***{0}***", DefCode.strCodeUse);
                relatednode.Nodes.Add(nodetext);
                // The label uses top-down y1, with width x2 - x1 and height y2 - y1. AddNodeInfo
                // links it with empty text.
                Label newcodelabel = basefrm.CreateNewBtn(codeid, x1, y1, x2 - x1, y2 - y1, "条码", basefrm, 0);
                GlobalX.AddNodeInfo(basefrm, "", pageid, relatednode, DefNodeData.NODE_OMR, newcodelabel);
            }
        } 

        //zgt主观题 添加
        private void readtextInfo(System.Xml.XmlNode node, System.Byte pageid, int iw, int ih) {
            System.UInt16 selid = 0;
            int seqno = 0;
            int x1 = 0, y1 = 0, x2 = 0, y2 = 0;
            BasePicFrm basefrm = (BasePicFrm)GlobalX.GetFormByPageid(pageid);



            int ww1 = ih / 2;
            int ww2 = iw / 2;
            if (ireadflag == 1) {
                ww1 = basefrm.g_srcH;
                ww2 = basefrm.g_srcW;
            }


            System.Xml.XmlNodeList pnodelist = node.ChildNodes;

            foreach (System.Xml.XmlNode pnode in pnodelist) {
                String nodename = pnode.Name;
                //xml文件中输出节点 有此信息 但定义文件却不支持
                String strOutID = pnode.Attributes["outId"].Value.ToString();

                // After halving, the box is widened by 8 on each side, e.g. x1 301 and x2 500 give
                // 142 and 258.
                x1 = System.Convert.ToInt32(pnode.Attributes["x1"].Value.ToString()) / 2 - 8;
                x2 = System.Convert.ToInt32(pnode.Attributes["x2"].Value.ToString()) / 2 + 8;
                y1 = System.Convert.ToInt32(pnode.Attributes["y1"].Value.ToString()) / 2 - 8;
                y2 = System.Convert.ToInt32(pnode.Attributes["y2"].Value.ToString()) / 2 + 8;
                if (ireadflag == 1 && iregflag >= 0) {
                    int xs1 = x1, xs2 = x2;
                    x1 = LoadDll.new_GetX(x1, ih / 2 - y1, pageid);
                    x2 = LoadDll.new_GetX(x2, ih / 2 - y2, pageid);
                    y1 = ww1 - LoadDll.new_GetY(xs1, ih / 2 - y1, pageid);
                    y2 = ww1 - LoadDll.new_GetY(xs2, ih / 2 - y2, pageid);
                } else if (ireadflag == 1 && iregflag < 0) {
                    x1 = x1 * ww2 * 2 / iw;
                    x2 = x2 * ww2 * 2 / iw;
                    y1 = y1 * ww1 * 2 / ih;
                    y2 = y2 * ww1 * 2 / ih;
                }

                String strQYWZ = "";
                String sql = "";
                // QYWZ is "page:x1;y1;x2;y2;halfW;halfH;1" in top-down coordinates, e.g.
                // "1:142;92;258;208;1200;1700;1".
                strQYWZ = String.Format("{0}:{1};{2};{3};{4};{5};{6};1", pageid, x1, y1, x2, y2, iw / 2, ih / 2);
                // QYID and QYMC both take the checked outId, because {3} appears twice in the
                // format.
                sql = String.Format("insert {0}.t_{1}_txqyxxb (KMDM,QYID,QYMC,QYWZ) values ('{2}',{3},'{3}','{4}')", getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, SqlNumber(strOutID), strQYWZ);

                zgt_xmlsqls.Add(sql);


                // Convert gives an int, and the (Byte) cast keeps only the low 8 bits in an
                // unchecked context, so 300 becomes 44.
                DefTxt.Outid = (System.Byte)System.Convert.ToInt32(strOutID);
                // Flag 1 and DefTxt.selectid link this area to whatever selectid an earlier
                // readocrInfo call left. The returned id is used for the label and AddSelItemA.
                selid = (System.UInt16)LoadDll.AddZgt(pageid, x1, ww1 - y2, x2, ww1 - y1, DefTxt.Outid, 1, DefTxt.selectid);

                String nodetext = String.Format("主观题{0:D2}", seqno = seqno + 1);
                System.Windows.Forms.TreeNode relatednode = GlobalX.GetFaceNodeByPageid(pageid);
                relatednode = relatednode.Nodes.Add(nodetext);
                nodetext = String.Format("主观题----输出区域号{0}", DefTxt.Outid);
                relatednode.Nodes.Add(nodetext);
                Label newZgtlabel = basefrm.CreateNewBtn(selid, x1, y1, x2 - x1, y2 - y1, nodetext, basefrm, 0);
                GlobalX.AddNodeInfo(basefrm, "", pageid, relatednode, DefNodeData.NODE_OMR, newZgtlabel);
                // Registered with score 0, flag 1 and the same DefTxt.selectid as the AddZgt call
                // above.
                GlobalX.AddSelItemA(selid, DefTxt.Outid.ToString(), 0, 1, DefTxt.selectid);
            }
        }//zgt主观题 添加
        //辅助定位 即 标记点**
        private void readhelpPoints(System.Xml.XmlNode node, System.Byte pageid, int iw, int ih) {
            int crect;
            int x1 = 0, y1 = 0, x2 = 0, y2 = 0;
            int ismain = 0;

            int seqno = 1;
            // Nodes go under treeView1.SelectedNode, so the caller must have the page's node
            // selected. A null selection throws on the first child.
            System.Windows.Forms.TreeNode syntreenode = null;
            System.Xml.XmlNodeList pnodelist = node.ChildNodes;
            BasePicFrm basefrm = (BasePicFrm)GlobalX.GetFormByPageid(pageid);

            int ww1 = ih / 2;
            int ww2 = iw / 2;
            if (ireadflag == 1) {
                ww1 = basefrm.g_srcH;
                ww2 = basefrm.g_srcW;
            }

            foreach (System.Xml.XmlNode pnode in pnodelist) {
                String nodename = pnode.Name;
                pnode.Attributes[0].Value.ToString();
                x1 = System.Convert.ToInt32(pnode.Attributes["x1"].Value.ToString()) / 2;
                x2 = System.Convert.ToInt32(pnode.Attributes["x2"].Value.ToString()) / 2;
                y1 = System.Convert.ToInt32(pnode.Attributes["y1"].Value.ToString()) / 2;
                y2 = System.Convert.ToInt32(pnode.Attributes["y2"].Value.ToString()) / 2;
                if (ireadflag == 1 && iregflag >= 0) {
                    int xs1 = x1, xs2 = x2;
                    x1 = LoadDll.new_GetX(x1, ih / 2 - y1, pageid);
                    x2 = LoadDll.new_GetX(x2, ih / 2 - y2, pageid);
                    y1 = ww1 - LoadDll.new_GetY(xs1, ih / 2 - y1, pageid);
                    y2 = ww1 - LoadDll.new_GetY(xs2, ih / 2 - y2, pageid);
                } else if (ireadflag == 1 && iregflag < 0) {
                    x1 = x1 * ww2 * 2 / iw;
                    x2 = x2 * ww2 * 2 / iw;
                    y1 = y1 * ww1 * 2 / ih;
                    y2 = y2 * ww1 * 2 / ih;
                }

                // isMain is required and must be an integer string.
                ismain = System.Convert.ToInt32(pnode.Attributes["isMain"].Value.ToString());
                // Unlike barcodes and subjective areas, the flipped y values are passed as ww1 -
                // y1 then ww1 - y2. The returned index becomes the label id.
                crect = LoadDll.AddSynInfo(pageid, x1, ww1 - y1, x2, ww1 - y2, DefOmrType.TYPE_SYN);
                String nodetext = "";
                // Only when getpara.istxsl is above 1 does isMain 1 make the point the main one
                // via SetMainSyn and give it the 差异标记点 text. Otherwise isMain is ignored and the
                // point is an ordinary 标记点.
                if (getpara.istxsl > 1 && ismain == 1) {
                    LoadDll.SetMainSyn(crect);
                    nodetext = String.Format("差异标记点{0:D2}", seqno);
                    syntreenode = treeView1.SelectedNode.Nodes.Add(nodetext);
                    Label newSynlabel = basefrm.CreateNewBtn((System.UInt16)crect, x1, y1, x2 - x1, y2 - y1, "差异标记点", basefrm, 0);
                    GlobalX.AddNodeInfo(basefrm, "差异标记点", pageid, syntreenode, DefNodeData.NODE_OMR, newSynlabel);
                } else {
                    nodetext = String.Format("标记点{0:D2}", seqno);
                    syntreenode = treeView1.SelectedNode.Nodes.Add(nodetext);
                    Label newSynlabel = basefrm.CreateNewBtn((System.UInt16)crect, x1, y1, x2 - x1, y2 - y1, "标记点", basefrm, 0);
                    GlobalX.AddNodeInfo(basefrm, "标记点", pageid, syntreenode, DefNodeData.NODE_OMR, newSynlabel);
                }
                treeView1.ExpandAll();
                // seqno starts at 1 and increments after use, giving 01, 02 and so on.
                seqno++;
            }

        }//辅助定位 标记点 添加
        private void readocrInfo(System.Xml.XmlNode node, System.Byte pageid, int iw, int ih) {
            System.UInt16 ocrid = 0;
            System.UInt16 zgtid = 0;
            int x1 = 0, y1 = 0, x2 = 0, y2 = 0;

            int seqno = 0;
            int zgtseqno = 0;
            System.Xml.XmlNodeList pnodelist = node.ChildNodes;
            BasePicFrm basefrm = (BasePicFrm)GlobalX.GetFormByPageid(pageid);

            int ww1 = ih / 2;
            int ww2 = iw / 2;
            if (ireadflag == 1) {
                ww1 = basefrm.g_srcH;
                ww2 = basefrm.g_srcW;
            }


            foreach (System.Xml.XmlNode pnode in pnodelist) {
                // DefOcr and the getpara copies are overwritten for each child, so after the loop
                // they hold the last OCR box's values.
                DefOcr.RegCnt = (byte)int.Parse(pnode.Attributes["boxCount"].Value.ToString());
                DefOcr.Used = 1;
                double dfullscore = Convert.ToDouble(pnode.Attributes["fullScore"].Value.ToString());
                int ifullscore = (int)System.Math.Round(dfullscore);
                DefOcr.Score = (byte)ifullscore;
                getpara.ocrregcnt = DefOcr.RegCnt;
                getpara.ocrused = DefOcr.Used;
                getpara.ocrscore = DefOcr.Score;
                x1 = System.Convert.ToInt32(pnode.Attributes["x1"].Value.ToString()) / 2;
                x2 = System.Convert.ToInt32(pnode.Attributes["x2"].Value.ToString()) / 2;
                y1 = System.Convert.ToInt32(pnode.Attributes["y1"].Value.ToString()) / 2;
                y2 = System.Convert.ToInt32(pnode.Attributes["y2"].Value.ToString()) / 2;
                if (ireadflag == 1 && iregflag >= 0) {
                    int xs1 = x1, xs2 = x2;
                    x1 = LoadDll.new_GetX(x1, ih / 2 - y1, pageid);
                    x2 = LoadDll.new_GetX(x2, ih / 2 - y2, pageid);
                    y1 = ww1 - LoadDll.new_GetY(xs1, ih / 2 - y1, pageid);
                    y2 = ww1 - LoadDll.new_GetY(xs2, ih / 2 - y2, pageid);
                } else if (ireadflag == 1 && iregflag < 0) {
                    x1 = x1 * ww2 * 2 / iw;
                    x2 = x2 * ww2 * 2 / iw;
                    y1 = y1 * ww1 * 2 / ih;
                    y2 = y2 * ww1 * 2 / ih;
                }
                System.Windows.Forms.TreeNode relatednode = GlobalX.GetFaceNodeByPageid(pageid);
                String nodetext = String.Format("OCR{0:D2}", seqno = seqno + 1);
                relatednode = relatednode.Nodes.Add(nodetext);
                // A score child node is added only when the score is above 0.
                if (DefOcr.Score > 0) {
                    relatednode.Nodes.Add(DefOcr.Score.ToString());
                }
                // The returned id is saved in getpara.OcrId, which the first related subjective
                // area links to below.
                ocrid = (System.UInt16)LoadDll.AddOcrInfoA(pageid, x1, ww1 - y2, x2, ww1 - y1, DefOcr.RegCnt, DefOcr.Used, DefOcr.Score);
                getpara.OcrId = ocrid;
                Label newocrlabel = basefrm.CreateNewBtn(ocrid, x1, y1, x2 - x1, y2 - y1, "OCR", basefrm, 0);
                GlobalX.AddNodeInfo(basefrm, "", pageid, relatednode, DefNodeData.NODE_OMR, newocrlabel);

                treeView1.ExpandAll();

                // OCR相关线绑定
                String nodename = pnode.Name;
                String str_fullScore = pnode.Attributes["fullScore"].Value.ToString();          //满分
                String str_scoreStep = pnode.Attributes["scoreStep"].Value.ToString();          //给分步长
                String str_relatedOutId = pnode.Attributes["relatedOutId"].Value.ToString();    //相关输出ID
                String str_name = pnode.Attributes["name"].Value.ToString();                    //名称
                // Shares istbh with readstructInfo, so OCR rows and structure rows draw from one
                // number sequence.
                istbh++;
                String sql = String.Format("insert {0}.t_{1}_zgtxxb (KMDM,STBH,STMC,STMF,TXQY,DFDSL,DFDMC,DFDFS) values ('{2}','{3}','{4}',{5},'{6}','{7}','{4}','{5}')", getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, istbh, SqlText(str_name), SqlNumber(str_fullScore), SqlText(str_relatedOutId), "1");
                zgt_xmlsqls.Add(sql);

                //获取节点信息 相关节点
                nodetext = pnode.Attributes["relatedOutId"].Value.ToString();
                // relatedOutId is comma-separated, e.g. "12,13" gives two areas. Spaces are kept,
                // so "12, 13" searches for outId=' 13'.
                string[] relOutId = nodetext.Split(',');

                for (int i = 0; i < relOutId.Count(); i++) {
                    string strexpression = string.Format(@"//*[@outId='{0}']", relOutId[i]);
                    // SelectSingleNode searches the whole loaded doc for any element with that
                    // outId and returns the first match in document order. doc must be loaded
                    // before this runs.
                    System.Xml.XmlNode relatedXNode = doc.SelectSingleNode(strexpression);
                    System.Byte pg = pageid;
                    // If the node or pageIndex is missing, or the value does not fit a byte, the
                    // exception is swallowed and pg stays the OCR box's page.
                    try {
                        pg = Convert.ToByte(relatedXNode.Attributes["pageIndex"].Value.ToString());
                    } catch (Exception) {
                    }

                    if (relatedXNode != null) {
                        x1 = System.Convert.ToInt32(relatedXNode.Attributes["x1"].Value.ToString()) / 2;
                        x2 = System.Convert.ToInt32(relatedXNode.Attributes["x2"].Value.ToString()) / 2;
                        y1 = System.Convert.ToInt32(relatedXNode.Attributes["y1"].Value.ToString()) / 2;
                        y2 = System.Convert.ToInt32(relatedXNode.Attributes["y2"].Value.ToString()) / 2;
                        // The mapping uses pg, but ww1, ww2, iw and ih stay those of the OCR box's
                        // page.
                        if (ireadflag == 1 && iregflag >= 0) {
                            int xs1 = x1, xs2 = x2;
                            x1 = LoadDll.new_GetX(x1, ih / 2 - y1, pg);
                            x2 = LoadDll.new_GetX(x2, ih / 2 - y2, pg);
                            y1 = ww1 - LoadDll.new_GetY(xs1, ih / 2 - y1, pg);
                            y2 = ww1 - LoadDll.new_GetY(xs2, ih / 2 - y2, pg);
                        } else if (ireadflag == 1 && iregflag < 0) {
                            x1 = x1 * ww2 * 2 / iw;
                            x2 = x2 * ww2 * 2 / iw;
                            y1 = y1 * ww1 * 2 / ih;
                            y2 = y2 * ww1 * 2 / ih;
                        }
                        str_relatedOutId = relOutId[i];
                        // This QYWZ has only page and corners, without the half-size and trailing
                        // 1 that readtextInfo adds.
                        string strQYWZ = String.Format("{0}:{1};{2};{3};{4}", pg, x1, y1, x2, y2);
                        String areasql = String.Format("insert {0}.t_{1}_txqyxxb (KMDM,QYID,QYMC,QYWZ) values ('{2}',{3},'{3}','{4}')", getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, SqlNumber(str_relatedOutId), strQYWZ);
                        zgt_xmlsqls.Add(areasql);

                        BasePicFrm basefrmtmp = (BasePicFrm)GlobalX.GetFormByPageid(pg);
                        // The converted id is kept in both the txtoutid field and DefTxt.Outid.
                        txtoutid = (System.Byte)System.Convert.ToInt32(str_relatedOutId);
                        DefTxt.Outid = txtoutid;
                        // The first id creates the main area with flag 0, linked to getpara.OcrId,
                        // and its id becomes DefTxt.selectid. Later ids are added with flag 1 and
                        // link to that selectid.
                        if (i == 0) { //第一个 创建 其他创建关联
                            zgtid = (System.UInt16)LoadDll.AddZgt(pg, x1, ww1 - y2, x2, ww1 - y1, DefTxt.Outid, 0, (System.UInt16)getpara.OcrId);

                            DefTxt.selectid = zgtid;

                            // zgtseqno is shared by main and extension areas, so "12,13" gives
                            // 主观题01 and then 扩展主观题02.
                            nodetext = String.Format("主观题{0:D2}", zgtseqno = zgtseqno + 1);
                            relatednode = GlobalX.GetFaceNodeByPageid(pg);
                            relatednode = relatednode.Nodes.Add(nodetext);
                            nodetext = String.Format("满分{0}", DefOcr.Score);
                            relatednode.Nodes.Add(nodetext);
                            nodetext = String.Format("主观题----输出区域号{0}", DefTxt.Outid);
                            relatednode.Nodes.Add(nodetext);
                            Label newZgtlabel = basefrmtmp.CreateNewBtn(zgtid, x1, y1, x2 - x1, y2 - y1, nodetext, basefrmtmp, 0);
                            GlobalX.AddNodeInfo(basefrmtmp, "", pg, relatednode, DefNodeData.NODE_OMR, newZgtlabel);
                            // The main area carries the OCR score with flags 0, 0. Extensions
                            // below get score 0, flag 1 and the main id.
                            GlobalX.AddSelItemA(zgtid, DefTxt.Outid.ToString(), DefOcr.Score, 0, 0);
                        } else {
                            zgtid = (System.UInt16)LoadDll.AddZgt(pg, x1, ww1 - y2, x2, ww1 - y1, DefTxt.Outid, 1, DefTxt.selectid);
                            nodetext = String.Format("扩展主观题{0:D2}", zgtseqno = zgtseqno + 1);
                            relatednode = GlobalX.GetFaceNodeByPageid(pg);
                            relatednode = relatednode.Nodes.Add(nodetext);
                            nodetext = String.Format("主观题----输出区域号{0}", DefTxt.Outid);
                            relatednode.Nodes.Add(nodetext);
                            Label newZgtlabel = basefrmtmp.CreateNewBtn(zgtid, x1, y1, x2 - x1, y2 - y1, nodetext, basefrmtmp, 0);
                            GlobalX.AddNodeInfo(basefrmtmp, "", pg, relatednode, DefNodeData.NODE_OMR, newZgtlabel);
                            GlobalX.AddSelItemA(zgtid, DefTxt.Outid.ToString(), 0, 1, DefTxt.selectid);
                        }
                    } else {
                        // A missing area only shows a message, which includes the XPath used, and
                        // the loop goes on to the next id.
                        MessageBox.Show("文件中没找到" + (strexpression) + "的图像区域定义");
                    }


                }


            }
        }


    }
}

/*
 * Turns a region dragged on a page view into OMR questions. btnOK_Click gets rows×cols boxes from
 * FindBoxes in source pixels, with Y counted up from the bottom. It slices them into groups of
 * numXt boxes along the chosen directions and hands each group to AddGroup, which registers it
 * through LoadDll and adds its buttons and tree nodes. Defaults come from the static BasePicFrm
 * fields, and DataFormat keeps the last option characters between dialogs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace FormatDef
{
    //定义客观题/OMR分数: 在框选区域内找出OMR框, 按行列和方向分成小题
    public partial class OmrDef : Form
    {
        /// <summary>
        /// One option character per slot; btnOK_Click rewrites all 26 slots, and the constructor
        /// rebuilds custom option text from them.
        /// </summary>
        public static string[] DataFormat = new string[26];

        /// <summary>
        /// Parallel to usedCode: the cmbUsed index picks the code at the same position, so both
        /// arrays must keep one order and length.
        /// </summary>
        internal static string[] usedText = { "客观题", "关键字", "缺考", "违纪", "座号", "选做题", "科目", "试卷类型", "检测点" };
        private static byte[] usedCode = { DefOmrType.TYPE_OBJ, DefOmrType.TYPE_SND, DefOmrType.TYPE_NOEXAM, DefOmrType.TYPE_CHEAT, DefOmrType.TYPE_SEATNO, DefOmrType.TYPE_JUKU_SELQ, DefOmrType.TYPE_TMKSDM, DefOmrType.TYPE_TMKSLX, DefOmrType.TYPE_CHECK };
        internal static string[] fmts = { "ABCDEFGHIJKLMNOPQRSTUVWXYZ", "0123456789", "TF", "" };

        private BasePicFrm frm;
        private float x1, y1, x2, y2;
        private ComboBox cmbUsed, cmbSel, cmbDirect, cmbThDirect, cmbFormat;
        private NumericUpDown numRows, numCols, numXt, numStart, numFull, numStep;
        private TextBox txtOptions, txtScore;
        private Button btnOK, btnCancel;

        public OmrDef(BasePicFrm frm, float x1, float y1, float x2, float y2, float srcH, float srcW)
        {
            this.frm = frm;
            this.x1 = x1; this.y1 = y1; this.x2 = x2; this.y2 = y2;
            InitializeComponent();
            if (getpara.iomrdylx == 1)
            {
                this.Text = "定义OMR分数";
                cmbUsed.Items.Add("打分");
                cmbUsed.SelectedIndex = 0;
            }
            else
            {
                cmbUsed.Items.AddRange(usedText);
                cmbUsed.SelectedIndex = BasePicFrm.UsedType;
            }
            cmbSel.SelectedIndex = BasePicFrm.OptionType;
            cmbDirect.SelectedIndex = BasePicFrm.SelDirectIndex;
            cmbThDirect.SelectedIndex = BasePicFrm.ThDeirctinIndex;
            // This assignment fires cmbFormat_SelectedIndexChanged, which fills txtOptions for the
            // three built-in formats; for the custom format the next lines restore the DataFormat
            // characters instead.
            cmbFormat.SelectedIndex = BasePicFrm.SelFormatIndex;
            if (BasePicFrm.XtCnt > 0) numXt.Value = BasePicFrm.XtCnt;
            if (DataFormat[0] != "" && BasePicFrm.SelFormatIndex == 3) txtOptions.Text = string.Concat(DataFormat);
            // One after the frame's OmrCnt; for objective questions btnOK_Click sets OmrCnt back
            // to the chosen start minus one.
            numStart.Value = frm.OmrCnt + 1;
        }

        private void cmbFormat_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cmbFormat.SelectedIndex < 3) txtOptions.Text = fmts[cmbFormat.SelectedIndex];
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            int R = (int)numRows.Value, C = (int)numCols.Value, K = (int)numXt.Value;
            bool byRow = cmbDirect.SelectedIndex == 0;
            // With horizontal options (index 0) each line is a row of C boxes, otherwise a column
            // of R boxes.
            int lines = byRow ? R : C, len = byRow ? C : R;
            string opts = txtOptions.Text.Trim();
            string[] scores = txtScore.Text.Trim().Split('|');
            // opts "ABCD" gives "A".."D" in slots 0–3 and empty strings in slots 4–25.
            for (int i = 0; i < DataFormat.Length; i++)
            {
                DataFormat[i] = i < opts.Length ? opts[i].ToString() : "";
            }
            byte used = getpara.iomrdylx == 1 ? DefOmrType.TYPE_SCORE_ZGTDMZK : usedCode[cmbUsed.SelectedIndex];
            byte sel = (byte)cmbSel.SelectedIndex;
            string[] texts = getpara.iomrdylx == 1 ? scores : DataFormat;
            if (used == DefOmrType.TYPE_OBJ) frm.OmrCnt = (int)numStart.Value - 1;

            Rectangle[] boxes = FindBoxes(frm, x1, y1, x2, y2, R, C);
            // Integer division: len 10 and K 4 give 2 blocks, and the last 2 boxes of each line
            // get no question; K is at least 1 from numXt.
            int blks = len / K;
            //题号方向与选项方向相同时先走完一行(列)
            bool lineOuter = byRow == (cmbThDirect.SelectedIndex == 0);
            for (int q = 0; q < lines * blks; q++)
            {
                int line = lineOuter ? q / blks : q % lines;
                int blk = lineOuter ? q % blks : q / lines;
                Rectangle[] rs = new Rectangle[K];
                for (int k = 0; k < K; k++)
                {
                    rs[k] = byRow ? boxes[line * C + blk * K + k] : boxes[(blk * K + k) * C + line];
                }
                // chars is indexed once per box, so txtOptions needs at least K characters; in
                // scoring mode the '|'-split score list needs at least K entries too.
                AddGroup(frm, used, sel, rs, opts, texts, txtScore.Text.Trim(), (double)numFull.Value, (double)numStep.Value);
            }
            DialogResult = DialogResult.OK;
        }

        /*
         * 功能: 在区域(显示坐标)内找rows×cols个OMR框, 从上到下、从左到右排列
         * 返回值: 原图坐标的框, Y为下边(左下角为原点); 识别不全时平均划分区域
         */
        internal static Rectangle[] FindBoxes(BasePicFrm frm, float x1, float y1, float x2, float y2, int rows, int cols)
        {
            int ax1 = (int)(x1 / frm.rate), ax2 = (int)(x2 / frm.rate);
            // Dividing by rate converts display to source pixels, and Y is flipped to a
            // bottom-left origin: srcH 1000, rate 0.5, y1 100, y2 300 give ay1 400 and ay2 800.
            int ay1 = (int)((frm.g_srcH * frm.rate - y2) / frm.rate), ay2 = (int)((frm.g_srcH * frm.rate - y1) / frm.rate);
            Rectangle[] rs = new Rectangle[rows * cols];
            int idx = GlobalX.GetBuffManageIndex(GlobalX.GetPageidByForm(frm));
            byte[] omrbuf = new byte[(idx < 0 ? 0 : mainFrm.BmpBuffM[idx].imglen) + 1024];
            int omrlen = 0;
            int n = idx < 0 ? 0 : LoadDll.GetOmrArea(mainFrm.BmpBuffM[idx].imglen, newFormat.dpi, ax1, ay1, ax2, ay2, cols, rows, mainFrm.BmpBuffM[idx].ImgBuf, omrbuf, ref omrlen);
            // Detected boxes are used only when exactly rows×cols are found; a missing image
            // buffer (idx below 0) or any other count falls back to the even grid.
            if (n == rows * cols)
            {
                List<Rectangle> found = new List<Rectangle>();
                for (int i = 0; i < n; i++)
                {
                    found.Add(Rectangle.FromLTRB(LoadDll.GetRegOmrPointPosX1(i), LoadDll.GetRegOmrPointPosY1(i), LoadDll.GetRegOmrPointPosX2(i), LoadDll.GetRegOmrPointPosY2(i)));
                }
                // With Y counting upward, the largest Bottom is the top row; each block of cols
                // boxes is then sorted left to right, so the rows must not overlap vertically.
                found = found.OrderByDescending(b => b.Bottom).ToList();
                for (int r = 0; r < rows; r++)
                {
                    found.GetRange(r * cols, cols).OrderBy(b => b.X).ToArray().CopyTo(rs, r * cols);
                }
                return rs;
            }
            // Each box is inset to the middle three fifths of its cell's width and half of its
            // height: w 100 puts column 1 at ax1 + 120 with width 60, and row 0 lies just under
            // ay2.
            float w = (ax2 - ax1) / (float)cols, h = (ay2 - ay1) / (float)rows;
            for (int r = 0; r < rows; r++)
            {
                for (int c = 0; c < cols; c++)
                {
                    rs[r * cols + c] = new Rectangle((int)(ax1 + c * w + w / 5), (int)(ay2 - (r + 1) * h + h / 4), (int)(w * 3 / 5), (int)(h / 2));
                }
            }
            return rs;
        }

        /*
         * 功能: 加一组OMR(一个小题): 格式中的OMR信息、分数和各点, 图上的按钮, 树节点
         * 参数: rs原图坐标的框, chars各点输出字符, texts按钮文字, scores/mf/bc打分用
         */
        internal static ushort AddGroup(BasePicFrm frm, byte used, byte sel, Rectangle[] rs, string chars, string[] texts, string scores, double mf, double bc)
        {
            byte pageid = GlobalX.GetPageidByForm(frm);
            ushort omrid = (ushort)LoadDll.AddOmrInfo(pageid, used, sel);
            if (used == DefOmrType.TYPE_SCORE_ZGTDMZK)
            {
                LoadDll.AddOmrScore(omrid, scores, mf, bc);
                mainFrm.dmff = mf;
            }
            string name = used == DefOmrType.TYPE_SCORE_ZGTDMZK ? "OMR打分" : used == DefOmrType.TYPE_CHECK ? "OMR检测点" : used == DefOmrType.TYPE_OBJ ? "OMR" : used == DefOmrType.TYPE_SND ? "OMR关键字" : "OMR其他";
            TreeNode posnode = GlobalX.GetFaceNodeByForm(frm);
            // The frame's objective and keyword nodes are created once, by the first group of that
            // type, and are reused afterwards.
            if (frm.OmrNode == null && used == DefOmrType.TYPE_OBJ)
            {
                frm.OmrNode = posnode.Nodes.Add(posnode.Parent.Text + posnode.Text + "客观题");
                GlobalX.AddNodeInfo(frm, "客观题", pageid, frm.OmrNode, DefNodeData.NODE_OMR, null);
            }
            if (frm.KeyNode == null && used == DefOmrType.TYPE_SND)
            {
                frm.KeyNode = posnode.Nodes.Add("OMR关键字");
                GlobalX.AddNodeInfo(frm, "OMR关键字", pageid, frm.KeyNode, DefNodeData.NODE_OMR, null);
            }
            for (int k = 0; k < rs.Length; k++)
            {
                Rectangle r = rs[k];
                ushort pt = (ushort)LoadDll.AddOmrPoint(omrid, (byte)chars[k], r.X + r.Width / 2, r.Y + r.Height / 2, r.X, r.Y, r.Right, r.Bottom);
                // Converts back to display coordinates: Bottom is the upper edge in bottom-up
                // source pixels, so srcH minus Bottom, scaled by rate, is the button's top.
                Label btn = frm.mainform.CreateOmrBtn(pt, (int)(r.X * frm.rate), (int)((frm.g_srcH - r.Bottom) * frm.rate), (int)(r.Width * frm.rate), (int)(r.Height * frm.rate),
                    used == DefOmrType.TYPE_CHECK ? "" : texts[k], name, sel, frm);
                if (k == 0) frm.mainform.OmrBtn = btn;
            }
            frm.mainform.AddOmrTypeToTree(used, pageid, omrid, frm, sel);
            frm.DragCtrl.initProperty(frm.pictureBox1);
            return omrid;
        }

        /// <summary>
        /// Captions and editors pair by index and sit 32 pixels apart; scoring mode appends three
        /// rows, and the dialog height follows the row count.
        /// </summary>
        private void InitializeComponent()
        {
            this.cmbUsed = new ComboBox();
            this.cmbSel = new ComboBox();
            this.cmbDirect = new ComboBox();
            this.cmbThDirect = new ComboBox();
            this.cmbFormat = new ComboBox();
            this.numRows = new NumericUpDown();
            this.numCols = new NumericUpDown();
            this.numXt = new NumericUpDown();
            this.numStart = new NumericUpDown();
            this.numFull = new NumericUpDown();
            this.numStep = new NumericUpDown();
            this.txtOptions = new TextBox();
            this.txtScore = new TextBox();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            List<string> caps = new List<string> { "用途：", "选择类型：", "行数：", "列数：", "选项方向：", "题号方向：", "每题选项数：", "选项格式：", "选项：", "起始题号：" };
            List<Control> edits = new List<Control> { cmbUsed, cmbSel, numRows, numCols, cmbDirect, cmbThDirect, numXt, cmbFormat, txtOptions, numStart };
            if (getpara.iomrdylx == 1)
            {
                caps.AddRange(new[] { "各选项分值(|分隔)：", "满分：", "步长：" });
                edits.AddRange(new Control[] { txtScore, numFull, numStep });
            }
            for (int i = 0; i < caps.Count; i++)
            {
                Label lb = new Label();
                lb.AutoSize = true;
                lb.Location = new Point(20, 22 + i * 32);
                lb.Text = caps[i];
                edits[i].Location = new Point(160, 18 + i * 32);
                edits[i].Size = new Size(200, 21);
                this.Controls.Add(lb);
                this.Controls.Add(edits[i]);
            }
            foreach (ComboBox cb in new[] { cmbUsed, cmbSel, cmbDirect, cmbThDirect, cmbFormat })
            {
                cb.DropDownStyle = ComboBoxStyle.DropDownList;
            }
            this.cmbUsed.Name = "cmbUsed";
            this.cmbSel.Name = "cmbSel";
            this.cmbSel.Items.AddRange(new object[] { "单选", "多选" });
            this.cmbDirect.Name = "cmbDirect";
            this.cmbDirect.Items.AddRange(new object[] { "横向", "纵向" });
            this.cmbThDirect.Name = "cmbThDirect";
            this.cmbThDirect.Items.AddRange(new object[] { "横向", "纵向" });
            this.cmbFormat.Name = "cmbFormat";
            this.cmbFormat.Items.AddRange(new object[] { "A B C D ...", "0 1 2 3 ...", "T F", "自定义" });
            this.cmbFormat.SelectedIndexChanged += new EventHandler(this.cmbFormat_SelectedIndexChanged);
            this.numRows.Name = "numRows";
            this.numRows.Minimum = 1;
            this.numRows.Maximum = 100;
            this.numRows.Value = 1;
            this.numCols.Name = "numCols";
            this.numCols.Minimum = 1;
            this.numCols.Maximum = 100;
            this.numCols.Value = 4;
            this.numXt.Name = "numXt";
            this.numXt.Minimum = 1;
            this.numXt.Maximum = 26;
            this.numXt.Value = 4;
            this.numStart.Name = "numStart";
            this.numStart.Minimum = 1;
            this.numStart.Maximum = 999;
            this.txtOptions.Name = "txtOptions";
            this.txtScore.Name = "txtScore";
            this.txtScore.Text = "1|2|3|4";
            this.numFull.Name = "numFull";
            this.numFull.Maximum = 255;
            this.numFull.Value = 4;
            this.numStep.Name = "numStep";
            this.numStep.DecimalPlaces = 1;
            this.numStep.Increment = 0.5m;
            this.numStep.Value = 1;
            int bottom = 30 + caps.Count * 32;
            this.btnOK.Location = new Point(90, bottom);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(90, 28);
            this.btnOK.Text = "确定";
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(220, bottom);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(90, 28);
            this.btnCancel.Text = "取消";
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(400, bottom + 48);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Name = "OmrDef";
            this.Text = "定义客观题";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

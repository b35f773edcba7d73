/*
 * Repeats or copies OMR groups on a page. ReadChecked turns the checked buttons on this form into
 * group snapshots in source pixels with a bottom-left origin, and Paste offsets a snapshot and
 * recreates it through OmrDef.AddGroup. OmrCopy stores snapshots and an anchor in statics, so a
 * later instance's OmrPaste can place them relative to its own anchor; the dialog's OK pastes the
 * checked groups numCnt times at growing offsets.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace FormatDef
{
    //生成OMR区域: 按选中的OMR小题重复生成; 复制/粘贴OMR小题
    public partial class OmrCreate : Form
    {
        //复制下来的一组OMR, 框为原图坐标(左下角为原点)
        private class OmrGroup
        {
            public byte used, sel;
            public Rectangle[] rs;
            public string chars;
            public string[] texts;
            public string scores;
            public double mf, bc;
        }
        /// <summary>
        /// Static so a copy survives after this dialog instance is discarded.
        /// </summary>
        private static List<OmrGroup> copied = new List<OmrGroup>();
        private static int copyX, copyY;

        private BasePicFrm frm;
        private float x1, y1;
        private NumericUpDown numCnt, numDx, numDy;
        private Button btnOK, btnCancel;

        public void OmrCopy()
        {
            copied = ReadChecked();
            copyX = (int)(x1 / frm.rate);
            // The anchor uses the same bottom-left origin as the stored rectangles: g_srcH 3000
            // and display y 200 at rate 0.5 give 2600.
            copyY = (int)(frm.g_srcH - y1 / frm.rate);
        }

        public void OmrPaste()
        {
            // Offset equals new anchor minus copy anchor: copied at (100,2600) and pasted at
            // (300,2400) moves by (200,-200).
            Paste(copied, (int)(x1 / frm.rate) - copyX, (int)(frm.g_srcH - y1 / frm.rate) - copyY);
        }

        public OmrCreate(BasePicFrm frm, float x1, float y1, float x2, float y2, float srcH, float srcW)
        {
            this.frm = frm;
            this.x1 = x1; this.y1 = y1;
            InitializeComponent();
            // Default vertical step is the selection height in source pixels, capped at the
            // spinner's maximum.
            numDy.Value = Math.Min(numDy.Maximum, (decimal)((y2 - y1) / frm.rate));
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            List<OmrGroup> groups = ReadChecked();
            for (int i = 1; i <= numCnt.Value; i++)
            {
                // Copy i shifts by i steps; y is negated because moving down the page lowers y in
                // a bottom-left origin.
                Paste(groups, (int)(i * numDx.Value), -(int)(i * numDy.Value));
            }
            DialogResult = DialogResult.OK;
        }

        //读出本页选中按钮所属的各组OMR
        private List<OmrGroup> ReadChecked()
        {
            List<OmrGroup> groups = new List<OmrGroup>();
            List<int> ids = new List<int>();
            foreach (int i in BasePicFrm.checkedbtn)
            {
                int omrid = LoadDll.GetOmrinfoByOmrPoint(BasePicFrm.btnmanage[i].blockid);
                // Restricted to this form, and deduplicated because several checked points can
                // belong to one group.
                if (BasePicFrm.btnmanage[i].Frm == frm && omrid > 0 && !ids.Contains(omrid)) ids.Add(omrid);
            }
            foreach (int omrid in ids)
            {
                OmrGroup g = new OmrGroup();
                List<Rectangle> rs = new List<Rectangle>();
                List<string> texts = new List<string>();
                StringBuilder chars = new StringBuilder(), sb = new StringBuilder(200);
                g.used = (byte)LoadDll.GetUsedByOmrinfoId((ushort)omrid);
                g.sel = (byte)LoadDll.GetOmrSelType((ushort)omrid);
                // Score strings and full marks exist only for score-type groups; others keep an
                // empty string and zeros.
                if (g.used == DefOmrType.TYPE_SCORE_ZGTDMZK) LoadDll.GetOmrScore((ushort)omrid, sb, ref g.mf, ref g.bc);
                g.scores = sb.ToString();
                int pt, j = 0;
                // Point ids are fetched by index until a non-positive id ends the group.
                while ((pt = LoadDll.GetNextOmrPointId((ushort)omrid, j++)) > 0)
                {
                    int cx = 0, cy = 0, a = 0, b = 0, c = 0, d = 0;
                    char ch = ' ';
                    LoadDll.GetOmrPointInfo((ushort)pt, ref cx, ref cy, ref ch);
                    LoadDll.GetBlockPos((ushort)pt, ref a, ref b, ref c, ref d);
                    // Coordinates are kept as the format stores them, so only offsets are applied
                    // to them later.
                    rs.Add(Rectangle.FromLTRB(a, b, c, d));
                    chars.Append(ch);
                    Label btn = GlobalX.GetBtnByBlockid((ushort)pt);
                    // The visible label text is preferred; the point's character is used when no
                    // label exists.
                    texts.Add(btn == null ? ch.ToString() : btn.Text);
                }
                g.rs = rs.ToArray();
                g.chars = chars.ToString();
                g.texts = texts.ToArray();
                groups.Add(g);
            }
            return groups;
        }

        private void Paste(List<OmrGroup> groups, int dx, int dy)
        {
            foreach (OmrGroup g in groups)
            {
                // Rectangle is a struct, so the cloned array lets repeated pastes each start from
                // the unshifted snapshot.
                Rectangle[] rs = (Rectangle[])g.rs.Clone();
                for (int k = 0; k < rs.Length; k++) rs[k].Offset(dx, dy);
                OmrDef.AddGroup(frm, g.used, g.sel, rs, g.chars, g.texts, g.scores, g.mf, g.bc);
            }
        }

        /// <summary>
        /// All three spinners get 5000 as maximum in the loop; numCnt is then lowered to 100 and
        /// both offsets allow negatives.
        /// </summary>
        private void InitializeComponent()
        {
            this.numCnt = new NumericUpDown();
            this.numDx = new NumericUpDown();
            this.numDy = new NumericUpDown();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            string[] caps = { "生成组数：", "横向间距(像素)：", "纵向间距(像素)：" };
            NumericUpDown[] edits = { numCnt, numDx, numDy };
            for (int i = 0; i < caps.Length; i++)
            {
                Label lb = new Label();
                lb.AutoSize = true;
                lb.Location = new Point(30, 28 + i * 36);
                lb.Text = caps[i];
                edits[i].Location = new Point(160, 24 + i * 36);
                edits[i].Size = new Size(180, 21);
                edits[i].Maximum = 5000;
                this.Controls.Add(lb);
                this.Controls.Add(edits[i]);
            }
            this.numCnt.Name = "numCnt";
            this.numCnt.Minimum = 1;
            this.numCnt.Maximum = 100;
            this.numCnt.Value = 1;
            this.numDx.Name = "numDx";
            this.numDx.Minimum = -5000;
            this.numDy.Name = "numDy";
            this.numDy.Minimum = -5000;
            this.btnOK.Location = new Point(90, 145);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(90, 28);
            this.btnOK.Text = "生成";
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(220, 145);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(90, 28);
            this.btnCancel.Text = "取消";
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(400, 195);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Name = "OmrCreate";
            this.Text = "生成OMR区域";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

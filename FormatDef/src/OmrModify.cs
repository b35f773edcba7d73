/*
 * Changes one OMR group's single/multiple choice and moves the group. btnOK_Click writes the new
 * choice type while keeping the group's existing use. It then deletes every point and its button
 * and re-adds them, shifted by the difference between the entered and the original top-left corner
 * converted to source pixels. rtnflg and OmrBtn report the result to the caller.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FormatDef
{
    //修改OMR: 单选/多选和位置, 重建该小题的各点和按钮
    public partial class OmrModify : Form
    {
        public bool rtnflg = false;
        public Label OmrBtn = null;

        private BasePicFrm frm;
        private int x, y;
        private ushort omrinfoid;
        private ComboBox cmbSel;
        private NumericUpDown numX, numY;
        private Button btnOK, btnCancel;

        public OmrModify(BasePicFrm frm, int x, int y, int otype, int iseltype, ushort omrinfoid)
        {
            this.frm = frm;
            this.x = x; this.y = y;
            this.omrinfoid = omrinfoid;
            InitializeComponent();
            this.Text = otype == DefOmrType.TYPE_SND ? "修改OMR--关键字" : "修改OMR--客观题";
            cmbSel.SelectedIndex = iseltype == 1 ? 1 : 0;
            numX.Value = x;
            numY.Value = y;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            byte sel = (byte)cmbSel.SelectedIndex;
            // Display offsets become source offsets; Y is subtracted because source Y grows
            // upward: rate 0.5 and numY 10 larger give dy 20, so every Y becomes 20 smaller.
            int dx = (int)(((int)numX.Value - x) / frm.rate), dy = (int)(((int)numY.Value - y) / frm.rate);
            LoadDll.SetOmrInfo(omrinfoid, (byte)LoadDll.GetUsedByOmrinfoId(omrinfoid), sel);
            //按新位置重加各点(点的中心随之更新), 原按钮换成新按钮
            System.Collections.Generic.List<int> pts = new System.Collections.Generic.List<int>();
            int pt;
            while ((pt = LoadDll.GetNextOmrPointId(omrinfoid, pts.Count)) > 0) pts.Add(pt);
            foreach (int id in pts)
            {
                int cx = 0, cy = 0, a = 0, b = 0, c = 0, d = 0;
                char ch = ' ';
                LoadDll.GetOmrPointInfo((ushort)id, ref cx, ref cy, ref ch);
                LoadDll.GetBlockPos((ushort)id, ref a, ref b, ref c, ref d);
                Label old = GlobalX.GetBtnByBlockid((ushort)id);
                // The caption and name are kept before the old button is disposed, then reused on
                // the new button.
                string text = old.Text, name = old.Name;
                LoadDll.DeletBlock((ushort)id);
                GlobalX.DeleteBtnMByBtn(old);
                old.Dispose();
                ushort newpt = (ushort)LoadDll.AddOmrPoint(omrinfoid, (byte)ch, cx + dx, cy - dy, a + dx, b - dy, c + dx, d - dy);
                Label btn = frm.mainform.CreateOmrBtn(newpt, (int)((a + dx) * frm.rate), (int)((frm.g_srcH - d + dy) * frm.rate), (int)((c - a) * frm.rate), (int)((d - b) * frm.rate),
                    text, name, sel, frm);
                if (OmrBtn == null) OmrBtn = btn;
            }
            frm.DragCtrl.initProperty(frm.pictureBox1);
            rtnflg = true;
            DialogResult = DialogResult.OK;
        }

        private void InitializeComponent()
        {
            this.cmbSel = new ComboBox();
            this.numX = new NumericUpDown();
            this.numY = new NumericUpDown();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            string[] caps = { "选择类型：", "左上角X：", "左上角Y：" };
            Control[] edits = { cmbSel, numX, numY };
            for (int i = 0; i < caps.Length; i++)
            {
                Label lb = new Label();
                lb.AutoSize = true;
                lb.Location = new Point(30, 28 + i * 36);
                lb.Text = caps[i];
                edits[i].Location = new Point(140, 24 + i * 36);
                edits[i].Size = new Size(200, 21);
                this.Controls.Add(lb);
                this.Controls.Add(edits[i]);
            }
            this.cmbSel.Name = "cmbSel";
            this.cmbSel.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbSel.Items.AddRange(new object[] { "单选", "多选" });
            this.numX.Name = "numX";
            this.numX.Minimum = -10000;
            this.numX.Maximum = 10000;
            this.numY.Name = "numY";
            this.numY.Minimum = -10000;
            this.numY.Maximum = 10000;
            this.btnOK.Location = new Point(90, 145);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(90, 28);
            this.btnOK.Text = "确定";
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
            this.Name = "OmrModify";
            this.Text = "修改OMR";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

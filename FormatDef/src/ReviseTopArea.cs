/*
 * Edits a block's rectangle. Loads it with LoadDll.GetBlockPos and on OK saves it with
 * SetBlockPos. It then updates the block's BtnManage entry in the image form's top-down
 * coordinates and moves the on-screen label to match at the form's zoom rate.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FormatDef
{
    //查看修改卷首区: 区域位置(原图坐标, 左下角为原点)
    public partial class ReviseTopArea : Form
    {
        private TreeNode node;
        private Label btn;
        private ushort blockid;
        private NumericUpDown numX1, numY1, numX2, numY2;
        private Button btnOK, btnCancel;

        public ReviseTopArea(TreeNode node)
        {
            this.node = node;
            btn = GlobalX.GetBlockBtnByNode(node);
            blockid = GlobalX.GetBlockidByBtn(btn);
            InitializeComponent();
            int x1 = 0, y1 = 0, x2 = 0, y2 = 0;
            LoadDll.GetBlockPos(blockid, ref x1, ref y1, ref x2, ref y2);
            numX1.Value = x1; numY1.Value = y1; numX2.Value = x2; numY2.Value = y2;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            int x1 = (int)numX1.Value, y1 = (int)numY1.Value, x2 = (int)numX2.Value, y2 = (int)numY2.Value;
            LoadDll.SetBlockPos(blockid, x1, y1, x2, y2);
            BasePicFrm frm = (BasePicFrm)GlobalX.GetFormByNode(node);
            BtnManage bm = BasePicFrm.btnmanage[GlobalX.GetBtnManageIndexByButton(btn)];
            bm.x1 = x1;
            // The bottom-up top edge y2 becomes a top-down y. For example, g_srcH 3000, y1 100 and
            // y2 400 give bm.y1 2600 and height 300.
            bm.y1 = frm.g_srcH - y2;
            bm.width = x2 - x1;
            bm.height = y2 - y1;
            // Every stored value is scaled by frm.rate; at rate 0.5 the example above becomes top
            // 1300 and height 150 on screen.
            btn.Bounds = new Rectangle((int)(bm.x1 * frm.rate), (int)(bm.y1 * frm.rate), (int)(bm.width * frm.rate), (int)(bm.height * frm.rate));
            DialogResult = DialogResult.OK;
        }

        private void InitializeComponent()
        {
            this.numX1 = new NumericUpDown();
            this.numY1 = new NumericUpDown();
            this.numX2 = new NumericUpDown();
            this.numY2 = new NumericUpDown();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            string[] caps = { "左(X1)：", "下(Y1)：", "右(X2)：", "上(Y2)：" };
            NumericUpDown[] edits = { numX1, numY1, numX2, numY2 };
            for (int i = 0; i < caps.Length; i++)
            {
                Label lb = new Label();
                lb.AutoSize = true;
                lb.Location = new Point(30, 28 + i * 36);
                lb.Text = caps[i];
                edits[i].Location = new Point(140, 24 + i * 36);
                edits[i].Size = new Size(200, 21);
                edits[i].Maximum = 20000;
                this.Controls.Add(lb);
                this.Controls.Add(edits[i]);
            }
            this.numX1.Name = "numX1";
            this.numY1.Name = "numY1";
            this.numX2.Name = "numX2";
            this.numY2.Name = "numY2";
            this.btnOK.Location = new Point(90, 175);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(90, 28);
            this.btnOK.Text = "确定";
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(220, 175);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(90, 28);
            this.btnCancel.Text = "取消";
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(400, 225);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Name = "ReviseTopArea";
            this.Text = "查看修改--卷首区";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

/*
 * Shows the digit-count setting of the block behind the given tree node and writes it back only
 * when OK is pressed; Cancel leaves the stored value alone.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FormatDef
{
    //查看修改8字码: 识别位数
    public partial class ReviseCode8 : Form
    {
        private ushort blockid;
        private NumericUpDown numRegCnt;
        private Button btnOK, btnCancel;

        public ReviseCode8(TreeNode node)
        {
            blockid = GlobalX.GetBlockidByBtn(GlobalX.GetBlockBtnByNode(node));
            InitializeComponent();
            byte regcnt = 0;
            LoadDll.GetCode8Info(blockid, ref regcnt);
            numRegCnt.Value = regcnt;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // The byte cast cannot overflow because the spinner's Maximum is 255.
            LoadDll.SetCode8Info(blockid, (byte)numRegCnt.Value);
            DialogResult = DialogResult.OK;
        }

        private void InitializeComponent()
        {
            this.numRegCnt = new NumericUpDown();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            Label lb = new Label();
            lb.AutoSize = true;
            lb.Location = new Point(30, 28);
            lb.Text = "识别位数：";
            this.numRegCnt.Location = new Point(140, 24);
            this.numRegCnt.Size = new Size(200, 21);
            this.numRegCnt.Name = "numRegCnt";
            this.numRegCnt.Maximum = 255;
            this.Controls.Add(lb);
            this.Controls.Add(this.numRegCnt);
            this.btnOK.Location = new Point(90, 70);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(90, 28);
            this.btnOK.Text = "确定";
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(220, 70);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(90, 28);
            this.btnCancel.Text = "取消";
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(400, 120);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Name = "ReviseCode8";
            this.Text = "查看修改--8字码";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

/*
 * Edits a block's OCR settings: box count, purpose and full score. The block id comes from the
 * tree node's block label, the values are read through LoadDll.GetOcrInfoA and written with
 * SetOcrInfoA on OK. The saved purpose and score are also copied into getpara's static fields.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FormatDef
{
    //查看修改OCR: 框数, 用途, 满分
    public partial class ReviseOcr : Form
    {
        private TreeNode node;
        private ushort blockid;
        private NumericUpDown numRegCnt, numScore;
        private ComboBox cmbUsed;
        private Button btnOK, btnCancel;

        public ReviseOcr(TreeNode node)
        {
            this.node = node;
            blockid = GlobalX.GetBlockidByBtn(GlobalX.GetBlockBtnByNode(node));
            InitializeComponent();
            byte regcnt = 0, used = 0, score = 0;
            LoadDll.GetOcrInfoA(blockid, ref regcnt, ref used, ref score);
            // A stored count of 0 is shown as 1, because the spinner's Minimum is 1 and a lower
            // Value would throw.
            numRegCnt.Value = Math.Max(1, (int)regcnt);
            cmbUsed.SelectedIndex = used == 1 ? 0 : 1;
            numScore.Value = score;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            byte used = (byte)(cmbUsed.SelectedIndex == 0 ? 1 : 0);
            // The score is kept only when purpose index 0 is chosen (used == 1); any other purpose
            // saves 0.
            byte score = (byte)(used == 1 ? numScore.Value : 0);
            LoadDll.SetOcrInfoA(blockid, (byte)numRegCnt.Value, used, score);
            getpara.ocrused = used;
            getpara.ocrscore = score;
            //分数显示在第一个子节点
            if (used == 1 && node.Nodes.Count == 0) node.Nodes.Add("");
            DialogResult = DialogResult.OK;
        }

        private void InitializeComponent()
        {
            this.numRegCnt = new NumericUpDown();
            this.cmbUsed = new ComboBox();
            this.numScore = new NumericUpDown();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            string[] caps = { "识别框数：", "用途：", "满分：" };
            Control[] edits = { numRegCnt, cmbUsed, numScore };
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
            this.numRegCnt.Name = "numRegCnt";
            this.numRegCnt.Minimum = 1;
            this.numRegCnt.Maximum = 30;
            this.cmbUsed.Name = "cmbUsed";
            this.cmbUsed.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbUsed.Items.AddRange(new object[] { "分数", "考生号" });
            this.numScore.Name = "numScore";
            this.numScore.Maximum = 255;
            this.btnOK.Location = new Point(90, 140);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(90, 28);
            this.btnOK.Text = "确定";
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(220, 140);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(90, 28);
            this.btnCancel.Text = "取消";
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(400, 190);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Name = "ReviseOcr";
            this.Text = "查看修改--OCR";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

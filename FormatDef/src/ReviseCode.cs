/*
 * Shows and edits the code info of the block behind a tree node: the node leads to its button and
 * the button to the block id. OK writes type, use and the begin and end positions back with
 * SetCodeInfo.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FormatDef
{
    //查看修改条码: 类型, 用途, 起止位
    public partial class ReviseCode : Form
    {
        private TreeNode node;
        private ushort blockid;
        private ComboBox cmbType, cmbUse;
        private NumericUpDown numBegin, numEnd;
        private Button btnOK, btnCancel;

        public ReviseCode(TreeNode node)
        {
            this.node = node;
            blockid = GlobalX.GetBlockidByBtn(GlobalX.GetBlockBtnByNode(node));
            InitializeComponent();
            byte type = 0, used = 0, begin = 0, end = 0;
            LoadDll.GetCodeInfo(blockid, ref type, ref used, ref begin, ref end);
            // Any nonzero stored type shows as the second item and is saved as 1 on OK.
            cmbType.SelectedIndex = type == 0 ? 0 : 1;
            // Stored uses 1–3 map to list indices 0–2; any other value shows the first item and is
            // saved as 1 on OK.
            cmbUse.SelectedIndex = used >= 1 && used <= 3 ? used - 1 : 0;
            numBegin.Value = begin;
            numEnd.Value = end;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            LoadDll.SetCodeInfo(blockid, (byte)cmbType.SelectedIndex, (byte)(cmbUse.SelectedIndex + 1), (byte)numBegin.Value, (byte)numEnd.Value);
            // The first child node, if there is one, is renamed to the chosen use.
            if (node.Nodes.Count > 0) node.Nodes[0].Text = string.Format("***{0}***", cmbUse.Text);
            DialogResult = DialogResult.OK;
        }

        private void InitializeComponent()
        {
            this.cmbType = new ComboBox();
            this.cmbUse = new ComboBox();
            this.numBegin = new NumericUpDown();
            this.numEnd = new NumericUpDown();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            string[] caps = { "条码类型：", "条码用途：", "起始位：", "结束位：" };
            Control[] edits = { cmbType, cmbUse, numBegin, numEnd };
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
            this.cmbType.Name = "cmbType";
            this.cmbType.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbType.Items.AddRange(new object[] { "标准型", "扩展型" });
            this.cmbUse.Name = "cmbUse";
            this.cmbUse.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbUse.Items.AddRange(new object[] { "关键字", "关键字+页码", "关键字+科目+页码" });
            this.numBegin.Name = "numBegin";
            this.numBegin.Maximum = 255;
            this.numEnd.Name = "numEnd";
            this.numEnd.Maximum = 255;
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
            this.Name = "ReviseCode";
            this.Text = "查看修改--条码";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

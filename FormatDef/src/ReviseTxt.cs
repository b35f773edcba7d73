/*
 * Edits the output-area number of a subjective-question block. The constructor loads the number,
 * type and selection id; only the number is editable. On OK a duplicate is refused. Otherwise the
 * new number is saved, then copied into the matching mainFrm.SelManage entries, the tree node's
 * child captions and the block label.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FormatDef
{
    //查看修改主观题: 输出区域号
    public partial class ReviseTxt : Form
    {
        private TreeNode node;
        private Label btn;
        private ushort blockid;
        private byte outid, type;
        private ushort selectid;
        private NumericUpDown numOutid;
        private Button btnOK, btnCancel;

        public ReviseTxt(TreeNode node)
        {
            this.node = node;
            btn = GlobalX.GetBlockBtnByNode(node);
            blockid = GlobalX.GetBlockidByBtn(btn);
            InitializeComponent();
            LoadDll.GetTxtInfoById(blockid, ref outid, ref type, ref selectid);
            numOutid.Value = Math.Max(1, (int)outid);
            // Type 1 marks an extension area and only changes the window title.
            this.Text = type == 1 ? "查看修改--主观题扩展区域" : "查看修改--主观题";
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            byte newid = (byte)numOutid.Value;
            // Keeping the block's own number skips the existence check, so re-saving without a
            // change is never refused as a duplicate.
            if (newid != outid && LoadDll.bTxtOutIdExist(newid) == 1)
            {
                MessageBox.Show("输出区域号已存在！", "提示");
                return;
            }
            LoadDll.SetTxtInfo(blockid, newid, type, selectid);
            for (int i = 0; i < mainFrm.SelManage.Length; i++)
            {
                if (mainFrm.SelManage[i].SelBlockId == blockid) mainFrm.SelManage[i].SelText = newid.ToString();
            }
            foreach (TreeNode tn in node.Nodes)
            {
                int p = tn.Text.IndexOf("输出区域号");
                // Text before the marker is kept and everything after it is replaced. For example,
                // "A输出区域号3" becomes "A输出区域号5" when the new number is 5.
                if (p >= 0) tn.Text = tn.Text.Substring(0, p) + "输出区域号" + newid;
            }
            btn.Text = "主观题----输出区域号" + newid;
            DialogResult = DialogResult.OK;
        }

        private void InitializeComponent()
        {
            this.numOutid = new NumericUpDown();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            Label lb = new Label();
            lb.AutoSize = true;
            lb.Location = new Point(30, 28);
            lb.Text = "输出区域号：";
            this.numOutid.Location = new Point(140, 24);
            this.numOutid.Size = new Size(200, 21);
            this.numOutid.Name = "numOutid";
            this.numOutid.Minimum = 1;
            this.numOutid.Maximum = 255;
            this.Controls.Add(lb);
            this.Controls.Add(this.numOutid);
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
            this.Name = "ReviseTxt";
            this.Text = "查看修改";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

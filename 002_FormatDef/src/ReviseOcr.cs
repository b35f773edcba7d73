using System;
using System.Windows.Forms;

namespace FormatDef
{
    public partial class ReviseOcr : Form
    {
        public ReviseOcr(TreeNode node)
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.ClientSize = new System.Drawing.Size(400, 300);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Name = "ReviseOcr";
            this.Text = "查看修改";
            this.ResumeLayout(false);
        }
    }
}

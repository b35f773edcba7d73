using System;
using System.Windows.Forms;

namespace FormatDef
{
    public partial class PreDefine : Form
    {
        public PreDefine()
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
            this.Name = "PreDefine";
            this.Text = "预定义";
            this.ResumeLayout(false);
        }
    }
}

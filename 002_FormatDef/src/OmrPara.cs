using System;
using System.Windows.Forms;

namespace FormatDef
{
    public partial class OmrPara : Form
    {
        public OmrPara()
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
            this.Name = "OmrPara";
            this.Text = "OMR参数";
            this.ResumeLayout(false);
        }
    }
}

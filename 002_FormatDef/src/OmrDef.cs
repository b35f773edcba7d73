using System;
using System.Windows.Forms;

namespace FormatDef
{
    public partial class OmrDef : Form
    {
        public static string[] DataFormat = new string[26];

        public OmrDef(BasePicFrm frm, float x1, float y1, float x2, float y2, float srcH, float srcW)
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
            this.Name = "OmrDef";
            this.Text = "定义客观题";
            this.ResumeLayout(false);
        }
    }
}

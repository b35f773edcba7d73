using System;
using System.Windows.Forms;

namespace FormatDef
{
    public partial class OmrCreate : Form
    {
        public void OmrCopy()
        {
        }

        public void OmrPaste()
        {
        }

        public OmrCreate(BasePicFrm frm, float x1, float y1, float x2, float y2, float srcH, float srcW)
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
            this.Name = "OmrCreate";
            this.Text = "生成OMR区域";
            this.ResumeLayout(false);
        }
    }
}

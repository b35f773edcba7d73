using System;
using System.Windows.Forms;

namespace FormatDef
{
    public partial class DefOcr : Form
    {
        public static byte RegCnt;
        public static byte Used;
        public static byte Score;

        public DefOcr(BasePicFrm frm)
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
            this.Name = "DefOcr";
            this.Text = "定义OCR";
            this.ResumeLayout(false);
        }
    }
}

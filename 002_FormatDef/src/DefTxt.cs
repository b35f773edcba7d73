using System;
using System.Windows.Forms;

namespace FormatDef
{
    public partial class DefTxt : Form
    {
        public static byte Outid;
        public static ushort selectid = 0;
        public static string kzqytxt = "";

        public DefTxt(BasePicFrm frm)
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
            this.Name = "DefTxt";
            this.Text = "定义主观题";
            this.ResumeLayout(false);
        }
    }
}

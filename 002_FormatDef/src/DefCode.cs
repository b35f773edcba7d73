using System;
using System.Windows.Forms;

namespace FormatDef
{
    public partial class DefCode : Form
    {
        public static byte CodeType;
        public static byte CodeUse;
        public static byte BeginPos;
        public static byte EndPos;
        public static string strCodeUse = "";

        public DefCode(BasePicFrm frm)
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
            this.Name = "DefCode";
            this.Text = "定义条码";
            this.ResumeLayout(false);
        }
    }
}

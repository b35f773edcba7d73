using System;
using System.Windows.Forms;

namespace FormatDef
{
    public partial class OmrModify : Form
    {
        public bool rtnflg = false;
        public Label OmrBtn = null;

        public OmrModify(BasePicFrm frm, int x, int y, int otype, int iseltype, ushort omrinfoid)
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
            this.Name = "OmrModify";
            this.Text = "修改OMR";
            this.ResumeLayout(false);
        }
    }
}

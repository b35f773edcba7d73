/*
 * Modal about box whose label shows the program's product version, with a single OK button that
 * closes it via Enter or Esc.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FormatDef
{
    //关于
    public partial class AboutFrm : Form
    {
        private Label lblInfo;
        private Button btnOK;

        public AboutFrm()
        {
            InitializeComponent();
            lblInfo.Text = "答题卡格式定义\r\n\r\n版本：" + Application.ProductVersion + "\r\nV20180328：自适应A3-B4";
        }

        private void InitializeComponent()
        {
            this.lblInfo = new Label();
            this.btnOK = new Button();
            this.SuspendLayout();
            this.lblInfo.Location = new Point(30, 30);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new Size(340, 120);
            this.lblInfo.TextAlign = ContentAlignment.MiddleCenter;
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Location = new Point(155, 170);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(90, 28);
            this.btnOK.Text = "确定";
            this.Controls.Add(this.lblInfo);
            this.Controls.Add(this.btnOK);
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnOK;
            this.ClientSize = new Size(400, 220);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Name = "AboutFrm";
            this.Text = "关于";
            this.ResumeLayout(false);
        }
    }
}

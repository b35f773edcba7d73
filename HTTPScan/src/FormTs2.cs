using System;
using System.Drawing;
using System.Windows.Forms;

namespace HTTPScan
{
    //提示窗口(非模态)：请稍侯
    public partial class FormTs2 : Form
    {
        public string stishi = "";
        private Label label1;

        public FormTs2()
        {
            this.label1 = new Label();
            this.label1.Dock = DockStyle.Fill;
            this.label1.TextAlign = ContentAlignment.MiddleCenter;
            this.label1.Font = new Font("宋体", 12F);
            this.Controls.Add(this.label1);
            this.ClientSize = new Size(360, 90);
            this.ControlBox = false;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.TopMost = true;
            this.Text = "提示";
            this.Shown += new EventHandler(this.FormTs2_Shown);
        }

        private void FormTs2_Shown(object sender, EventArgs e)
        {
            label1.Text = stishi;
            label1.Refresh();
        }
    }
}

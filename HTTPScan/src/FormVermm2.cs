using System;
using System.Drawing;
using System.Windows.Forms;

namespace HTTPScan
{
    //缺扫确认：列出未扫描考生，再次输入扫描用户的密码
    public partial class FormVermm2 : FormVermm
    {
        public string sqskc = "";
        public string sqsks = "";
        private TextBox textBox3;

        public FormVermm2()
        {
            this.textBox3 = new TextBox();
            this.textBox3.Location = new Point(20, 135);
            this.textBox3.Size = new Size(240, 120);
            this.textBox3.Multiline = true;
            this.textBox3.ReadOnly = true;
            this.textBox3.ScrollBars = ScrollBars.Vertical;
            this.Controls.Add(this.textBox3);
            this.ClientSize = new Size(280, 270);
            this.Text = "缺扫确认";
            this.Load += new EventHandler(this.FormVermm2_Load);
        }

        private void FormVermm2_Load(object sender, EventArgs e)
        {
            textBox3.Text = string.Format("考场：{0}\r\n缺扫考生：\r\n{1}", sqskc, sqsks.Replace(";", "\r\n"));
        }
    }
}

using System;
using System.Drawing;
using System.Windows.Forms;

namespace HTTPScan
{
    //操作确认：再次输入扫描用户的密码
    public partial class FormVermm : Form
    {
        public bool bLogin = false;
        protected Label label1;
        protected Label label2;
        protected TextBox textBox1;
        protected TextBox textBox2;
        protected Button button1;
        protected Button button2;

        public FormVermm()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.label2 = new Label();
            this.textBox1 = new TextBox();
            this.textBox2 = new TextBox();
            this.button1 = new Button();
            this.button2 = new Button();
            this.SuspendLayout();
            this.label1.Location = new Point(20, 23);
            this.label1.Size = new Size(60, 20);
            this.label1.Text = "用户名：";
            this.label2.Location = new Point(20, 58);
            this.label2.Size = new Size(60, 20);
            this.label2.Text = "密  码：";
            this.textBox1.Location = new Point(85, 20);
            this.textBox1.Size = new Size(160, 21);
            this.textBox1.ReadOnly = true;
            this.textBox2.Location = new Point(85, 55);
            this.textBox2.Size = new Size(160, 21);
            this.textBox2.PasswordChar = '*';
            this.button1.Location = new Point(60, 95);
            this.button1.Size = new Size(75, 25);
            this.button1.Text = "确定";
            this.button1.Click += new EventHandler(this.button1_Click);
            this.button2.Location = new Point(155, 95);
            this.button2.Size = new Size(75, 25);
            this.button2.Text = "取消";
            this.button2.Click += new EventHandler(this.button2_Click);
            this.AcceptButton = this.button1;
            this.CancelButton = this.button2;
            this.ClientSize = new Size(280, 135);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.textBox2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.button2);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "操作确认";
            this.Load += new EventHandler(this.FormVermm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void FormVermm_Load(object sender, EventArgs e)
        {
            textBox1.Text = getpara.strDbUser;
        }

        protected virtual void button1_Click(object sender, EventArgs e)
        {
            if (textBox1.Text != getpara.strDbUser || textBox2.Text != getpara.strDbPass)
            {
                MessageBox.Show("密码错误！");
                textBox2.Text = "";
                return;
            }
            bLogin = true;
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void button2_Click(object sender, EventArgs e)
        {
            bLogin = false;
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }
    }
}

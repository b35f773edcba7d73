namespace HTTPScan
{
    partial class FormScan
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.panel1 = new System.Windows.Forms.Panel();
            this.button1 = new System.Windows.Forms.Button();
            this.button3 = new System.Windows.Forms.Button();
            this.checkBox2 = new System.Windows.Forms.CheckBox();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.dgvwj = new System.Windows.Forms.DataGridView();
            this.dataGridView2 = new System.Windows.Forms.DataGridView();
            this.panel1.SuspendLayout();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgvwj)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView2)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.button1);
            this.panel1.Controls.Add(this.button3);
            this.panel1.Controls.Add(this.checkBox2);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Size = new System.Drawing.Size(1000, 40);
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(10, 8);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(90, 25);
            this.button1.Text = "扫描";
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // button3
            // 
            this.button3.Location = new System.Drawing.Point(110, 8);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(90, 25);
            this.button3.Text = "提交";
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // checkBox2
            // 
            this.checkBox2.Location = new System.Drawing.Point(220, 10);
            this.checkBox2.Name = "checkBox2";
            this.checkBox2.Size = new System.Drawing.Size(120, 22);
            this.checkBox2.Text = "不更新考生号";
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Panel1.Controls.Add(this.dataGridView1);
            this.splitContainer1.Panel1.Controls.Add(this.dgvwj);
            this.splitContainer1.Panel2.Controls.Add(this.dataGridView2);
            this.splitContainer1.Size = new System.Drawing.Size(1000, 660);
            this.splitContainer1.SplitterDistance = 640;
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.ReadOnly = true;
            this.dataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView1.Columns.Add("bmh", "编码号");
            this.dataGridView1.Columns.Add("zmtx", "正面图像");
            this.dataGridView1.Columns.Add("fmtx", "反面图像");
            this.dataGridView1.Columns.Add("sbksh", "识别考生号");
            this.dataGridView1.Columns.Add("xm", "姓名");
            this.dataGridView1.Columns.Add("xx", "学校");
            this.dataGridView1.Columns.Add("kch", "考场");
            this.dataGridView1.Columns.Add("zh", "座号");
            this.dataGridView1.Columns.Add("sbbz", "识别标志");
            this.dataGridView1.Columns.Add("pagenum", "页码");
            this.dataGridView1.Columns.Add("ymwz", "页面完整");
            this.dataGridView1.Columns.Add("gjzzjbz", "更正标志");
            this.dataGridView1.Columns.Add("TXKXD", "可信度");
            this.dataGridView1.Columns.Add("KMBZ", "科目标志");
            this.dataGridView1.Columns.Add("KMEWM", "科目二维码");
            this.dataGridView1.Columns.Add("KMDM", "科目代码");
            this.dataGridView1.Columns.Add("KMMC", "科目名称");
            this.dataGridView1.Columns.Add("OMR", "OMR");
            this.dataGridView1.Columns.Add("ZGTOMR", "主观题OMR");
            this.dataGridView1.Columns[1].Visible = false;
            this.dataGridView1.Columns[2].Visible = false;
            // 
            // dgvwj
            // 
            this.dgvwj.AllowUserToAddRows = false;
            this.dgvwj.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.dgvwj.Name = "dgvwj";
            this.dgvwj.Size = new System.Drawing.Size(640, 120);
            this.dgvwj.Columns.Add("wjlj", "文件");
            this.dgvwj.Columns.Add("wjmc", "名称");
            // 
            // dataGridView2
            // 
            this.dataGridView2.AllowUserToAddRows = false;
            this.dataGridView2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView2.Name = "dataGridView2";
            this.dataGridView2.ReadOnly = true;
            this.dataGridView2.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView2.Columns.Add("KSH", "考生号");
            this.dataGridView2.Columns.Add("xm2", "姓名");
            this.dataGridView2.Columns.Add("kc2", "考场");
            this.dataGridView2.Columns.Add("zh2", "座号");
            this.dataGridView2.Columns.Add("xx2", "学校");
            this.dataGridView2.Columns.Add("bj2", "班级");
            this.dataGridView2.Columns.Add("smzt2", "扫描状态");
            this.dataGridView2.Columns.Add("sbbz2", "扫描标志");
            this.dataGridView2.Columns.Add("KMDM2", "科目");
            // 
            // FormScan
            // 
            this.ClientSize = new System.Drawing.Size(1000, 700);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.panel1);
            this.Name = "FormScan";
            this.Text = "扫描答卷";
            this.Load += new System.EventHandler(this.FormScan_Load);
            this.panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgvwj)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView2)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button3;
        private System.Windows.Forms.CheckBox checkBox2;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.DataGridView dgvwj;
        private System.Windows.Forms.DataGridView dataGridView2;
    }
}

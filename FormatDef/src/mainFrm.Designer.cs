namespace FormatDef
{
    partial class mainFrm
    {
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.treeView1 = new System.Windows.Forms.TreeView();
            this.dockPanel1 = new WeifenLuo.WinFormsUI.Docking.DockPanel();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.button3 = new System.Windows.Forms.Button();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.openFileDialog2 = new System.Windows.Forms.OpenFileDialog();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.contextMenuStrip_page = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.contextMenuStrip_Face = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.contextMenuStrip_Block = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.contextMenuStrip_Logic = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.contextMenuStrip_Omr = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.文件ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.新建格式文件NToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.打开格式文件FToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.打开XMLToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.保存格式文件SToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.保存并上传格式ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.保存为所有科目ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.退出程序ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.帮助HToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.关于AToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tESTToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.打开图像ToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.打开图像ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.查看修改ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.删除ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.删除信息ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.删除小题ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.修改OMRToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton2 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton3 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton4 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton5 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton6 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton7 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton8 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton9 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton10 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton11 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton12 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton13 = new System.Windows.Forms.ToolStripButton();
            this.DTTH = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.KGTBH = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.XZLX = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.BZDA = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.MFFS = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.BFF = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.KFFS = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.SuspendLayout();
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.文件ToolStripMenuItem, this.帮助HToolStripMenuItem });
            this.文件ToolStripMenuItem.Name = "文件ToolStripMenuItem";
            this.文件ToolStripMenuItem.Text = "文件(&F)";
            this.文件ToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { this.新建格式文件NToolStripMenuItem, this.打开格式文件FToolStripMenuItem, this.打开XMLToolStripMenuItem, this.保存格式文件SToolStripMenuItem, this.保存并上传格式ToolStripMenuItem, this.保存为所有科目ToolStripMenuItem, this.toolStripMenuItem1, this.toolStripSeparator1, this.退出程序ToolStripMenuItem });
            this.新建格式文件NToolStripMenuItem.Name = "新建格式文件NToolStripMenuItem";
            this.新建格式文件NToolStripMenuItem.Text = "新建格式文件(&N)";
            this.新建格式文件NToolStripMenuItem.Click += new System.EventHandler(this.新建格式文件NToolStripMenuItem_Click);
            this.打开格式文件FToolStripMenuItem.Name = "打开格式文件FToolStripMenuItem";
            this.打开格式文件FToolStripMenuItem.Text = "打开格式文件(&F)";
            this.打开格式文件FToolStripMenuItem.Click += new System.EventHandler(this.打开格式文件FToolStripMenuItem_Click);
            this.打开XMLToolStripMenuItem.Name = "打开XMLToolStripMenuItem";
            this.打开XMLToolStripMenuItem.Text = "打开XML格式";
            this.打开XMLToolStripMenuItem.Click += new System.EventHandler(this.打开XMLToolStripMenuItem_Click);
            this.保存格式文件SToolStripMenuItem.Name = "保存格式文件SToolStripMenuItem";
            this.保存格式文件SToolStripMenuItem.Text = "保存格式文件(&S)";
            this.保存格式文件SToolStripMenuItem.Click += new System.EventHandler(this.保存格式文件SToolStripMenuItem_Click);
            this.保存并上传格式ToolStripMenuItem.Name = "保存并上传格式ToolStripMenuItem";
            this.保存并上传格式ToolStripMenuItem.Text = "格式另存为";
            this.保存并上传格式ToolStripMenuItem.Click += new System.EventHandler(this.保存并上传格式ToolStripMenuItem_Click);
            this.保存为所有科目ToolStripMenuItem.Name = "保存为所有科目ToolStripMenuItem";
            this.保存为所有科目ToolStripMenuItem.Text = "保存为所有科目";
            this.保存为所有科目ToolStripMenuItem.Click += new System.EventHandler(this.保存为所有科目ToolStripMenuItem_Click);
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Text = "关闭格式文件";
            this.toolStripMenuItem1.Click += new System.EventHandler(this.toolStripMenuItem1_Click_1);
            this.退出程序ToolStripMenuItem.Name = "退出程序ToolStripMenuItem";
            this.退出程序ToolStripMenuItem.Text = "退出程序(&X)";
            this.退出程序ToolStripMenuItem.Click += new System.EventHandler(this.退出程序ToolStripMenuItem_Click);
            this.帮助HToolStripMenuItem.Name = "帮助HToolStripMenuItem";
            this.帮助HToolStripMenuItem.Text = "帮助(&H)";
            this.帮助HToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { this.关于AToolStripMenuItem, this.tESTToolStripMenuItem });
            this.关于AToolStripMenuItem.Name = "关于AToolStripMenuItem";
            this.关于AToolStripMenuItem.Text = "关于(&A)";
            this.关于AToolStripMenuItem.Click += new System.EventHandler(this.关于AToolStripMenuItem_Click);
            this.tESTToolStripMenuItem.Name = "tESTToolStripMenuItem";
            this.tESTToolStripMenuItem.Text = "TEST";
            this.tESTToolStripMenuItem.Click += new System.EventHandler(this.tESTToolStripMenuItem_Click);
            this.menuStrip1.Name = "menuStrip1";
            this.contextMenuStrip_page.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.打开图像ToolStripMenuItem1 });
            this.打开图像ToolStripMenuItem1.Name = "打开图像ToolStripMenuItem1";
            this.打开图像ToolStripMenuItem1.Text = "添加页面";
            this.打开图像ToolStripMenuItem1.Click += new System.EventHandler(this.打开图像ToolStripMenuItem1_Click);
            this.contextMenuStrip_page.Name = "contextMenuStrip_page";
            this.contextMenuStrip_Face.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.打开图像ToolStripMenuItem });
            this.打开图像ToolStripMenuItem.Name = "打开图像ToolStripMenuItem";
            this.打开图像ToolStripMenuItem.Text = "打开图像";
            this.打开图像ToolStripMenuItem.Click += new System.EventHandler(this.打开图像ToolStripMenuItem_Click);
            this.contextMenuStrip_Face.Name = "contextMenuStrip_Face";
            this.contextMenuStrip_Block.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.查看修改ToolStripMenuItem, this.删除ToolStripMenuItem });
            this.查看修改ToolStripMenuItem.Name = "查看修改ToolStripMenuItem";
            this.查看修改ToolStripMenuItem.Text = "查看修改";
            this.查看修改ToolStripMenuItem.Click += new System.EventHandler(this.查看修改ToolStripMenuItem_Click);
            this.删除ToolStripMenuItem.Name = "删除ToolStripMenuItem";
            this.删除ToolStripMenuItem.Text = "删除";
            this.删除ToolStripMenuItem.Click += new System.EventHandler(this.删除ToolStripMenuItem_Click);
            this.contextMenuStrip_Block.Name = "contextMenuStrip_Block";
            this.contextMenuStrip_Logic.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.删除信息ToolStripMenuItem });
            this.删除信息ToolStripMenuItem.Name = "删除信息ToolStripMenuItem";
            this.删除信息ToolStripMenuItem.Text = "删除信息";
            this.删除信息ToolStripMenuItem.Click += new System.EventHandler(this.删除信息ToolStripMenuItem_Click);
            this.contextMenuStrip_Logic.Name = "contextMenuStrip_Logic";
            this.contextMenuStrip_Omr.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.删除小题ToolStripMenuItem, this.修改OMRToolStripMenuItem });
            this.删除小题ToolStripMenuItem.Name = "删除小题ToolStripMenuItem";
            this.删除小题ToolStripMenuItem.Text = "删除小题";
            this.删除小题ToolStripMenuItem.Click += new System.EventHandler(this.删除小题ToolStripMenuItem_Click);
            this.修改OMRToolStripMenuItem.Name = "修改OMRToolStripMenuItem";
            this.修改OMRToolStripMenuItem.Text = "修改OMR";
            this.修改OMRToolStripMenuItem.Click += new System.EventHandler(this.修改OMRToolStripMenuItem_Click);
            this.contextMenuStrip_Omr.Name = "contextMenuStrip_Omr";
            this.contextMenuStrip_Logic.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip_Logic_Opening);
            this.tESTToolStripMenuItem.Visible = false;
            this.menuStrip1.Dock = System.Windows.Forms.DockStyle.Top;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.toolStripButton1, this.toolStripButton2, this.toolStripButton3, this.toolStripButton4, this.toolStripButton5, this.toolStripButton6, this.toolStripButton7, this.toolStripButton8, this.toolStripButton9, this.toolStripButton10, this.toolStripButton11, this.toolStripButton12, this.toolStripButton13 });
            this.toolStrip1.Name = "toolStrip1";
            this.toolStripButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButton1.Name = "toolStripButton1";
            this.toolStripButton1.Text = "打开";
            this.toolStripButton1.Click += new System.EventHandler(this.toolStripButton1_Click_1);
            this.toolStripButton2.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButton2.Name = "toolStripButton2";
            this.toolStripButton2.Text = "新建";
            this.toolStripButton2.Click += new System.EventHandler(this.toolStripButton2_Click_1);
            this.toolStripButton3.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButton3.Name = "toolStripButton3";
            this.toolStripButton3.Text = "旋转";
            this.toolStripButton3.Click += new System.EventHandler(this.toolStripButton3_Click);
            this.toolStripButton4.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButton4.Name = "toolStripButton4";
            this.toolStripButton4.Text = "预定义";
            this.toolStripButton4.Click += new System.EventHandler(this.toolStripButton4_Click);
            this.toolStripButton5.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButton5.Name = "toolStripButton5";
            this.toolStripButton5.Text = "保存";
            this.toolStripButton5.Click += new System.EventHandler(this.toolStripButton5_Click);
            this.toolStripButton6.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButton6.Name = "toolStripButton6";
            this.toolStripButton6.Text = "上对齐";
            this.toolStripButton6.Click += new System.EventHandler(this.toolStripButton6_Click);
            this.toolStripButton7.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButton7.Name = "toolStripButton7";
            this.toolStripButton7.Text = "左对齐";
            this.toolStripButton7.Click += new System.EventHandler(this.toolStripButton7_Click);
            this.toolStripButton8.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButton8.Name = "toolStripButton8";
            this.toolStripButton8.Text = "同大小";
            this.toolStripButton8.Click += new System.EventHandler(this.toolStripButton8_Click);
            this.toolStripButton9.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButton9.Name = "toolStripButton9";
            this.toolStripButton9.Text = "复制";
            this.toolStripButton9.Click += new System.EventHandler(this.toolStripButton9_Click);
            this.toolStripButton10.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButton10.Name = "toolStripButton10";
            this.toolStripButton10.Text = "粘贴";
            this.toolStripButton10.Click += new System.EventHandler(this.toolStripButton10_Click);
            this.toolStripButton11.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButton11.Name = "toolStripButton11";
            this.toolStripButton11.Text = "下对齐";
            this.toolStripButton11.Click += new System.EventHandler(this.toolStripButton11_Click);
            this.toolStripButton12.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButton12.Name = "toolStripButton12";
            this.toolStripButton12.Text = "右对齐";
            this.toolStripButton12.Click += new System.EventHandler(this.toolStripButton12_Click);
            this.toolStripButton13.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButton13.Name = "toolStripButton13";
            this.toolStripButton13.Text = "外框";
            this.toolStripButton13.Click += new System.EventHandler(this.toolStripButton13_Click);
            //
            // statusStrip1
            //
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.toolStripStatusLabel1 });
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.MouseEnter += new System.EventHandler(this.statusStrip1_MouseEnter);
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Text = "就绪";
            //
            // button2 关闭 / button3 最小化
            //
            this.button2.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.button2.Location = new System.Drawing.Point(992, 0);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(30, 23);
            this.button2.TabStop = false;
            this.button2.Text = "×";
            this.button2.Click += new System.EventHandler(this.button2_Click);
            this.button2.MouseEnter += new System.EventHandler(this.button2_MouseEnter);
            this.button3.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.button3.Location = new System.Drawing.Point(962, 0);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(30, 23);
            this.button3.TabStop = false;
            this.button3.Text = "－";
            this.button3.Click += new System.EventHandler(this.button3_Click);
            this.button1.Name = "button1";
            this.button1.Text = "button1";
            this.button1.Visible = false;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            //
            // panel1
            //
            this.panel1.Controls.Add(this.treeView1);
            this.panel1.Controls.Add(this.dataGridView1);
            this.panel1.Controls.Add(this.button1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Left;
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(260, 600);
            this.panel1.Paint += new System.Windows.Forms.PaintEventHandler(this.panel1_Paint);
            //
            // treeView1
            //
            this.treeView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeView1.HideSelection = false;
            this.treeView1.Name = "treeView1";
            this.treeView1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.treeView1_MouseDown);
            this.treeView1.Click += new System.EventHandler(this.treeView1_Click);
            //
            // dataGridView1
            //
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.Visible = false;
            this.DTTH.HeaderText = "大题号";
            this.DTTH.Name = "DTTH";
            this.KGTBH.HeaderText = "小题号";
            this.KGTBH.Name = "KGTBH";
            this.XZLX.HeaderText = "选择类型";
            this.XZLX.Name = "XZLX";
            this.BZDA.HeaderText = "标准答案";
            this.BZDA.Name = "BZDA";
            this.MFFS.HeaderText = "满分";
            this.MFFS.Name = "MFFS";
            this.BFF.HeaderText = "部分分";
            this.BFF.Name = "BFF";
            this.KFFS.HeaderText = "扣分方式";
            this.KFFS.Name = "KFFS";
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] { this.DTTH, this.KGTBH, this.XZLX, this.BZDA, this.MFFS, this.BFF, this.KFFS });
            this.DTTH.ReadOnly = true;
            this.KGTBH.ReadOnly = true;
            this.XZLX.ReadOnly = true;
            //
            // splitter1
            //
            this.splitter1.Name = "splitter1";
            this.splitter1.Dock = System.Windows.Forms.DockStyle.Left;
            //
            // dockPanel1
            //
            this.dockPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dockPanel1.DocumentStyle = WeifenLuo.WinFormsUI.Docking.DocumentStyle.DockingWindow;
            this.dockPanel1.AllowEndUserDocking = false;
            this.dockPanel1.Name = "dockPanel1";
            this.dockPanel1.Theme = new DockTheme.PlainTheme();
            //
            // timer1
            //
            this.timer1.Enabled = true;
            this.timer1.Interval = 500;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            //
            // openFileDialog1 / openFileDialog2 / saveFileDialog1
            //
            this.openFileDialog1.Filter = "格式文件(*.sub)|*.sub";
            this.openFileDialog1.Title = "打开格式文件";
            this.openFileDialog2.Filter = "图像文件(*.jpg;*.bmp;*.tif)|*.jpg;*.jpeg;*.bmp;*.tif|所有文件(*.*)|*.*";
            this.openFileDialog2.Multiselect = true;
            this.openFileDialog2.Title = "打开图像";
            this.saveFileDialog1.Filter = "格式文件(*.sub)|*.sub";
            this.saveFileDialog1.Title = "保存格式文件";
            //
            // mainFrm
            //
            this.ClientSize = new System.Drawing.Size(1024, 700);
            this.Controls.Add(this.dockPanel1);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.button3);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.menuStrip1);
            this.IsMdiContainer = true;
            this.KeyPreview = true;
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "mainFrm";
            this.Text = "答题卡格式定义";
            this.Load += new System.EventHandler(this.mainFrm_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.mainFrm_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.mainFrm_FormClosed);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.mainFrm_KeyDown);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        internal System.Windows.Forms.MenuStrip menuStrip1;
        internal System.Windows.Forms.ToolStrip toolStrip1;
        internal System.Windows.Forms.StatusStrip statusStrip1;
        internal System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
        internal System.Windows.Forms.Panel panel1;
        internal System.Windows.Forms.TreeView treeView1;
        internal WeifenLuo.WinFormsUI.Docking.DockPanel dockPanel1;
        internal System.Windows.Forms.Splitter splitter1;
        internal System.Windows.Forms.Button button1;
        internal System.Windows.Forms.Button button2;
        internal System.Windows.Forms.Button button3;
        internal System.Windows.Forms.Timer timer1;
        internal System.Windows.Forms.DataGridView dataGridView1;
        internal System.Windows.Forms.OpenFileDialog openFileDialog1;
        internal System.Windows.Forms.OpenFileDialog openFileDialog2;
        internal System.Windows.Forms.SaveFileDialog saveFileDialog1;
        internal System.Windows.Forms.ContextMenuStrip contextMenuStrip_page;
        internal System.Windows.Forms.ContextMenuStrip contextMenuStrip_Face;
        internal System.Windows.Forms.ContextMenuStrip contextMenuStrip_Block;
        internal System.Windows.Forms.ContextMenuStrip contextMenuStrip_Logic;
        internal System.Windows.Forms.ContextMenuStrip contextMenuStrip_Omr;
        internal System.Windows.Forms.ToolStripMenuItem 文件ToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem 新建格式文件NToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem 打开格式文件FToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem 打开XMLToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem 保存格式文件SToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem 保存并上传格式ToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem 保存为所有科目ToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem toolStripMenuItem1;
        internal System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        internal System.Windows.Forms.ToolStripMenuItem 退出程序ToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem 帮助HToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem 关于AToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem tESTToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem 打开图像ToolStripMenuItem1;
        internal System.Windows.Forms.ToolStripMenuItem 打开图像ToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem 查看修改ToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem 删除ToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem 删除信息ToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem 删除小题ToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem 修改OMRToolStripMenuItem;
        internal System.Windows.Forms.ToolStripButton toolStripButton1;
        internal System.Windows.Forms.ToolStripButton toolStripButton2;
        internal System.Windows.Forms.ToolStripButton toolStripButton3;
        internal System.Windows.Forms.ToolStripButton toolStripButton4;
        internal System.Windows.Forms.ToolStripButton toolStripButton5;
        internal System.Windows.Forms.ToolStripButton toolStripButton6;
        internal System.Windows.Forms.ToolStripButton toolStripButton7;
        internal System.Windows.Forms.ToolStripButton toolStripButton8;
        internal System.Windows.Forms.ToolStripButton toolStripButton9;
        internal System.Windows.Forms.ToolStripButton toolStripButton10;
        internal System.Windows.Forms.ToolStripButton toolStripButton11;
        internal System.Windows.Forms.ToolStripButton toolStripButton12;
        internal System.Windows.Forms.ToolStripButton toolStripButton13;
        internal System.Windows.Forms.DataGridViewTextBoxColumn DTTH;
        internal System.Windows.Forms.DataGridViewTextBoxColumn KGTBH;
        internal System.Windows.Forms.DataGridViewTextBoxColumn XZLX;
        internal System.Windows.Forms.DataGridViewTextBoxColumn BZDA;
        internal System.Windows.Forms.DataGridViewTextBoxColumn MFFS;
        internal System.Windows.Forms.DataGridViewTextBoxColumn BFF;
        internal System.Windows.Forms.DataGridViewTextBoxColumn KFFS;
    }
}

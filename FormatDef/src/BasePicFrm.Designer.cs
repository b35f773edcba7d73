namespace FormatDef
{
    partial class BasePicFrm
    {
        private System.ComponentModel.IContainer components;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.复制ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.粘贴ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.定义标记点ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.定义差异定位点ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.定义条码ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.定义客观题ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.定义二维码ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem5 = new System.Windows.Forms.ToolStripSeparator();
            this.定义卷首区ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.定义OMR分数ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.定义OCRToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.定义主观题ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.定义主观题扩展区域 = new System.Windows.Forms.ToolStripMenuItem();
            this.生成OMR区域ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.定义8字码ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.定义OCR考生号ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
            this.定义二次识别区域ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.定义答题卡标题ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.定义答题卡页脚ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.panel1 = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.contextMenuStrip1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.ContextMenuStrip = this.contextMenuStrip1;
            this.pictureBox1.Location = new System.Drawing.Point(0, 0);
            this.pictureBox1.Margin = new System.Windows.Forms.Padding(4);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(717, 495);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            this.pictureBox1.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureBox1_Paint);
            this.pictureBox1.MouseClick += new System.Windows.Forms.MouseEventHandler(this.pictureBox1_MouseClick);
            this.pictureBox1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBox1_MouseDown);
            this.pictureBox1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pictureBox1_MouseMove);
            this.pictureBox1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pictureBox1_MouseUp);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.复制ToolStripMenuItem,
            this.粘贴ToolStripMenuItem,
            this.toolStripSeparator1,
            this.定义标记点ToolStripMenuItem,
            this.定义差异定位点ToolStripMenuItem,
            this.定义条码ToolStripMenuItem,
            this.定义客观题ToolStripMenuItem,
            this.定义二维码ToolStripMenuItem,
            this.toolStripMenuItem5,
            this.定义卷首区ToolStripMenuItem,
            this.定义OMR分数ToolStripMenuItem,
            this.定义OCRToolStripMenuItem,
            this.定义主观题ToolStripMenuItem,
            this.定义主观题扩展区域,
            this.生成OMR区域ToolStripMenuItem,
            this.定义8字码ToolStripMenuItem,
            this.定义OCR考生号ToolStripMenuItem,
            this.toolStripMenuItem3,
            this.定义二次识别区域ToolStripMenuItem,
            this.定义答题卡标题ToolStripMenuItem,
            this.定义答题卡页脚ToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(214, 476);
            this.contextMenuStrip1.Closed += new System.Windows.Forms.ToolStripDropDownClosedEventHandler(this.contextMenuStrip1_Closed);
            this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip1_Opening);
            // 
            // 复制ToolStripMenuItem
            // 
            this.复制ToolStripMenuItem.Name = "复制ToolStripMenuItem";
            this.复制ToolStripMenuItem.Size = new System.Drawing.Size(213, 24);
            this.复制ToolStripMenuItem.Text = "复制";
            this.复制ToolStripMenuItem.Click += new System.EventHandler(this.复制ToolStripMenuItem_Click);
            // 
            // 粘贴ToolStripMenuItem
            // 
            this.粘贴ToolStripMenuItem.Name = "粘贴ToolStripMenuItem";
            this.粘贴ToolStripMenuItem.Size = new System.Drawing.Size(213, 24);
            this.粘贴ToolStripMenuItem.Text = "粘贴";
            this.粘贴ToolStripMenuItem.Click += new System.EventHandler(this.粘贴ToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(210, 6);
            // 
            // 定义标记点ToolStripMenuItem
            // 
            this.定义标记点ToolStripMenuItem.Name = "定义标记点ToolStripMenuItem";
            this.定义标记点ToolStripMenuItem.Size = new System.Drawing.Size(213, 24);
            this.定义标记点ToolStripMenuItem.Text = "定义标记点";
            this.定义标记点ToolStripMenuItem.Click += new System.EventHandler(this.定义标记点ToolStripMenuItem_Click);
            // 
            // 定义差异定位点ToolStripMenuItem
            // 
            this.定义差异定位点ToolStripMenuItem.Name = "定义差异定位点ToolStripMenuItem";
            this.定义差异定位点ToolStripMenuItem.Size = new System.Drawing.Size(213, 24);
            this.定义差异定位点ToolStripMenuItem.Text = "定义差异标记点";
            this.定义差异定位点ToolStripMenuItem.Click += new System.EventHandler(this.定义差异定位点ToolStripMenuItem_Click);
            // 
            // 定义条码ToolStripMenuItem
            // 
            this.定义条码ToolStripMenuItem.Name = "定义条码ToolStripMenuItem";
            this.定义条码ToolStripMenuItem.Size = new System.Drawing.Size(213, 24);
            this.定义条码ToolStripMenuItem.Text = "定义条码";
            this.定义条码ToolStripMenuItem.Click += new System.EventHandler(this.定义条码ToolStripMenuItem_Click);
            // 
            // 定义客观题ToolStripMenuItem
            // 
            this.定义客观题ToolStripMenuItem.Name = "定义客观题ToolStripMenuItem";
            this.定义客观题ToolStripMenuItem.Size = new System.Drawing.Size(213, 24);
            this.定义客观题ToolStripMenuItem.Text = "定义OMR";
            this.定义客观题ToolStripMenuItem.Click += new System.EventHandler(this.定义客观题ToolStripMenuItem_Click);
            // 
            // 定义二维码ToolStripMenuItem
            // 
            this.定义二维码ToolStripMenuItem.Name = "定义二维码ToolStripMenuItem";
            this.定义二维码ToolStripMenuItem.Size = new System.Drawing.Size(213, 24);
            this.定义二维码ToolStripMenuItem.Text = "定义二维码";
            this.定义二维码ToolStripMenuItem.Click += new System.EventHandler(this.定义二维码ToolStripMenuItem_Click);
            // 
            // toolStripMenuItem5
            // 
            this.toolStripMenuItem5.Name = "toolStripMenuItem5";
            this.toolStripMenuItem5.Size = new System.Drawing.Size(210, 6);
            // 
            // 定义卷首区ToolStripMenuItem
            // 
            this.定义卷首区ToolStripMenuItem.Name = "定义卷首区ToolStripMenuItem";
            this.定义卷首区ToolStripMenuItem.Size = new System.Drawing.Size(213, 24);
            this.定义卷首区ToolStripMenuItem.Text = "定义卷首区";
            this.定义卷首区ToolStripMenuItem.Click += new System.EventHandler(this.定义卷首区ToolStripMenuItem_Click);
            // 
            // 定义OMR分数ToolStripMenuItem
            // 
            this.定义OMR分数ToolStripMenuItem.Name = "定义OMR分数ToolStripMenuItem";
            this.定义OMR分数ToolStripMenuItem.Size = new System.Drawing.Size(213, 24);
            this.定义OMR分数ToolStripMenuItem.Text = "定义OMR分数";
            this.定义OMR分数ToolStripMenuItem.Click += new System.EventHandler(this.定义OMR分数ToolStripMenuItem_Click);
            // 
            // 定义OCRToolStripMenuItem
            // 
            this.定义OCRToolStripMenuItem.Name = "定义OCRToolStripMenuItem";
            this.定义OCRToolStripMenuItem.Size = new System.Drawing.Size(213, 24);
            this.定义OCRToolStripMenuItem.Text = "定义OCR分数";
            this.定义OCRToolStripMenuItem.Click += new System.EventHandler(this.定义OCRToolStripMenuItem_Click);
            // 
            // 定义主观题ToolStripMenuItem
            // 
            this.定义主观题ToolStripMenuItem.Name = "定义主观题ToolStripMenuItem";
            this.定义主观题ToolStripMenuItem.Size = new System.Drawing.Size(213, 24);
            this.定义主观题ToolStripMenuItem.Text = "定义主观题区域";
            this.定义主观题ToolStripMenuItem.Click += new System.EventHandler(this.定义主观题ToolStripMenuItem_Click);
            // 
            // 定义主观题扩展区域
            // 
            this.定义主观题扩展区域.Name = "定义主观题扩展区域";
            this.定义主观题扩展区域.Size = new System.Drawing.Size(213, 24);
            this.定义主观题扩展区域.Text = "定义主观题扩展区域";
            this.定义主观题扩展区域.Click += new System.EventHandler(this.定义卷首区_Click);
            // 
            // 生成OMR区域ToolStripMenuItem
            // 
            this.生成OMR区域ToolStripMenuItem.Name = "生成OMR区域ToolStripMenuItem";
            this.生成OMR区域ToolStripMenuItem.Size = new System.Drawing.Size(213, 24);
            this.生成OMR区域ToolStripMenuItem.Text = "生成OMR区域";
            this.生成OMR区域ToolStripMenuItem.Visible = false;
            this.生成OMR区域ToolStripMenuItem.Click += new System.EventHandler(this.生成OMR区域ToolStripMenuItem_Click);
            // 
            // 定义8字码ToolStripMenuItem
            // 
            this.定义8字码ToolStripMenuItem.Name = "定义8字码ToolStripMenuItem";
            this.定义8字码ToolStripMenuItem.Size = new System.Drawing.Size(213, 24);
            this.定义8字码ToolStripMenuItem.Text = "定义OLR分数";
            this.定义8字码ToolStripMenuItem.Visible = false;
            this.定义8字码ToolStripMenuItem.Click += new System.EventHandler(this.定义8字码ToolStripMenuItem_Click);
            // 
            // 定义OCR考生号ToolStripMenuItem
            // 
            this.定义OCR考生号ToolStripMenuItem.Name = "定义OCR考生号ToolStripMenuItem";
            this.定义OCR考生号ToolStripMenuItem.Size = new System.Drawing.Size(213, 24);
            this.定义OCR考生号ToolStripMenuItem.Text = "定义OCR考生号";
            this.定义OCR考生号ToolStripMenuItem.Click += new System.EventHandler(this.定义OCR考生号ToolStripMenuItem_Click);
            // 
            // toolStripMenuItem3
            // 
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            this.toolStripMenuItem3.Size = new System.Drawing.Size(210, 6);
            // 
            // 定义二次识别区域ToolStripMenuItem
            // 
            this.定义二次识别区域ToolStripMenuItem.Name = "定义二次识别区域ToolStripMenuItem";
            this.定义二次识别区域ToolStripMenuItem.Size = new System.Drawing.Size(213, 24);
            this.定义二次识别区域ToolStripMenuItem.Text = "定义二次识别区域";
            this.定义二次识别区域ToolStripMenuItem.Click += new System.EventHandler(this.定义二次识别区域ToolStripMenuItem_Click);
            // 
            // 定义答题卡标题ToolStripMenuItem
            // 
            this.定义答题卡标题ToolStripMenuItem.Name = "定义答题卡标题ToolStripMenuItem";
            this.定义答题卡标题ToolStripMenuItem.Size = new System.Drawing.Size(213, 24);
            this.定义答题卡标题ToolStripMenuItem.Text = "定义答题卡标题";
            this.定义答题卡标题ToolStripMenuItem.Click += new System.EventHandler(this.定义答题卡标题ToolStripMenuItem_Click);
            // 
            // 定义答题卡页脚ToolStripMenuItem
            // 
            this.定义答题卡页脚ToolStripMenuItem.Name = "定义答题卡页脚ToolStripMenuItem";
            this.定义答题卡页脚ToolStripMenuItem.Size = new System.Drawing.Size(213, 24);
            this.定义答题卡页脚ToolStripMenuItem.Text = "定义答题卡页脚";
            this.定义答题卡页脚ToolStripMenuItem.Click += new System.EventHandler(this.定义答题卡页脚ToolStripMenuItem_Click);
            // 
            // panel1
            // 
            this.panel1.AutoScroll = true;
            this.panel1.Controls.Add(this.pictureBox1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Margin = new System.Windows.Forms.Padding(4);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(721, 495);
            this.panel1.TabIndex = 1;
            // 
            // BasePicFrm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(721, 495);
            this.CloseButton = false;
            this.Controls.Add(this.panel1);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "BasePicFrm";
            this.TabText = "BasePicFrm";
            this.Text = "BasePicFrm";
            this.Activated += new System.EventHandler(this.BasePicFrm_Activated);
            this.Load += new System.EventHandler(this.BasePicFrm_Load);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBox1_MouseDown);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.contextMenuStrip1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        public System.Windows.Forms.PictureBox pictureBox1;
        public System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem 复制ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 粘贴ToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem 定义标记点ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 定义差异定位点ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 定义条码ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 定义客观题ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 定义二维码ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 定义卷首区ToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem5;
        private System.Windows.Forms.ToolStripMenuItem 定义OMR分数ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 定义OCRToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 定义主观题ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 定义主观题扩展区域;
        private System.Windows.Forms.ToolStripMenuItem 生成OMR区域ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 定义8字码ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 定义OCR考生号ToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem3;
        private System.Windows.Forms.ToolStripMenuItem 定义二次识别区域ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 定义答题卡标题ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 定义答题卡页脚ToolStripMenuItem;
    }
}

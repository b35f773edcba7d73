using System.Drawing;
using System.Windows.Forms;

namespace VBprinter40
{
	public partial class DataGridViewPrintSet
	{
		private static T Put<T>(T c, Control parent, string text, int x, int y, int w, int h) where T : Control
		{
			c.Text = text;
			c.Location = new Point(x, y);
			c.Size = new Size(w, h);
			parent.Controls.Add(c);
			return c;
		}

		private static ComboBox PutCombo(Control parent, int x, int y, int w, bool droplist, params object[] items)
		{
			ComboBox c = Put(new ComboBox(), parent, "", x, y, w, 22);
			c.DropDownStyle = droplist ? ComboBoxStyle.DropDownList : ComboBoxStyle.DropDown;
			c.Items.AddRange(items);
			return c;
		}

		private static NumericUpDown PutNum(Control parent, int x, int y, int w, decimal max, int places)
		{
			NumericUpDown c = Put(new NumericUpDown(), parent, "", x, y, w, 22);
			c.Maximum = max;
			c.DecimalPlaces = places;
			return c;
		}

		private void InitializeComponent()
		{
			string[] aligns = { "左对齐", "居中对齐", "右对齐" };
			this.components = new System.ComponentModel.Container();
			this.ToolTip1 = new ToolTip(this.components);
			this.FontDialog1 = new FontDialog();
			this.ColorDialog1 = new ColorDialog();
			this.OpenFileDialog1 = new OpenFileDialog();
			this.OpenFileDialog1.FileName = "";
			this.OpenFileDialog1.CheckFileExists = false;
			this.OpenFileDialog1.Filter = "打印方案文件(*.ini)|*.ini|所有文件(*.*)|*.*";
			this.OpenFileDialog1.RestoreDirectory = true;
			this.SaveFileDialog1 = new SaveFileDialog();
			this.SaveFileDialog1.Filter = "打印方案文件(*.ini)|*.ini|所有文件(*.*)|*.*";
			this.SaveFileDialog1.RestoreDirectory = true;

			this.ClientSize = new Size(860, 620);
			this.SplitContainer1 = Put(new SplitContainer(), this, "", 0, 0, 860, 620);
			this.SplitContainer1.Dock = DockStyle.Fill;
			this.SplitContainer1.Orientation = Orientation.Horizontal;
			this.SplitContainer1.FixedPanel = FixedPanel.Panel2;
			this.SplitContainer1.IsSplitterFixed = true;
			this.SplitContainer1.SplitterDistance = 558;
			this.TabControl1 = Put(new TabControl(), this.SplitContainer1.Panel1, "", 0, 0, 860, 558);
			this.TabControl1.Dock = DockStyle.Fill;
			this.TabPage1 = Put(new TabPage(), this.TabControl1, "表格样式", 0, 0, 852, 530);
			this.TabPage2 = Put(new TabPage(), this.TabControl1, "表格格式", 0, 0, 852, 530);
			this.TabPage3 = Put(new TabPage(), this.TabControl1, "列设置", 0, 0, 852, 530);
			this.TabPage4 = Put(new TabPage(), this.TabControl1, "纸张", 0, 0, 852, 530);
			this.TabPage5 = Put(new TabPage(), this.TabControl1, "标题", 0, 0, 852, 530);
			this.TabPage8 = Put(new TabPage(), this.TabControl1, "页眉页脚", 0, 0, 852, 530);
			this.TabPage6 = Put(new TabPage(), this.TabControl1, "分组汇总排序", 0, 0, 852, 530);
			this.TabPage7 = Put(new TabPage(), this.TabControl1, "装订线与水印", 0, 0, 852, 530);

			// 表格打印样式
			this.GroupBoxtablestyle = Put(new GroupBox(), this.TabPage1, "表格打印样式", 10, 10, 200, 160);
			this.R1 = Put(new RadioButton(), this.GroupBoxtablestyle, "普通表格", 15, 25, 150, 22);
			this.R2 = Put(new RadioButton(), this.GroupBoxtablestyle, "工资条", 15, 55, 150, 22);
			this.R3 = Put(new RadioButton(), this.GroupBoxtablestyle, "多栏打印", 15, 85, 150, 22);
			this.R4 = Put(new RadioButton(), this.GroupBoxtablestyle, "跨页打印", 15, 115, 150, 22);
			this.pt = Put(new GroupBox(), this.TabPage1, "普通表格", 220, 10, 420, 60);
			this.Label23 = Put(new Label(), this.pt, "按普通表格方式打印", 10, 25, 400, 20);
			this.gz = Put(new GroupBox(), this.TabPage1, "工资条", 220, 80, 420, 110);
			this.Label7 = Put(new Label(), this.gz, "工资条间距(1/100厘米)", 10, 25, 150, 20);
			this.gzjj = PutNum(this.gz, 170, 22, 80, 10000, 0);
			this.lz = Put(new CheckBox(), this.gz, "打印零值", 10, 50, 200, 22);
			this.gzwrap = Put(new CheckBox(), this.gz, "自动换行打印", 10, 78, 200, 22);
			this.fl = Put(new GroupBox(), this.TabPage1, "多栏打印", 220, 200, 420, 90);
			this.Label8 = Put(new Label(), this.fl, "栏数", 10, 25, 60, 20);
			this.ls = PutCombo(this.fl, 80, 22, 80, false, "2", "3", "4", "5", "6");
			this.Label9 = Put(new Label(), this.fl, "栏间距(1/100厘米)", 170, 25, 130, 20);
			this.ljj = PutNum(this.fl, 300, 22, 80, 10000, 0);
			this.zh = Put(new CheckBox(), this.fl, "最后一页平均分栏", 10, 55, 250, 22);
			this.fy = Put(new GroupBox(), this.TabPage1, "跨页打印", 220, 300, 420, 60);
			this.Label10 = Put(new Label(), this.fy, "固定列数", 10, 25, 80, 20);
			this.columns = PutCombo(this.fy, 100, 22, 80, false, "0", "1", "2", "3", "4", "5");

			// 表格格式
			this.GroupBox3 = Put(new GroupBox(), this.TabPage2, "表格格式", 10, 10, 400, 210);
			this.Label3 = Put(new Label(), this.GroupBox3, "表格对齐", 10, 25, 70, 20);
			this.dq = PutCombo(this.GroupBox3, 90, 22, 100, true, aligns);
			this.Label5 = Put(new Label(), this.GroupBox3, "表格边框", 200, 25, 70, 20);
			this.bk = PutCombo(this.GroupBox3, 280, 22, 100, false, "1111", "0000", "1010", "0101");
			this.Label6 = Put(new Label(), this.GroupBox3, "最小字号", 10, 55, 70, 20);
			this.minsize = PutCombo(this.GroupBox3, 90, 52, 100, false, "5", "6", "7", "8", "9", "10", "11", "12");
			this.kd = Put(new CheckBox(), this.GroupBox3, "适合纸张宽度", 10, 85, 180, 22);
			this.gd = Put(new CheckBox(), this.GroupBox3, "自动调整行高", 200, 85, 180, 22);
			this.bt = Put(new CheckBox(), this.GroupBox3, "标题行重复打印", 10, 112, 180, 22);
			this.bj = Put(new CheckBox(), this.GroupBox3, "打印表格背景颜色", 200, 112, 180, 22);
			this.gsf = Put(new CheckBox(), this.GroupBox3, "自动调整行高与列宽", 10, 139, 180, 22);
			this.autoaddrow = Put(new CheckBox(), this.GroupBox3, "补白打印", 200, 139, 180, 22);
			this.Label24 = Put(new Label(), this.GroupBox3, "默认行高(毫米)", 10, 172, 110, 20);
			this.rowheight = PutNum(this.GroupBox3, 120, 169, 80, 1000, 1);
			this.GroupBox31 = Put(new GroupBox(), this.TabPage2, "表格线", 420, 10, 420, 160);
			this.Button23 = Put(new Button(), this.GroupBox31, "表格线颜色", 10, 20, 120, 26);
			this.gwxdoubleline = Put(new CheckBox(), this.GroupBox31, "双表格线", 10, 55, 100, 22);
			this.Label85 = Put(new Label(), this.GroupBox31, "间距(1/100厘米)", 120, 58, 110, 20);
			this.gwxdoublinespace = Put(new TextBox(), this.GroupBox31, "", 235, 55, 60, 22);
			this.gwxouterborder = Put(new CheckBox(), this.GroupBox31, "表格外边框", 10, 88, 100, 22);
			this.Label89 = Put(new Label(), this.GroupBox31, "线宽(1/100厘米)", 120, 91, 110, 20);
			this.gwxouterborderwidth = Put(new TextBox(), this.GroupBox31, "", 235, 88, 60, 22);
			this.Button39 = Put(new Button(), this.GroupBox31, "外边框颜色", 10, 120, 120, 26);
			this.Label90 = Put(new Label(), this.GroupBox31, "1/100厘米即0.1毫米", 140, 124, 250, 20);
			this.GroupBox11 = Put(new GroupBox(), this.TabPage2, "单元格默认边距(毫米)", 420, 180, 420, 60);
			this.Label2 = Put(new Label(), this.GroupBox11, "左", 10, 25, 30, 20);
			this.cleft = Put(new TextBox(), this.GroupBox11, "", 40, 22, 50, 22);
			this.Label25 = Put(new Label(), this.GroupBox11, "右", 110, 25, 30, 20);
			this.cright = Put(new TextBox(), this.GroupBox11, "", 140, 22, 50, 22);
			this.Label29 = Put(new Label(), this.GroupBox11, "上", 210, 25, 30, 20);
			this.ctop = Put(new TextBox(), this.GroupBox11, "", 240, 22, 50, 22);
			this.Label30 = Put(new Label(), this.GroupBox11, "下", 310, 25, 30, 20);
			this.cbottom = Put(new TextBox(), this.GroupBox11, "", 340, 22, 50, 22);

			// 列设置
			this.GroupBox13 = Put(new GroupBox(), this.TabPage3, "要打印的列（勾选的列打印）", 10, 10, 250, 480);
			this.C1 = Put(new CheckedListBox(), this.GroupBox13, "", 10, 20, 230, 400);
			this.C1.CheckOnClick = true;
			this.Button18 = Put(new Button(), this.GroupBox13, "上移", 10, 435, 100, 28);
			this.Button19 = Put(new Button(), this.GroupBox13, "下移", 130, 435, 100, 28);
			this.GroupBoxxx1 = Put(new GroupBox(), this.TabPage3, "当前列", 270, 10, 570, 160);
			this.Label27 = Put(new Label(), this.GroupBoxxx1, "对齐方式", 10, 25, 70, 20);
			this.ldq = PutCombo(this.GroupBoxxx1, 85, 22, 100, true, "未设置", "左对齐", "居中对齐", "右对齐");
			this.Label28 = Put(new Label(), this.GroupBoxxx1, "文本换行", 200, 25, 70, 20);
			this.ml = PutCombo(this.GroupBoxxx1, 275, 22, 100, true, "未设置", "允许", "不允许");
			this.Button30 = Put(new Button(), this.GroupBoxxx1, "更改列标题", 395, 20, 150, 26);
			this.Button9 = Put(new Button(), this.GroupBoxxx1, "字体", 10, 55, 80, 26);
			this.Button12 = Put(new Button(), this.GroupBoxxx1, "前景色", 95, 55, 80, 26);
			this.Button13 = Put(new Button(), this.GroupBoxxx1, "背景色", 180, 55, 80, 26);
			this.columnfont = Put(new Label(), this.GroupBoxxx1, "列字体示例 AaBb 123", 270, 52, 285, 40);
			this.columnfont.BorderStyle = BorderStyle.FixedSingle;
			this.Label78 = Put(new Label(), this.GroupBoxxx1, "列宽(毫米)", 10, 102, 80, 20);
			this.NumericUpDown1 = PutNum(this.GroupBoxxx1, 95, 99, 100, 1000, 1);
			this.Label79 = Put(new Label(), this.GroupBoxxx1, "", 10, 130, 550, 20);
			this.GroupBoxxx2 = Put(new GroupBox(), this.TabPage3, "标题行默认设置", 270, 180, 280, 120);
			this.headerfont = Put(new Label(), this.GroupBoxxx2, "标题行示例 AaBb", 10, 22, 260, 40);
			this.headerfont.BorderStyle = BorderStyle.FixedSingle;
			this.Button11 = Put(new Button(), this.GroupBoxxx2, "字体", 10, 75, 80, 26);
			this.Button17 = Put(new Button(), this.GroupBoxxx2, "前景色", 95, 75, 80, 26);
			this.Button16 = Put(new Button(), this.GroupBoxxx2, "背景色", 180, 75, 80, 26);
			this.GroupBoxxx3 = Put(new GroupBox(), this.TabPage3, "单元格默认设置", 560, 180, 280, 120);
			this.fontshow = Put(new Label(), this.GroupBoxxx3, "单元格示例 AaBb 123", 10, 22, 260, 40);
			this.fontshow.BorderStyle = BorderStyle.FixedSingle;
			this.Button10 = Put(new Button(), this.GroupBoxxx3, "字体", 10, 75, 80, 26);
			this.Button14 = Put(new Button(), this.GroupBoxxx3, "前景色", 95, 75, 80, 26);
			this.Button15 = Put(new Button(), this.GroupBoxxx3, "背景色", 180, 75, 80, 26);
			this.GroupBox17 = Put(new GroupBox(), this.TabPage3, "奇数行", 270, 310, 570, 95);
			this.Cforecolor = Put(new CheckBox(), this.GroupBox17, "前景色同普通行", 10, 22, 150, 22);
			this.bforecolor = Put(new Button(), this.GroupBox17, "前景色", 170, 20, 80, 26);
			this.Cbackcolor = Put(new CheckBox(), this.GroupBox17, "背景色同普通行", 10, 55, 150, 22);
			this.bbackcolor = Put(new Button(), this.GroupBox17, "背景色", 170, 53, 80, 26);
			this.jsh = Put(new Label(), this.GroupBox17, "奇数行示例 AaBb 123", 270, 20, 285, 60);
			this.jsh.BorderStyle = BorderStyle.FixedSingle;
			this.Label26 = Put(new Label(), this.TabPage3, "列的字体、颜色、对齐、换行、宽度、标题和顺序直接改在表格上", 270, 415, 570, 20);

			// 纸张
			this.GroupBoxpaper = Put(new GroupBox(), this.TabPage4, "纸张", 10, 10, 400, 200);
			this.Label46 = Put(new Label(), this.GroupBoxpaper, "纸张", 10, 25, 60, 20);
			this.papertype = PutCombo(this.GroupBoxpaper, 75, 22, 300, true);
			this.Label4 = Put(new Label(), this.GroupBoxpaper, "方向", 10, 55, 60, 20);
			this.fx = PutCombo(this.GroupBoxpaper, 75, 52, 100, true, "纵向", "横向");
			this.GroupBox24 = Put(new GroupBox(), this.GroupBoxpaper, "纸张大小(毫米)", 10, 85, 380, 70);
			this.Label82 = Put(new Label(), this.GroupBox24, "宽", 10, 28, 30, 20);
			this.myw = PutNum(this.GroupBox24, 45, 25, 100, 5000, 1);
			this.Label81 = Put(new Label(), this.GroupBox24, "高", 160, 28, 30, 20);
			this.myh = PutNum(this.GroupBox24, 195, 25, 100, 5000, 1);
			this.GroupBox14 = Put(new GroupBox(), this.TabPage4, "页边距", 420, 10, 420, 90);
			this.Label47 = Put(new Label(), this.GroupBox14, "左", 10, 25, 30, 20);
			this.pagemarginl = Put(new TextBox(), this.GroupBox14, "", 40, 22, 60, 22);
			this.Label48 = Put(new Label(), this.GroupBox14, "右", 110, 25, 30, 20);
			this.pagemarginr = Put(new TextBox(), this.GroupBox14, "", 140, 22, 60, 22);
			this.Label49 = Put(new Label(), this.GroupBox14, "上", 210, 25, 30, 20);
			this.pagemargint = Put(new TextBox(), this.GroupBox14, "", 240, 22, 60, 22);
			this.Label50 = Put(new Label(), this.GroupBox14, "下", 310, 25, 30, 20);
			this.pagemarginb = Put(new TextBox(), this.GroupBox14, "", 340, 22, 60, 22);

			// 标题
			string[] styles = { "普通", "阴影", "空心", "浮雕", "雕刻", "立体", "倒影" };
			this.GroupBoxtitle1 = Put(new GroupBox(), this.TabPage5, "主标题", 10, 10, 410, 90);
			this.Label1 = Put(new Label(), this.GroupBoxtitle1, "主标题", 10, 25, 60, 20);
			this.maintitle = Put(new TextBox(), this.GroupBoxtitle1, "", 75, 22, 230, 22);
			this.Button1 = Put(new Button(), this.GroupBoxtitle1, "字体", 315, 20, 80, 26);
			this.Label54 = Put(new Label(), this.GroupBoxtitle1, "文字风格", 10, 57, 60, 20);
			this.zys = PutCombo(this.GroupBoxtitle1, 75, 54, 150, true, styles);
			this.GroupBoxtitle2 = Put(new GroupBox(), this.TabPage5, "辅标题", 430, 10, 410, 90);
			this.Label55 = Put(new Label(), this.GroupBoxtitle2, "辅标题", 10, 25, 60, 20);
			this.subtitle = Put(new TextBox(), this.GroupBoxtitle2, "", 75, 22, 230, 22);
			this.Button2 = Put(new Button(), this.GroupBoxtitle2, "字体", 315, 20, 80, 26);
			this.fys = PutCombo(this.GroupBoxtitle2, 75, 54, 150, true, styles);
			this.GroupBoxtitle3 = Put(new GroupBox(), this.TabPage5, "表格页眉", 10, 110, 410, 175);
			this.Label11 = Put(new Label(), this.GroupBoxtitle3, "左边", 10, 25, 40, 20);
			this.tablel = Put(new TextBox(), this.GroupBoxtitle3, "", 55, 22, 200, 22);
			this.tabletopleftalign = PutCombo(this.GroupBoxtitle3, 265, 22, 130, true, aligns);
			this.Label12 = Put(new Label(), this.GroupBoxtitle3, "中间", 10, 55, 40, 20);
			this.tablem = Put(new TextBox(), this.GroupBoxtitle3, "", 55, 52, 200, 22);
			this.tabletopmiddlealign = PutCombo(this.GroupBoxtitle3, 265, 52, 130, true, aligns);
			this.Label13 = Put(new Label(), this.GroupBoxtitle3, "右边", 10, 85, 40, 20);
			this.tabler = Put(new TextBox(), this.GroupBoxtitle3, "", 55, 82, 200, 22);
			this.tabletoprightalign = PutCombo(this.GroupBoxtitle3, 265, 82, 130, true, aligns);
			this.Button5 = Put(new Button(), this.GroupBoxtitle3, "字体", 10, 115, 80, 26);
			this.drawheader = Put(new CheckBox(), this.GroupBoxtitle3, "打印页眉横线", 100, 117, 150, 22);
			this.Label67 = Put(new Label(), this.GroupBoxtitle3, "表格页眉打印在表格上方", 10, 148, 390, 20);
			this.GroupBoxtitle4 = Put(new GroupBox(), this.TabPage5, "表格页脚", 430, 110, 410, 175);
			this.Label16 = Put(new Label(), this.GroupBoxtitle4, "左边", 10, 25, 40, 20);
			this.tableleft = Put(new TextBox(), this.GroupBoxtitle4, "", 55, 22, 200, 22);
			this.tablebottomleftalign = PutCombo(this.GroupBoxtitle4, 265, 22, 130, true, aligns);
			this.Label15 = Put(new Label(), this.GroupBoxtitle4, "中间", 10, 55, 40, 20);
			this.tablemiddle = Put(new TextBox(), this.GroupBoxtitle4, "", 55, 52, 200, 22);
			this.tablebottommiddlealign = PutCombo(this.GroupBoxtitle4, 265, 52, 130, true, aligns);
			this.Label14 = Put(new Label(), this.GroupBoxtitle4, "右边", 10, 85, 40, 20);
			this.tableright = Put(new TextBox(), this.GroupBoxtitle4, "", 55, 82, 200, 22);
			this.tablebottomrightalign = PutCombo(this.GroupBoxtitle4, 265, 82, 130, true, aligns);
			this.Button6 = Put(new Button(), this.GroupBoxtitle4, "字体", 10, 115, 80, 26);
			this.drawfooter = Put(new CheckBox(), this.GroupBoxtitle4, "打印页脚横线", 100, 117, 130, 22);
			this.yj = Put(new CheckBox(), this.GroupBoxtitle4, "每页重复打印", 240, 117, 150, 22);
			this.Label68 = Put(new Label(), this.GroupBoxtitle4, "表格页脚打印在表格下方", 10, 148, 390, 20);
			this.Button22 = Put(new Button(), this.TabPage5, "标题颜色", 10, 295, 120, 28);

			// 页眉页脚
			this.GroupBoxheader1 = Put(new GroupBox(), this.TabPage8, "页面页眉", 10, 10, 410, 130);
			this.GroupBoxheader2 = Put(new GroupBox(), this.TabPage8, "页面页脚", 430, 10, 410, 130);
			this.GroupBoxheader3 = Put(new GroupBox(), this.TabPage8, "页面右边", 10, 145, 410, 130);
			this.Label22 = Put(new Label(), this.GroupBoxheader1, "左边", 10, 23, 40, 20);
			this.pagel = Put(new TextBox(), this.GroupBoxheader1, "", 55, 20, 340, 22);
			this.Label21 = Put(new Label(), this.GroupBoxheader1, "中间", 10, 48, 40, 20);
			this.pagem = Put(new TextBox(), this.GroupBoxheader1, "", 55, 45, 340, 22);
			this.Label20 = Put(new Label(), this.GroupBoxheader1, "右边", 10, 73, 40, 20);
			this.pager = Put(new TextBox(), this.GroupBoxheader1, "", 55, 70, 340, 22);
			this.Button8 = Put(new Button(), this.GroupBoxheader1, "字体", 55, 97, 80, 26);
			this.Button21 = Put(new Button(), this.GroupBoxheader1, "颜色", 145, 97, 80, 26);
			this.Label19 = Put(new Label(), this.GroupBoxheader2, "左边", 10, 23, 40, 20);
			this.pageleft = Put(new TextBox(), this.GroupBoxheader2, "", 55, 20, 340, 22);
			this.Label18 = Put(new Label(), this.GroupBoxheader2, "中间", 10, 48, 40, 20);
			this.pagemiddle = Put(new TextBox(), this.GroupBoxheader2, "", 55, 45, 340, 22);
			this.Label17 = Put(new Label(), this.GroupBoxheader2, "右边", 10, 73, 40, 20);
			this.pageright = Put(new TextBox(), this.GroupBoxheader2, "", 55, 70, 340, 22);
			this.Button7 = Put(new Button(), this.GroupBoxheader2, "字体", 55, 97, 80, 26);
			this.Button20 = Put(new Button(), this.GroupBoxheader2, "颜色", 145, 97, 80, 26);
			this.Label58 = Put(new Label(), this.GroupBoxheader3, "上边", 10, 23, 40, 20);
			this.rightt = Put(new TextBox(), this.GroupBoxheader3, "", 55, 20, 340, 22);
			this.Label57 = Put(new Label(), this.GroupBoxheader3, "中间", 10, 48, 40, 20);
			this.rightm = Put(new TextBox(), this.GroupBoxheader3, "", 55, 45, 340, 22);
			this.Label56 = Put(new Label(), this.GroupBoxheader3, "下边", 10, 73, 40, 20);
			this.rightb = Put(new TextBox(), this.GroupBoxheader3, "", 55, 70, 340, 22);
			this.Button29 = Put(new Button(), this.GroupBoxheader3, "字体", 55, 97, 80, 26);
			this.Button28 = Put(new Button(), this.GroupBoxheader3, "颜色", 145, 97, 80, 26);
			this.Label39 = Put(new Label(), this.TabPage8, "页面页眉、页脚和右边文字打印在页边距内；报表头、报表尾只打印一次", 430, 150, 410, 40);
			this.GroupBox2 = Put(new GroupBox(), this.TabPage8, "报表头", 10, 285, 410, 190);
			this.Label31 = Put(new Label(), this.GroupBox2, "内容", 10, 25, 40, 20);
			this.reportheadertext = Put(new TextBox(), this.GroupBox2, "", 55, 22, 340, 60);
			this.reportheadertext.Multiline = true;
			this.Label32 = Put(new Label(), this.GroupBox2, "对齐", 10, 95, 40, 20);
			this.reportheaderalignment = PutCombo(this.GroupBox2, 55, 92, 120, true, aligns);
			this.Label33 = Put(new Label(), this.GroupBox2, "间距(毫米)", 190, 95, 80, 20);
			this.reportheaderspace = PutNum(this.GroupBox2, 275, 92, 80, 1000, 1);
			this.reportheaderfont = Put(new Button(), this.GroupBox2, "字体", 55, 125, 80, 26);
			this.reportheadercolor = Put(new Button(), this.GroupBox2, "颜色", 145, 125, 80, 26);
			this.Label34 = Put(new Label(), this.GroupBox2, "报表头打印在第一页表格的上方", 10, 160, 390, 20);
			this.GroupBox4 = Put(new GroupBox(), this.TabPage8, "报表尾", 430, 285, 410, 190);
			this.Label38 = Put(new Label(), this.GroupBox4, "内容", 10, 25, 40, 20);
			this.reportfootertext = Put(new TextBox(), this.GroupBox4, "", 55, 22, 340, 60);
			this.reportfootertext.Multiline = true;
			this.Label37 = Put(new Label(), this.GroupBox4, "对齐", 10, 95, 40, 20);
			this.reportfooteralignment = PutCombo(this.GroupBox4, 55, 92, 120, true, aligns);
			this.Label36 = Put(new Label(), this.GroupBox4, "间距(毫米)", 190, 95, 80, 20);
			this.reportfooterspace = PutNum(this.GroupBox4, 275, 92, 80, 1000, 1);
			this.reportfooterfont = Put(new Button(), this.GroupBox4, "字体", 55, 125, 80, 26);
			this.reportfootercolor = Put(new Button(), this.GroupBox4, "颜色", 145, 125, 80, 26);
			this.Label35 = Put(new Label(), this.GroupBox4, "报表尾打印在最后一页表格的下方", 10, 160, 390, 20);

			// 分组汇总排序
			this.GroupBoxgroup = Put(new GroupBox(), this.TabPage6, "分组与排序", 10, 10, 410, 380);
			this.GroupBox22 = Put(new GroupBox(), this.GroupBoxgroup, "排序", 10, 20, 390, 90);
			this.sortcolumn = PutCombo(this.GroupBox22, 10, 22, 250, true);
			this.sorta = Put(new RadioButton(), this.GroupBox22, "升序", 10, 55, 80, 22);
			this.sortd = Put(new RadioButton(), this.GroupBox22, "降序", 100, 55, 80, 22);
			this.GroupBox23 = Put(new GroupBox(), this.GroupBoxgroup, "分组", 10, 120, 390, 135);
			this.groupcolumn = PutCombo(this.GroupBox23, 10, 22, 250, true);
			this.groupnewpage = Put(new CheckBox(), this.GroupBox23, "每组换新页打印", 10, 52, 250, 22);
			this.addrowid = Put(new CheckBox(), this.GroupBox23, "第一列前添加行号", 10, 77, 250, 22);
			this.addrownew = Put(new CheckBox(), this.GroupBox23, "每组行号重新编号", 10, 102, 250, 22);
			this.GroupBox21 = Put(new GroupBox(), this.GroupBoxgroup, "说明", 10, 265, 390, 100);
			this.Label59 = Put(new Label(), this.GroupBox21, "排序列和分组列按列标题选择，不选择则不排序、不分组", 10, 22, 370, 35);
			this.Label61 = Put(new Label(), this.GroupBox21, "图像列不能作为分组列", 10, 60, 370, 30);
			this.GroupBoxhz = Put(new GroupBox(), this.TabPage6, "汇总", 430, 10, 410, 480);
			this.Label64 = Put(new Label(), this.GroupBoxhz, "要汇总的列（勾选）", 10, 22, 250, 20);
			this.hz = Put(new CheckedListBox(), this.GroupBoxhz, "", 10, 45, 390, 250);
			this.hz.CheckOnClick = true;
			this.Label66 = Put(new Label(), this.GroupBoxhz, "数字对齐", 10, 308, 70, 20);
			this.sumalign = PutCombo(this.GroupBoxhz, 85, 305, 120, true, aligns);
			this.GroupBox18 = Put(new GroupBox(), this.GroupBoxhz, "汇总行", 10, 340, 390, 120);
			this.hzfontshow = Put(new Label(), this.GroupBox18, "汇总行示例 123.45", 10, 22, 370, 40);
			this.hzfontshow.BorderStyle = BorderStyle.FixedSingle;
			this.Button35 = Put(new Button(), this.GroupBox18, "字体", 10, 75, 80, 26);
			this.Button34 = Put(new Button(), this.GroupBox18, "前景色", 95, 75, 80, 26);
			this.Button33 = Put(new Button(), this.GroupBox18, "背景色", 180, 75, 80, 26);

			// 装订线与水印
			this.GroupBoxZDX = Put(new GroupBox(), this.TabPage7, "装订线", 10, 10, 410, 480);
			this.isdrawzdx = Put(new CheckBox(), this.GroupBoxZDX, "打印装订线", 10, 22, 150, 22);
			this.Label83 = Put(new Label(), this.GroupBoxZDX, "装订线打印在每页的指定一边", 170, 25, 230, 20);
			this.GroupBoxzdx1 = Put(new GroupBox(), this.GroupBoxZDX, "位置", 10, 50, 390, 100);
			this.zdxtype_left = Put(new RadioButton(), this.GroupBoxzdx1, "左边", 10, 22, 80, 22);
			this.zdxtype_top = Put(new RadioButton(), this.GroupBoxzdx1, "上边", 100, 22, 80, 22);
			this.zdxtype_right = Put(new RadioButton(), this.GroupBoxzdx1, "右边", 190, 22, 80, 22);
			this.zdxtype_bottom = Put(new RadioButton(), this.GroupBoxzdx1, "下边", 280, 22, 80, 22);
			this.Label88 = Put(new Label(), this.GroupBoxzdx1, "边距(1/100厘米)", 10, 60, 120, 20);
			this.zdxposition = Put(new TextBox(), this.GroupBoxzdx1, "", 135, 57, 80, 22);
			this.GroupBoxzdx2 = Put(new GroupBox(), this.GroupBoxZDX, "线型", 10, 160, 390, 120);
			this.zdx_solid = Put(new RadioButton(), this.GroupBoxzdx2, "实线", 10, 22, 70, 22);
			this.zdx_dash = Put(new RadioButton(), this.GroupBoxzdx2, "虚线", 85, 22, 70, 22);
			this.zdx_dot = Put(new RadioButton(), this.GroupBoxzdx2, "点线", 160, 22, 70, 22);
			this.zdx_dashdot = Put(new RadioButton(), this.GroupBoxzdx2, "点划线", 235, 22, 80, 22);
			this.zdx_dashdotdot = Put(new RadioButton(), this.GroupBoxzdx2, "双点划线", 10, 50, 100, 22);
			this.zdxlinecolor = Put(new Button(), this.GroupBoxzdx2, "线条颜色", 10, 82, 100, 26);
			this.GroupBoxzdx3 = Put(new GroupBox(), this.GroupBoxZDX, "文字", 10, 290, 390, 100);
			this.zdxtext = Put(new TextBox(), this.GroupBoxzdx3, "", 10, 22, 370, 22);
			this.Button37 = Put(new Button(), this.GroupBoxzdx3, "字体", 10, 55, 80, 26);
			this.Button36 = Put(new Button(), this.GroupBoxzdx3, "颜色", 95, 55, 80, 26);
			this.GroupBoxwater = Put(new GroupBox(), this.TabPage7, "水印", 430, 10, 410, 200);
			this.Label52 = Put(new Label(), this.GroupBoxwater, "内容", 10, 25, 40, 20);
			this.sytext = Put(new TextBox(), this.GroupBoxwater, "", 55, 22, 340, 60);
			this.sytext.Multiline = true;
			this.syfx = PutCombo(this.GroupBoxwater, 55, 92, 120, true, "横向", "斜向");
			this.Label53 = Put(new Label(), this.GroupBoxwater, "透明度", 190, 95, 60, 20);
			this.sytm = PutNum(this.GroupBoxwater, 255, 92, 80, 255, 0);
			this.Button27 = Put(new Button(), this.GroupBoxwater, "字体", 55, 130, 80, 26);
			this.Button26 = Put(new Button(), this.GroupBoxwater, "颜色", 145, 130, 80, 26);

			// 命令
			this.GroupBox1 = Put(new GroupBox(), this.SplitContainer1.Panel2, "打印方案", 5, 2, 470, 52);
			this.Button24 = Put(new Button(), this.GroupBox1, "另存为方案", 10, 18, 90, 26);
			this.CheckBox1 = Put(new CheckBox(), this.GroupBox1, "同时保存表格设置", 105, 20, 140, 22);
			this.Button25 = Put(new Button(), this.GroupBox1, "读取方案", 250, 18, 90, 26);
			this.savefangan = Put(new Button(), this.GroupBox1, "保存到当前方案", 345, 18, 115, 26);
			this.Button31 = Put(new Button(), this.SplitContainer1.Panel2, "导出Excel", 480, 18, 85, 28);
			this.Button38 = Put(new Button(), this.SplitContainer1.Panel2, "导出Excel2", 570, 18, 85, 28);
			this.Button32 = Put(new Button(), this.SplitContainer1.Panel2, "帮助", 660, 18, 50, 28);
			this.Button3 = Put(new Button(), this.SplitContainer1.Panel2, "确定", 715, 18, 65, 28);
			this.Button4 = Put(new Button(), this.SplitContainer1.Panel2, "取消", 785, 18, 65, 28);
			this.Button4.DialogResult = DialogResult.Cancel;
			this.ToolTip1.SetToolTip(this.Button31, "需要计算机上安装Excel软件");
			this.ToolTip1.SetToolTip(this.Button38, "不需要安装Excel软件");

			this.AcceptButton = this.Button3;
			this.CancelButton = this.Button4;
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "打印设置";

			this.Button1.Click += Button1_Click;
			this.Button2.Click += Button2_Click;
			this.Button3.Click += Button3_Click;
			this.Button5.Click += Button5_Click;
			this.Button6.Click += Button6_Click;
			this.Button7.Click += Button7_Click;
			this.Button8.Click += Button8_Click;
			this.Button9.Click += Button9_Click;
			this.Button10.Click += Button10_Click;
			this.Button11.Click += Button11_Click;
			this.Button12.Click += Button12_Click;
			this.Button13.Click += Button13_Click;
			this.Button14.Click += Button14_Click;
			this.Button15.Click += Button15_Click;
			this.Button16.Click += Button16_Click;
			this.Button17.Click += Button17_Click;
			this.Button18.Click += Button18_Click;
			this.Button19.Click += Button19_Click;
			this.Button20.Click += Button20_Click;
			this.Button21.Click += Button21_Click;
			this.Button22.Click += Button22_Click;
			this.Button23.Click += Button23_Click;
			this.Button24.Click += Button24_Click;
			this.Button25.Click += Button25_Click;
			this.Button26.Click += Button26_Click;
			this.Button27.Click += Button27_Click;
			this.Button28.Click += Button28_Click;
			this.Button29.Click += Button29_Click;
			this.Button30.Click += Button30_Click;
			this.Button31.Click += Button31_Click;
			this.Button32.Click += Button32_Click;
			this.Button33.Click += Button33_Click;
			this.Button34.Click += Button34_Click;
			this.Button35.Click += Button35_Click;
			this.Button36.Click += Button36_Click;
			this.Button37.Click += Button37_Click;
			this.Button38.Click += Button38_Click;
			this.Button39.Click += Button39_Click;
			this.savefangan.Click += savefangan_Click;
			this.bforecolor.Click += bforecolor_Click;
			this.bbackcolor.Click += bbackcolor_Click;
			this.zdxlinecolor.Click += zdxlinecolor_Click;
			this.reportheaderfont.Click += reportheaderfont_Click;
			this.reportfooterfont.Click += reportfooterfont_Click;
			this.reportheadercolor.Click += reportheadercolor_Click;
			this.reportfootercolor.Click += reportfootercolor_Click;
			this.C1.SelectedIndexChanged += C1_SelectedIndexChanged;
			this.ldq.SelectedIndexChanged += ldq_SelectedIndexChanged;
			this.ml.SelectedIndexChanged += ml_SelectedIndexChanged;
			this.groupcolumn.SelectedIndexChanged += groupcolumn_SelectedIndexChanged;
			this.papertype.SelectedIndexChanged += papertype_SelectedIndexChanged;
			this.tabletopleftalign.SelectedIndexChanged += tabletopleftalign_SelectedIndexChanged;
			this.tabletopmiddlealign.SelectedIndexChanged += tabletopmiddlealign_SelectedIndexChanged;
			this.tabletoprightalign.SelectedIndexChanged += tabletoprightalign_SelectedIndexChanged;
			this.tablebottomleftalign.SelectedIndexChanged += tablebottomleftalign_SelectedIndexChanged;
			this.tablebottommiddlealign.SelectedIndexChanged += tablebottommiddlealign_SelectedIndexChanged;
			this.tablebottomrightalign.SelectedIndexChanged += tablebottomrightalign_SelectedIndexChanged;
			this.reportheaderalignment.SelectedIndexChanged += reportheaderalignment_SelectedIndexChanged;
			this.reportfooteralignment.SelectedIndexChanged += reportfooteralignment_SelectedIndexChanged;
			this.Cforecolor.CheckedChanged += Cforecolor_CheckedChanged;
			this.Cbackcolor.CheckedChanged += Cbackcolor_CheckedChanged;
			this.gwxouterborder.CheckedChanged += gwxouterborder_CheckedChanged;
			this.kd.CheckedChanged += kd_CheckedChanged;
			this.isdrawzdx.CheckedChanged += isdrawzdx_CheckedChanged;
			this.NumericUpDown1.ValueChanged += NumericUpDown1_ValueChanged;
			this.fontshow.BackColorChanged += fontshow_BackColorChanged;
			this.fontshow.ForeColorChanged += fontshow_ForeColorChanged;
			this.zdxposition.KeyPress += zdxposition_KeyPress;
		}
	}
}

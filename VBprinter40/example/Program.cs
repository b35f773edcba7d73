/*
 * Builds a grid with four columns (one of them an image column) and three sample rows, then hands
 * it and an optional scheme file name to a DataGridViewPrintSet dialog. After OK, it writes the
 * dialog's chosen settings to the console, and then each column's header, visibility, width and
 * display order.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using VBprinter40;

namespace VBprinter40Example
{
	static class Program
	{
		[STAThread]
		static void Main(string[] args)
		{
			Application.EnableVisualStyles();
			DataGridView grid = new DataGridView();
			grid.Name = "dgvscore";
			grid.Columns.Add("ksh", "考生号");
			grid.Columns.Add("xm", "姓名");
			grid.Columns.Add("zf", "总分");
			grid.Columns.Add(new DataGridViewImageColumn() { Name = "tx", HeaderText = "图像" });
			grid.Rows.Add("20260001", "张三", 95.5, new Bitmap(16, 16));
			grid.Rows.Add("20260002", "李四", 88, new Bitmap(16, 16));
			grid.Rows.Add("20260003", "王五", 72, new Bitmap(16, 16));
			DataGridViewPrintSet d = new DataGridViewPrintSet();
			d.dgvtoprint = grid;
			// The first command-line argument, if there is one, names the scheme file; otherwise
			// an empty name is passed.
			d.schemefilename = args.Length > 0 ? args[0] : "";
			if (d.ShowDialog() == DialogResult.OK)
			{
				Console.WriteLine("主标题: " + d.ztitle + " " + d.ztitlefont + "  辅标题: " + d.ftitle + " " + d.ftitlefont);
				Console.WriteLine("纸张: " + d.papername + " " + d.mypaperwidth + "x" + d.mypaperheight + (d.PaperLandscape ? " 横向" : " 纵向"));
				Console.WriteLine("页边距: " + d.mypapermarign);
				Console.WriteLine("表格打印样式: " + d.printtype + "  水印: " + d.mywatermarktext + "  装订线: " + d.myisdrawZDX + " " + d.myZDXtype);
				Console.WriteLine("排序列: " + d.mysortcolumn + "  分组列: " + d.mygroupcolumne + "  汇总列: " + d.myhzcolumns);
				// Column state is read from the grid itself after the dialog closes, so it shows
				// whatever the columns hold at that point.
				foreach (DataGridViewColumn c in grid.Columns)
					Console.WriteLine("列 " + c.Name + ": " + c.HeaderText + (c.Visible ? " 打印" : " 不打印") + " 宽" + c.Width + " 顺序" + c.DisplayIndex);
			}
			else
			{
				Console.WriteLine("已取消");
			}
		}
	}
}

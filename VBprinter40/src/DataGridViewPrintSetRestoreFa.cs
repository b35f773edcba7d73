/*
 * Loads a saved print scheme from an INI file into the print settings dialog, writing each value
 * to its control and, for most settings, to the field the printing code uses. A section name and a
 * success flag are shared by three small lambdas, so every read goes to the section set most
 * recently and a failing conversion is swallowed. The page, watermark, binding line, table format,
 * cell margin, title, header and footer sections are always read. The grid, column and grouping
 * sections follow only when a column count was stored, and the column lookups need the grid to
 * already hold columns with the saved names.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace VBprinter40
{
	public partial class DataGridViewPrintSet
	{
		/// <summary>
		/// Reads back a scheme that SaveFa wrote, into the controls and the public fields. Returns false when a key
		/// cannot be read or a saved column is not in the grid; the rest is still read.
		/// </summary>
		private bool RestoreFa(string myfile)
		{
			bool ok = true;
			string setblock = "";
			// Captures the variable setblock, not its value, so each call reads from whichever
			// section was assigned last; a missing key or section comes back as an empty string.
			Func<string, string> r = key => Module1.ReadINI(setblock, key, "", myfile);
			// Only the exact text 1 counts as true; a missing key, 0 or any other text gives
			// false.
			Func<string, bool> rb = key => Operators.CompareString(r(key), "1", false) == 0;
			// Runs one assignment and turns any exception into ok = false, so a bad value leaves
			// that setting as it was and the following keys are still read.
			Action<Action> tryset = a =>
			{
				try
				{
					a();
				}
				catch (Exception)
				{
					ok = false;
				}
			};

			setblock = "页面设置";
			// The four paper values are read as one step: if, say, the width key is empty,
			// paperkind and papername are already replaced, the height stays old and SelectPaper
			// is not called.
			tryset(() =>
			{
				paperkind = (PaperKind)Conversions.ToInteger(r("纸张"));
				papername = r("纸张名称");
				mypaperwidth = Conversions.ToDecimal(r("纸张宽度"));
				mypaperheight = Conversions.ToDecimal(r("纸张高度"));
				SelectPaper();
			});
			tryset(() => fx.Text = r("方向"));
			tryset(() =>
			{
				pagemargint.Text = r("上边距");
				pagemarginb.Text = r("下边距");
				pagemarginl.Text = r("左边距");
				pagemarginr.Text = r("右边距");
				// Margins takes left, right, top, bottom in that order; a non-integer text throws
				// after the text boxes already show the new values, so mypapermarign then keeps
				// its old margins.
				mypapermarign = new Margins(Conversions.ToInteger(pagemarginl.Text), Conversions.ToInteger(pagemarginr.Text), Conversions.ToInteger(pagemargint.Text), Conversions.ToInteger(pagemarginb.Text));
			});

			setblock = "水印设置";
			tryset(() => sytext.Text = r("内容"));
			tryset(() => syfx.Text = r("方向"));
			// An empty numeric key throws in ToDecimal, while an empty colour or font key does not
			// throw but yields Color.Empty or null.
			tryset(() => sytm.Value = Conversions.ToDecimal(r("透明度")));
			tryset(() => sytext.ForeColor = mywatermarkcolor = Module1.ConvertStringToColor(r("前景颜色")));
			tryset(() => sytext.Font = mywatermarkfont = Module1.ConvertStringToFont(r("字体")));

			setblock = "装订线";
			tryset(() => isdrawzdx.Checked = rb("打印装订线[0-1]"));
			tryset(() => myZDXtype = (TheZDXTYPE)Conversions.ToInteger(r("装订类型[0-3]")));
			tryset(() => zdxposition.Text = r("装订线边距(1/100厘米)"));
			tryset(() => zdxtext.Font = myZDXfont = Module1.ConvertStringToFont(r("装订线字体")));
			tryset(() => zdxtext.Text = r("装订线文字"));
			tryset(() => zdxtext.ForeColor = myZDXtextcolor = Module1.ConvertStringToColor(r("装订线文字颜色")));
			tryset(() => myZDXlinestyle = (DashStyle)Conversions.ToInteger(r("装订线线型[0-4]")));
			tryset(() => zdxlinecolor.ForeColor = myZDXlinecolor = Module1.ConvertStringToColor(r("装订线颜色")));
			// Called outside tryset after the whole section, so it runs even when myZDXtype could
			// not be read, and then sees its old value.
			SetZDXRadios();

			setblock = "表格打印格式";
			tryset(() =>
			{
				printtype = Conversions.ToInteger(r("表格打印样式[1-4]"));
				// Exactly one of the four buttons ends up checked for 1 to 4; any other number
				// unchecks all four.
				R1.Checked = printtype == 1;
				R2.Checked = printtype == 2;
				R3.Checked = printtype == 3;
				R4.Checked = printtype == 4;
			});
			tryset(() => dq.Text = r("表格对齐"));
			tryset(() => bk.Text = r("表格边框"));
			tryset(() => kd.Checked = rb("适合纸张宽度[0-1]"));
			tryset(() => gd.Checked = rb("自动调整行高[0-1]"));
			tryset(() => minsize.Text = r("最小字号"));
			tryset(() => bt.Checked = rb("标题行重复打印[0-1]"));
			tryset(() => bj.Checked = rb("打印表格背景颜色[0-1]"));
			tryset(() => gsf.Checked = rb("自动调整行高与列宽[0-1]"));
			tryset(() => gzjj.Value = Conversions.ToDecimal(r("工资条间距")));
			tryset(() => lz.Checked = rb("工资条打印零值[0-1]"));
			tryset(() => gzwrap.Checked = rb("工资条自动换行打印[0-1]"));
			tryset(() => ls.Text = r("多栏打印的栏数"));
			tryset(() => ljj.Value = Conversions.ToDecimal(r("多栏打印的栏间距")));
			tryset(() => zh.Checked = rb("多栏打印最后一页风格[0-1]"));
			tryset(() => columns.Text = r("跨页打印的固定列数"));
			tryset(() => Button23.ForeColor = dgvtoprint.GridColor = Module1.ConvertStringToColor(r("表格线颜色")));
			tryset(() => autoaddrow.Checked = rb("补白打印[0-1]"));
			tryset(() => yj.Checked = rb("表格页脚每页重复打印[0-1]"));
			tryset(() => gwxdoubleline.Checked = rb("双表格线[0-1]"));
			tryset(() => gwxdoublinespace.Text = r("双表格线间距(1/100厘米)"));
			tryset(() => gwxouterborder.Checked = rb("表格外边框[0-1]"));
			tryset(() => gwxouterborderwidth.Text = r("表格外边框线宽(1/100厘米)"));
			tryset(() => Button39.ForeColor = myouterbordercolor = Module1.ConvertStringToColor(r("表格外边框颜色")));

			setblock = "单元格默认边距";
			// Plain text assignments cannot fail, so these are not wrapped and never clear ok.
			cleft.Text = r("左边距(毫米)");
			cright.Text = r("右边距(毫米)");
			ctop.Text = r("上边距(毫米)");
			cbottom.Text = r("下边距(毫米)");

			setblock = "打印标题设置";
			maintitle.Text = r("主标题");
			tryset(() => maintitle.Font = ztitlefont = Module1.ConvertStringToFont(r("主标题字体")));
			tryset(() =>
			{
				mydefaultcolor = Module1.ConvertStringToColor(r("主标题前景颜色"));
				SetColor(mydefaultcolor, maintitle, subtitle, tablel, tablem, tabler, tableleft, tablemiddle, tableright);
			});
			tryset(() => zys.SelectedIndex = Conversions.ToInteger(r("主标题文字风格[0-6]")));
			subtitle.Text = r("辅标题");
			tryset(() => subtitle.Font = ftitlefont = Module1.ConvertStringToFont(r("辅标题字体")));
			tryset(() => fys.SelectedIndex = Conversions.ToInteger(r("辅标题文字风格[0-6]")));
			tryset(() => myshapedepth = Conversions.ToInteger(r("标题特效时的深度")));

			// Table header, table footer and page sections reuse the same key names (左边, 字体 and so
			// on); only the current setblock tells them apart.
			setblock = "表格页眉";
			tablel.Text = r("左边");
			tablem.Text = r("中间");
			tabler.Text = r("右边");
			// The integer is cast to StringAlignment with no range check (0 Near, 1 Center, 2
			// Far), stored in the field and then shown through AlignText.
			tryset(() => tabletopleftalign.Text = AlignText(myTableTopLeftTitleAlign = (StringAlignment)Conversions.ToInteger(r("左边对齐[0-2]"))));
			tryset(() => tabletopmiddlealign.Text = AlignText(myTableTopMiddleTitleAlign = (StringAlignment)Conversions.ToInteger(r("中间对齐[0-2]"))));
			tryset(() => tabletoprightalign.Text = AlignText(myTableTopRightTitleAlign = (StringAlignment)Conversions.ToInteger(r("右边对齐[0-2]"))));
			tryset(() => SetFont(mytopfont = Module1.ConvertStringToFont(r("字体")), tablel, tablem, tabler));
			drawheader.Checked = rb("打印页眉横线[0-1]");

			setblock = "表格页脚";
			tableleft.Text = r("左边");
			tablemiddle.Text = r("中间");
			tableright.Text = r("右边");
			tryset(() => tablebottomleftalign.Text = AlignText(myTableBottomLeftTitleAlign = (StringAlignment)Conversions.ToInteger(r("左边对齐[0-2]"))));
			tryset(() => tablebottommiddlealign.Text = AlignText(myTableBottomMiddleTitleAlign = (StringAlignment)Conversions.ToInteger(r("中间对齐[0-2]"))));
			tryset(() => tablebottomrightalign.Text = AlignText(myTableBottomRightTitleAlign = (StringAlignment)Conversions.ToInteger(r("右边对齐[0-2]"))));
			tryset(() => SetFont(mybottomfont = Module1.ConvertStringToFont(r("字体")), tableleft, tablemiddle, tableright));
			drawfooter.Checked = rb("打印页脚横线[0-1]");

			setblock = "页面页眉";
			pagel.Text = r("左边");
			pagem.Text = r("中间");
			pager.Text = r("右边");
			tryset(() => SetFont(myheaderfont = Module1.ConvertStringToFont(r("字体")), pagel, pagem, pager));
			tryset(() => SetColor(myheadercolor = Module1.ConvertStringToColor(r("前景颜色")), pagel, pagem, pager));

			setblock = "页面页脚";
			pageleft.Text = r("左边");
			pagemiddle.Text = r("中间");
			pageright.Text = r("右边");
			tryset(() => SetFont(myfooterfont = Module1.ConvertStringToFont(r("字体")), pageleft, pagemiddle, pageright));
			tryset(() => SetColor(myfootercolor = Module1.ConvertStringToColor(r("前景颜色")), pageleft, pagemiddle, pageright));

			setblock = "页面右边";
			rightt.Text = r("上边");
			rightm.Text = r("中间");
			rightb.Text = r("下边");
			tryset(() => SetFont(myrightfont = Module1.ConvertStringToFont(r("字体")), rightt, rightm, rightb));
			tryset(() => SetColor(myrightcolor = Module1.ConvertStringToColor(r("前景颜色")), rightt, rightm, rightb));

			// The grid, sum, sort and column sections are there only when the scheme was saved with the grid settings.
			setblock = "表格默认设置";
			// Only the presence of the count is tested; how many column sections are read comes
			// from C1.Items.Count instead. Returning here also skips ComputeWidth and the C1
			// selection.
			if (Operators.CompareString(r("表格总列数"), "", false) == 0)
				return ok;
			tryset(() => headerfont.Font = dgvtoprint.ColumnHeadersDefaultCellStyle.Font = Module1.ConvertStringToFont(r("标题字段名默认字体")));
			tryset(() => headerfont.ForeColor = dgvtoprint.ColumnHeadersDefaultCellStyle.ForeColor = Module1.ConvertStringToColor(r("标题字段名认前景颜色")));
			tryset(() => headerfont.BackColor = dgvtoprint.ColumnHeadersDefaultCellStyle.BackColor = Module1.ConvertStringToColor(r("标题字段名默认背景颜色")));
			tryset(() => fontshow.Font = dgvtoprint.DefaultCellStyle.Font = Module1.ConvertStringToFont(r("单元格默认字体")));
			tryset(() => fontshow.ForeColor = dgvtoprint.DefaultCellStyle.ForeColor = Module1.ConvertStringToColor(r("单元格默认前景颜色")));
			tryset(() => fontshow.BackColor = dgvtoprint.DefaultCellStyle.BackColor = Module1.ConvertStringToColor(r("单元格默认背景颜色")));
			tryset(() =>
			{
				Color fore = Module1.ConvertStringToColor(r("奇数行默认前景颜色"));
				Color back = Module1.ConvertStringToColor(r("奇数行默认背景颜色"));
				// An empty stored colour means the odd-row colour is not set: its check box is
				// ticked and the preview label jsh falls back to the default cell colours shown in
				// fontshow.
				Cforecolor.Checked = fore.IsEmpty;
				Cbackcolor.Checked = back.IsEmpty;
				dgvtoprint.AlternatingRowsDefaultCellStyle.ForeColor = fore;
				dgvtoprint.AlternatingRowsDefaultCellStyle.BackColor = back;
				jsh.ForeColor = fore.IsEmpty ? fontshow.ForeColor : fore;
				jsh.BackColor = back.IsEmpty ? fontshow.BackColor : back;
			});
			tryset(() => rowheight.Value = Conversions.ToDecimal(r("默认行高[毫米]")));

			int count = C1.Items.Count;
			List<DataGridViewColumn> order = new List<DataGridViewColumn>();
			// Section i describes the column shown at position i; with three items, for example,
			// sections 第1列 to 第3列 are read.
			for (int i = 1; i <= count; i++)
			{
				setblock = "第" + Conversions.ToString(i) + "列";
				DataGridViewColumn col = dgvtoprint.Columns[r("名称")];
				// A name that is empty or not in the grid gives null from the Columns indexer;
				// that section is skipped and left out of order.
				if (col == null)
				{
					ok = false;
					continue;
				}
				order.Add(col);
				// HeaderText and Visible are set outside tryset because a missing key only yields
				// empty text or false.
				col.HeaderText = r("显示的文本");
				col.Visible = rb("是否打印[0-1]");
				tryset(() => col.DefaultCellStyle.Font = Module1.ConvertStringToFont(r("默认字体")));
				tryset(() => col.DefaultCellStyle.ForeColor = Module1.ConvertStringToColor(r("默认前景色")));
				tryset(() => col.DefaultCellStyle.BackColor = Module1.ConvertStringToColor(r("默认背景色")));
				// Any text other than the three known ones, including a missing key, gives NotSet,
				// so the column falls back to the grid's default alignment.
				switch (r("文本对齐方式"))
				{
					case "左对齐":
						col.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
						break;
					case "居中对齐":
						col.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
						break;
					case "右对齐":
						col.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
						break;
					default:
						col.DefaultCellStyle.Alignment = DataGridViewContentAlignment.NotSet;
						break;
				}
				switch (r("文本允许换行"))
				{
					case "允许":
						col.DefaultCellStyle.WrapMode = DataGridViewTriState.True;
						break;
					case "不允许":
						col.DefaultCellStyle.WrapMode = DataGridViewTriState.False;
						break;
					default:
						col.DefaultCellStyle.WrapMode = DataGridViewTriState.NotSet;
						break;
				}
				// The stored width is in millimetres; myp.ConvertFromMM's result is rounded (to
				// even on .5), and the checked cast throws on overflow, which tryset catches,
				// keeping the old width.
				tryset(() => col.Width = checked((int)Math.Round(myp.ConvertFromMM(Conversions.ToSingle(r("列宽(毫米)")), true))));
				// Positions follow the section number, not the count of columns found so far.
				col.DisplayIndex = i - 1;
			}

			setblock = "分组汇总排序设置";
			myhzcolumns = r("要汇总的列");
			mysortcolumn = r("要排序的列");
			mygroupcolumne = r("要分组列");
			curitem = "";
			// Gets only the columns that were found, in saved order.
			FillColumnLists(order.ToArray());
			tryset(() => hzfontshow.Font = myhzfont = Module1.ConvertStringToFont(r("汇总行字体")));
			tryset(() => hzfontshow.ForeColor = myhzforecolor = Module1.ConvertStringToColor(r("汇总行前景颜色")));
			tryset(() => hzfontshow.BackColor = myhzbackcolor = Module1.ConvertStringToColor(r("汇总行背景颜色")));
			tryset(() => sumalign.Text = AlignText(mySumNumberAlign = (StringAlignment)Conversions.ToInteger(r("汇总行数字对齐方式[0-2]"))));
			// A missing key gives false, so the descending button is selected.
			mysorttype = rb("升序排序");
			sorta.Checked = mysorttype;
			sortd.Checked = !mysorttype;
			groupnewpage.Checked = mygroupnewpage = rb("每组换新页打印");
			addrowid.Checked = myaddrowid = rb("第一列前添加行号");
			addrownew.Checked = myaddrownew = rb("每组行号重新编号");
			// Runs only after the column widths above have been restored.
			ComputeWidth();
			// Guarded because setting SelectedIndex to 0 on an empty list throws.
			if (C1.Items.Count > 0)
				C1.SelectedIndex = 0;
			return ok;
		}
	}
}

/*
 * Saves the print-settings dialog to an INI file through Module1.WriteINI, one named section at a
 * time. The first pass covers page setup, watermark, binding line, table format, cell padding,
 * titles, table and page headers and footers, and right-margin text. When issaveDGVsetting is
 * true, it goes on to write the grid's default styles, the summary, sort and group choices, and
 * one section per C1 entry with that column's style, alignment, wrap mode and width.
 * ParaPaperType, GetZDXTypeAndLineType and GethzColumns run before the fields they precede are
 * read, and those fields are then saved.
 */
using System.Drawing.Printing;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace VBprinter40
{
	public partial class DataGridViewPrintSet
	{
		/// <summary>
		/// myfile is the INI path passed to every write. issaveDGVsetting decides whether the
		/// grid-level and per-column sections after the right-margin section are written. The
		/// page-level sections are always written.
		/// </summary>
		private void SaveFa(string myfile, bool issaveDGVsetting)
		{
			int i;
			string myname;
			string myvalue;
			string setblock = "页面设置";
			// This runs before paperkind, papername, mypaperwidth and mypaperheight are read
			// below.
			this.ParaPaperType();

			// Both of these flags are written as "0" every time, whatever the dialog shows.
			Module1.WriteINI(setblock, "新页[0-1]", "0", myfile);
			Module1.WriteINI(setblock, "创建方案[0-1]", "0", myfile);

			// The paper kind is stored as its integer enum value, so it reads back as a number
			// rather than a name.
			Module1.WriteINI(setblock, "纸张", Conversions.ToString((int)paperkind), myfile);

			PaperSize myps;
			// PaperKind.Letter is 1, so only PaperKind.Custom (0) takes this branch. A custom
			// paper is either the user-sized "[自定义纸张]" entry, which is written from the stored
			// width and height, or a named form that is looked up on the current printer.
			if (paperkind < PaperKind.Letter)
			{
				if (Operators.CompareString(papername, "[自定义纸张]", false) == 0)
				{
					Module1.WriteINI(setblock, "纸张名称", "", myfile);
					Module1.WriteINI(setblock, "纸张宽度", Conversions.ToString(mypaperwidth), myfile);
					Module1.WriteINI(setblock, "纸张高度", Conversions.ToString(mypaperheight), myfile);
				}
				else
				{
					// For a named custom form, the printer is searched by name, and the dialog's
					// papername is written rather than the PaperSize's own name.
					myps = definepaper.GetPrintForm(currentprintname, papername);
					if (myps != null)
					{
						Module1.WriteINI(setblock, "纸张名称", papername, myfile);
						// PaperSize dimensions are in hundredths of an inch, and multiplying by
						// 2.54/10 gives millimetres. For example, a width of 827 becomes 827 ×
						// 0.254 = 210.058.
						Module1.WriteINI(setblock, "纸张宽度", Conversions.ToString(myps.Width * 2.54 / 10), myfile);
						Module1.WriteINI(setblock, "纸张高度", Conversions.ToString(myps.Height * 2.54 / 10), myfile);
					}
					else
					{
						// If the printer has no matching form, an empty name and zero sizes are
						// written so the section still has every key.
						Module1.WriteINI(setblock, "纸张名称", "", myfile);
						Module1.WriteINI(setblock, "纸张宽度", "0", myfile);
						Module1.WriteINI(setblock, "纸张高度", "0", myfile);
					}
				}
			}
			else
			{
				// Standard kinds are looked up by kind on the current printer, and the name saved
				// is the one the PaperSize reports.
				myps = definepaper.GetPrintForm(currentprintname, paperkind);
				if (myps != null)
				{
					Module1.WriteINI(setblock, "纸张名称", myps.PaperName, myfile);
					Module1.WriteINI(setblock, "纸张宽度", Conversions.ToString(myps.Width * 2.54 / 10), myfile);
					Module1.WriteINI(setblock, "纸张高度", Conversions.ToString(myps.Height * 2.54 / 10), myfile);
				}
				else
				{
					Module1.WriteINI(setblock, "纸张名称", "", myfile);
					Module1.WriteINI(setblock, "纸张宽度", "0", myfile);
					Module1.WriteINI(setblock, "纸张高度", "0", myfile);
				}
			}


			// Orientation and the four page margins are saved as the controls' text, exactly as
			// shown, with no parsing.
			Module1.WriteINI(setblock, "方向", fx.Text, myfile);

			Module1.WriteINI(setblock, "上边距", pagemargint.Text, myfile);
			Module1.WriteINI(setblock, "下边距", pagemarginb.Text, myfile);
			Module1.WriteINI(setblock, "左边距", pagemarginl.Text, myfile);
			Module1.WriteINI(setblock, "右边距", pagemarginr.Text, myfile);

			setblock = "水印设置";
			Module1.WriteINI(setblock, "内容", sytext.Text, myfile);
			Module1.WriteINI(setblock, "方向", syfx.Text, myfile);
			// Transparency is saved from the control's numeric Value rather than from its text.
			Module1.WriteINI(setblock, "透明度", Conversions.ToString(sytm.Value), myfile);
			Module1.WriteINI(setblock, "前景颜色", Module1.ConvertColorToString(sytext.ForeColor), myfile);
			Module1.WriteINI(setblock, "字体", Module1.ConvertFontToString(sytext.Font), myfile);

			setblock = "装订线";
			// This runs before myZDXtype, myZDXlinestyle and the binding-line font and colours are
			// read below.
			this.GetZDXTypeAndLineType();
			// IIf returns an object, so Conversions.ToString turns the chosen "1" or "0" into the
			// stored flag. Every checkbox in this method is saved this way.
			Module1.WriteINI(setblock, "打印装订线[0-1]", Conversions.ToString(Interaction.IIf(isdrawzdx.Checked, "1", "0")), myfile);
			Module1.WriteINI(setblock, "装订类型[0-3]", Conversions.ToString((int)myZDXtype), myfile);
			Module1.WriteINI(setblock, "装订线边距(1/100厘米)", zdxposition.Text, myfile);
			Module1.WriteINI(setblock, "装订线字体", Module1.ConvertFontToString(myZDXfont), myfile);
			Module1.WriteINI(setblock, "装订线文字", zdxtext.Text, myfile);
			Module1.WriteINI(setblock, "装订线文字颜色", Module1.ConvertColorToString(myZDXtextcolor), myfile);
			Module1.WriteINI(setblock, "装订线线型[0-4]", Conversions.ToString((int)myZDXlinestyle), myfile);
			Module1.WriteINI(setblock, "装订线颜色", Module1.ConvertColorToString(myZDXlinecolor), myfile);

			setblock = "表格打印格式";
			// printtype is the style number kept by the form, not a control's text.
			Module1.WriteINI(setblock, "表格打印样式[1-4]", Conversions.ToString(printtype), myfile);
			Module1.WriteINI(setblock, "表格对齐", dq.Text, myfile);
			Module1.WriteINI(setblock, "表格边框", bk.Text, myfile);
			Module1.WriteINI(setblock, "适合纸张宽度[0-1]", Conversions.ToString(Interaction.IIf(kd.Checked, "1", "0")), myfile);
			Module1.WriteINI(setblock, "自动调整行高[0-1]", Conversions.ToString(Interaction.IIf(gd.Checked, "1", "0")), myfile);
			Module1.WriteINI(setblock, "最小字号", minsize.Text, myfile);
			Module1.WriteINI(setblock, "标题行重复打印[0-1]", Conversions.ToString(Interaction.IIf(bt.Checked, "1", "0")), myfile);
			Module1.WriteINI(setblock, "打印表格背景颜色[0-1]", Conversions.ToString(Interaction.IIf(bj.Checked, "1", "0")), myfile);
			Module1.WriteINI(setblock, "自动调整行高与列宽[0-1]", Conversions.ToString(Interaction.IIf(gsf.Checked, "1", "0")), myfile);

			Module1.WriteINI(setblock, "工资条间距", Conversions.ToString(gzjj.Value), myfile);
			Module1.WriteINI(setblock, "工资条打印零值[0-1]", Conversions.ToString(Interaction.IIf(lz.Checked, "1", "0")), myfile);

			Module1.WriteINI(setblock, "工资条自动换行打印[0-1]", Conversions.ToString(Interaction.IIf(gzwrap.Checked, "1", "0")), myfile);


			Module1.WriteINI(setblock, "多栏打印的栏数", ls.Text, myfile);
			Module1.WriteINI(setblock, "多栏打印的栏间距", ljj.Text, myfile);
			Module1.WriteINI(setblock, "多栏打印最后一页风格[0-1]", Conversions.ToString(Interaction.IIf(zh.Checked, "1", "0")), myfile);
			Module1.WriteINI(setblock, "跨页打印的固定列数", columns.Text, myfile);
			// The grid-line colour is read from dgvtoprint itself, not from a dialog control.
			Module1.WriteINI(setblock, "表格线颜色", Module1.ConvertColorToString(dgvtoprint.GridColor), myfile);

			Module1.WriteINI(setblock, "补白打印[0-1]", Conversions.ToString(Interaction.IIf(autoaddrow.Checked, "1", "0")), myfile);
			Module1.WriteINI(setblock, "表格页脚每页重复打印[0-1]", Conversions.ToString(Interaction.IIf(yj.Checked, "1", "0")), myfile);

			Module1.WriteINI(setblock, "双表格线[0-1]", Conversions.ToString(Interaction.IIf(gwxdoubleline.Checked, "1", "0")), myfile);
			Module1.WriteINI(setblock, "双表格线间距(1/100厘米)", gwxdoublinespace.Text, myfile);
			Module1.WriteINI(setblock, "表格外边框[0-1]", Conversions.ToString(Interaction.IIf(gwxouterborder.Checked, "1", "0")), myfile);
			Module1.WriteINI(setblock, "表格外边框线宽(1/100厘米)", gwxouterborderwidth.Text, myfile);
			Module1.WriteINI(setblock, "表格外边框颜色", Module1.ConvertColorToString(myouterbordercolor), myfile);

			setblock = "单元格默认边距";
			Module1.WriteINI(setblock, "左边距(毫米)", cleft.Text, myfile);
			Module1.WriteINI(setblock, "右边距(毫米)", cright.Text, myfile);
			Module1.WriteINI(setblock, "上边距(毫米)", ctop.Text, myfile);
			Module1.WriteINI(setblock, "下边距(毫米)", cbottom.Text, myfile);

			setblock = "打印标题设置";
			Module1.WriteINI(setblock, "主标题", maintitle.Text, myfile);
			Module1.WriteINI(setblock, "主标题字体", Module1.ConvertFontToString(maintitle.Font), myfile);
			Module1.WriteINI(setblock, "主标题前景颜色", Module1.ConvertColorToString(maintitle.ForeColor), myfile);
			// Title styles are saved as the combo box's SelectedIndex. An empty selection gives
			// -1.
			Module1.WriteINI(setblock, "主标题文字风格[0-6]", Conversions.ToString(zys.SelectedIndex), myfile);
			Module1.WriteINI(setblock, "辅标题", subtitle.Text, myfile);
			Module1.WriteINI(setblock, "辅标题字体", Module1.ConvertFontToString(subtitle.Font), myfile);
			Module1.WriteINI(setblock, "辅标题文字风格[0-6]", Conversions.ToString(fys.SelectedIndex), myfile);
			Module1.WriteINI(setblock, "标题特效时的深度", Conversions.ToString(myshapedepth), myfile);

			setblock = "表格页眉";
			Module1.WriteINI(setblock, "左边", tablel.Text, myfile);
			// Each alignment field is written as its integer enum value.
			Module1.WriteINI(setblock, "左边对齐[0-2]", Conversions.ToString((int)myTableTopLeftTitleAlign), myfile);
			Module1.WriteINI(setblock, "中间", tablem.Text, myfile);
			Module1.WriteINI(setblock, "中间对齐[0-2]", Conversions.ToString((int)myTableTopMiddleTitleAlign), myfile);
			Module1.WriteINI(setblock, "右边", tabler.Text, myfile);
			Module1.WriteINI(setblock, "右边对齐[0-2]", Conversions.ToString((int)myTableTopRightTitleAlign), myfile);
			Module1.WriteINI(setblock, "字体", Module1.ConvertFontToString(tablel.Font), myfile);
			Module1.WriteINI(setblock, "打印页眉横线[0-1]", Conversions.ToString(Interaction.IIf(drawheader.Checked, "1", "0")), myfile);

			setblock = "表格页脚";
			Module1.WriteINI(setblock, "左边", tableleft.Text, myfile);
			Module1.WriteINI(setblock, "左边对齐[0-2]", Conversions.ToString((int)myTableBottomLeftTitleAlign), myfile);
			Module1.WriteINI(setblock, "中间", tablemiddle.Text, myfile);
			Module1.WriteINI(setblock, "中间对齐[0-2]", Conversions.ToString((int)myTableBottomMiddleTitleAlign), myfile);
			Module1.WriteINI(setblock, "右边", tableright.Text, myfile);
			Module1.WriteINI(setblock, "右边对齐[0-2]", Conversions.ToString((int)myTableBottomRightTitleAlign), myfile);
			Module1.WriteINI(setblock, "字体", Module1.ConvertFontToString(tableleft.Font), myfile);
			Module1.WriteINI(setblock, "打印页脚横线[0-1]", Conversions.ToString(Interaction.IIf(drawfooter.Checked, "1", "0")), myfile);

			setblock = "页面页眉";
			Module1.WriteINI(setblock, "左边", pagel.Text, myfile);
			Module1.WriteINI(setblock, "中间", pagem.Text, myfile);
			Module1.WriteINI(setblock, "右边", pager.Text, myfile);
			Module1.WriteINI(setblock, "字体", Module1.ConvertFontToString(pagel.Font), myfile);
			Module1.WriteINI(setblock, "前景颜色", Module1.ConvertColorToString(pagel.ForeColor), myfile);


			setblock = "页面页脚";
			Module1.WriteINI(setblock, "左边", pageleft.Text, myfile);
			Module1.WriteINI(setblock, "中间", pagemiddle.Text, myfile);
			Module1.WriteINI(setblock, "右边", pageright.Text, myfile);
			Module1.WriteINI(setblock, "字体", Module1.ConvertFontToString(pageleft.Font), myfile);
			Module1.WriteINI(setblock, "前景颜色", Module1.ConvertColorToString(pageleft.ForeColor), myfile);

			setblock = "页面右边";
			Module1.WriteINI(setblock, "上边", rightt.Text, myfile);
			Module1.WriteINI(setblock, "中间", rightm.Text, myfile);
			Module1.WriteINI(setblock, "下边", rightb.Text, myfile);
			Module1.WriteINI(setblock, "字体", Module1.ConvertFontToString(rightt.Font), myfile);
			Module1.WriteINI(setblock, "前景颜色", Module1.ConvertColorToString(rightt.ForeColor), myfile);

			// Without grid settings, the file ends after the right-margin section, and no
			// default-style, summary or column sections are written.
			if (!issaveDGVsetting)
			{
				return;
			}

			setblock = "表格默认设置";
			Module1.WriteINI(setblock, "标题字段名默认字体", Module1.ConvertFontToString(headerfont.Font), myfile);
			Module1.WriteINI(setblock, "标题字段名认前景颜色", Module1.ConvertColorToString(headerfont.ForeColor), myfile);
			Module1.WriteINI(setblock, "标题字段名默认背景颜色", Module1.ConvertColorToString(headerfont.BackColor), myfile);

			Module1.WriteINI(setblock, "单元格默认字体", Module1.ConvertFontToString(fontshow.Font), myfile);
			Module1.WriteINI(setblock, "单元格默认前景颜色", Module1.ConvertColorToString(fontshow.ForeColor), myfile);
			Module1.WriteINI(setblock, "单元格默认背景颜色", Module1.ConvertColorToString(fontshow.BackColor), myfile);

			// The total column count comes from the grid. The number of column sections written
			// below comes from C1, so the two counts can differ.
			Module1.WriteINI(setblock, "表格总列数", Conversions.ToString(dgvtoprint.ColumnCount), myfile);

			Module1.WriteINI(setblock, "奇数行默认前景颜色", Module1.ConvertColorToString(dgvtoprint.AlternatingRowsDefaultCellStyle.ForeColor), myfile);
			Module1.WriteINI(setblock, "奇数行默认背景颜色", Module1.ConvertColorToString(dgvtoprint.AlternatingRowsDefaultCellStyle.BackColor), myfile);

			Module1.WriteINI(setblock, "默认行高[毫米]", Conversions.ToString(rowheight.Value), myfile);

			setblock = "分组汇总排序设置";
			// This runs before myhzcolumns is written on the next line.
			this.GethzColumns();
			Module1.WriteINI(setblock, "要汇总的列", myhzcolumns, myfile);
			Module1.WriteINI(setblock, "汇总行字体", Module1.ConvertFontToString(hzfontshow.Font), myfile);
			Module1.WriteINI(setblock, "汇总行前景颜色", Module1.ConvertColorToString(hzfontshow.ForeColor), myfile);
			Module1.WriteINI(setblock, "汇总行背景颜色", Module1.ConvertColorToString(hzfontshow.BackColor), myfile);
			Module1.WriteINI(setblock, "汇总行数字对齐方式[0-2]", Conversions.ToString((int)mySumNumberAlign), myfile);

			// Appending "" on the next line turns a null from an empty selection into an empty
			// string before GetItemName sees it.
			string mysortcolumn = Conversions.ToString(sortcolumn.SelectedItem);
			string itemname = GetItemName(mysortcolumn + "");
			Module1.WriteINI(setblock, "要排序的列", itemname, myfile);

			// Sort direction is saved as "1" for ascending and "0" otherwise.
			Module1.WriteINI(setblock, "升序排序", Conversions.ToString(Interaction.IIf(sorta.Checked, "1", "0")), myfile);

			string mygroupcolumn = Conversions.ToString(groupcolumn.SelectedItem);
			itemname = GetItemName(mygroupcolumn + "");
			Module1.WriteINI(setblock, "要分组列", itemname, myfile);

			Module1.WriteINI(setblock, "每组换新页打印", Conversions.ToString(Interaction.IIf(groupnewpage.Checked, "1", "0")), myfile);
			Module1.WriteINI(setblock, "第一列前添加行号", Conversions.ToString(Interaction.IIf(addrowid.Checked, "1", "0")), myfile);
			Module1.WriteINI(setblock, "每组行号重新编号", Conversions.ToString(Interaction.IIf(addrownew.Checked, "1", "0")), myfile);


			// mygroupcolumn is reused from here on as a scratch string for each column's
			// alignment, wrap and width text.
			mygroupcolumn = "";
			// With an empty C1, lastindex is -1 and no column sections are written.
			int lastindex = C1.Items.Count - 1;
			i = 0;
			while (i <= lastindex)
			{
				// Sections are numbered from 1, so the item at index 0 is written to "第1列", index
				// 1 to "第2列", and so on.
				setblock = "第" + Conversions.ToString(i + 1) + "列";
				myvalue = Conversions.ToString(C1.Items[i]);
				// The display text in C1 is mapped through GetItemName to the column name, which
				// is used to index dgvtoprint.Columns. Both the name and the display text are
				// saved.
				myname = GetItemName(myvalue);

				Module1.WriteINI(setblock, "名称", myname, myfile);
				Module1.WriteINI(setblock, "显示的文本", myvalue, myfile);
				// The print flag comes from the item's checked state in C1.
				Module1.WriteINI(setblock, "是否打印[0-1]", Conversions.ToString(Interaction.IIf(C1.GetItemChecked(i), "1", "0")), myfile);


				// Font, foreground and background come from the column's DefaultCellStyle, not
				// from the grid-wide defaults saved earlier.
				Module1.WriteINI(setblock, "默认字体", Module1.ConvertFontToString(dgvtoprint.Columns[myname].DefaultCellStyle.Font), myfile);

				Module1.WriteINI(setblock, "默认前景色", Module1.ConvertColorToString(dgvtoprint.Columns[myname].DefaultCellStyle.ForeColor), myfile);

				Module1.WriteINI(setblock, "默认背景色", Module1.ConvertColorToString(dgvtoprint.Columns[myname].DefaultCellStyle.BackColor), myfile);



				// The nine content alignments are reduced to their horizontal part, so the
				// vertical position is not saved. For example, TopRight and BottomRight are both
				// written as "右对齐". NotSet is written as its own value.
				switch (dgvtoprint.Columns[myname].DefaultCellStyle.Alignment)
				{
					case DataGridViewContentAlignment.BottomCenter:
					case DataGridViewContentAlignment.MiddleCenter:
					case DataGridViewContentAlignment.TopCenter:
						{
							mygroupcolumn = "居中对齐";
							break;
						}

					case DataGridViewContentAlignment.BottomLeft:
					case DataGridViewContentAlignment.MiddleLeft:
					case DataGridViewContentAlignment.TopLeft:
						{
							mygroupcolumn = "左对齐";
							break;
						}

					case DataGridViewContentAlignment.NotSet:
						{
							mygroupcolumn = "未设置";
							break;
						}

					case DataGridViewContentAlignment.BottomRight:
					case DataGridViewContentAlignment.MiddleRight:
					case DataGridViewContentAlignment.TopRight:
						{
							mygroupcolumn = "右对齐";
							break;
						}
				}

				Module1.WriteINI(setblock, "文本对齐方式", mygroupcolumn, myfile);

				// All three tri-state wrap values map to text, so the key always receives one of
				// three strings.
				switch (dgvtoprint.Columns[myname].DefaultCellStyle.WrapMode)
				{
					case DataGridViewTriState.NotSet:
						{
							mygroupcolumn = "未设置";
							break;
						}

					case DataGridViewTriState.True:
						{
							mygroupcolumn = "允许";
							break;
						}

					case DataGridViewTriState.False:
						{
							mygroupcolumn = "不允许";
							break;
						}
				}

				Module1.WriteINI(setblock, "文本允许换行", mygroupcolumn, myfile);

				// The column width is converted from display units to millimetres by
				// ConvFromDisplayToMM before it is stored.
				mygroupcolumn = Conversions.ToString(ConvFromDisplayToMM(dgvtoprint.Columns[myname].Width));
				Module1.WriteINI(setblock, "列宽(毫米)", mygroupcolumn, myfile);

				// Advancing i moves to the next C1 item. The loop stops after the index lastindex
				// has been written.
				i++;
			}
		}
	}
}

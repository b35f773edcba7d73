/*
 * Tests the DataGridViewPrintSet dialog on a grid of two rows and four columns, the last an image
 * column. Each test opens the dialog, changes controls by name and calls handlers by name, then
 * checks the grid or the public fields. Column edits reach the grid while the dialog is open; the
 * other settings reach the fields when Button3_Click accepts. Scheme files and Excel exports go to
 * unique temp files and are read back with Module1.ReadINI and NPOI.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NPOI.SS.UserModel;
using VBprinter40;
using Xunit;
using static Tests.Ui;

namespace Tests.VBprinter40
{
	public class PrintSetTests
	{
		private static DataGridView Grid()
		{
			// Without the new-row line the grid has exactly two rows. Exports then place the title
			// in row 0, headers in row 1 and data in rows 2 and 3.
			DataGridView g = new DataGridView { Name = "dgvscore", AllowUserToAddRows = false };
			g.Columns.Add("ksh", "考生号");
			g.Columns.Add("xm", "姓名");
			g.Columns.Add("zf", "总分");
			g.Columns.Add(new DataGridViewImageColumn { Name = "tx", HeaderText = "图像" });
			// zf holds a double 95.5 and an int 88, and 88 is read back as a number after export.
			g.Rows.Add("20260001", "张三", 95.5, new Bitmap(4, 4));
			g.Rows.Add("20260002", "李四", 88, new Bitmap(4, 4));
			return g;
		}

		private static DataGridViewPrintSet Open(DataGridView g, string scheme = "")
		{
			// The grid and scheme file are set before Show, so the dialog opens on them.
			DataGridViewPrintSet d = new DataGridViewPrintSet { dgvtoprint = g, schemefilename = scheme };
			d.Show();
			return d;
		}

		private static string Temp(string ext)
		{
			// A fresh GUID per file keeps tests from sharing scheme or export files.
			return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ext);
		}

		[Fact]
		public void OpensOnTheGridInDisplayOrder()
		{
			Run(() =>
			{
				DataGridView g = Grid();
				g.Columns["xm"].Visible = false;
				DataGridViewPrintSet d = Open(g);
				CheckedListBox c1 = Get<CheckedListBox>(d, "C1");
				// C1 lists headers in display order and still lists the hidden 姓名, unchecked.
				Assert.Equal(new object[] { "考生号", "姓名", "总分", "图像" }, c1.Items.Cast<object>());
				Assert.False(c1.GetItemChecked(1));
				Assert.Contains("[自定义纸张]", Get<ComboBox>(d, "papertype").Items.Cast<string>());
				Assert.StartsWith("要打印的列的总宽度", Get<Label>(d, "Label79").Text);
				Call(d, "Button3_Click");
				Assert.False(g.Columns["xm"].Visible);
			});
		}

		[Fact]
		public void ColumnSettingsGoToTheGrid()
		{
			Run(() =>
			{
				DataGridView g = Grid();
				DataGridViewPrintSet d = Open(g);
				CheckedListBox c1 = Get<CheckedListBox>(d, "C1");
				c1.SelectedIndex = 1;
				Get<NumericUpDown>(d, "NumericUpDown1").Value = 30;
				// The grid width must equal Ruler.ConvertFromMM(30, true) rounded to an int, so
				// the dialog and Ruler must convert alike.
				Assert.Equal((int)Math.Round(new Ruler().ConvertFromMM(30, true)), g.Columns["xm"].Width);
				Get<ComboBox>(d, "ldq").Text = "右对齐";
				Get<ComboBox>(d, "ml").Text = "允许";
				Assert.Equal(DataGridViewContentAlignment.MiddleRight, g.Columns["xm"].DefaultCellStyle.Alignment);
				Assert.Equal(DataGridViewTriState.True, g.Columns["xm"].DefaultCellStyle.WrapMode);
				Ui.Font(new Font("宋体", 14f));
				Call(d, "Button9_Click");
				Assert.Equal(14f, g.Columns["xm"].DefaultCellStyle.Font.Size);
				Ui.Color(System.Drawing.Color.Red);
				Call(d, "Button12_Click");
				Assert.Equal(System.Drawing.Color.Red.ToArgb(), g.Columns["xm"].DefaultCellStyle.ForeColor.ToArgb());
				// Checking xm in hz makes myhzcolumns read xm once the dialog accepts.
				Get<CheckedListBox>(d, "hz").SetItemChecked(1, true);
				Input("学生姓名");
				Call(d, "Button30_Click");
				Assert.Equal("学生姓名", g.Columns["xm"].HeaderText);
				Assert.True(c1.GetItemChecked(1));
				// The selected item moves one place up, so the renamed column becomes item 0.
				Call(d, "Button18_Click");
				Assert.Equal("学生姓名", c1.Items[0]);
				c1.SetItemChecked(0, false);
				Call(d, "Button3_Click");
				Assert.False(g.Columns["xm"].Visible);
				// myhzcolumns keeps the column name, not the new header.
				Assert.Equal("xm", d.myhzcolumns);
			});
		}

		[Fact]
		public void RenameToEmptyOrSameTitleChangesNothing()
		{
			Run(() =>
			{
				DataGridView g = Grid();
				DataGridViewPrintSet d = Open(g);
				Input("");
				Call(d, "Button30_Click");
				Input("考生号");
				Call(d, "Button30_Click");
				Input("姓名");
				Call(d, "Button30_Click");
				// Neither an empty title nor a title already in use changes a header, and the
				// first message reports the clash.
				Assert.Equal("考生号", g.Columns["ksh"].HeaderText);
				Assert.Equal("姓名", g.Columns["xm"].HeaderText);
				Assert.Contains("已经存在", Messages[0]);
			});
		}

		[Fact]
		public void GridDefaultsAndAlternatingColours()
		{
			Run(() =>
			{
				DataGridView g = Grid();
				DataGridViewPrintSet d = Open(g);
				Ui.Font(new Font("宋体", 11f));
				Call(d, "Button10_Click");
				Ui.Color(System.Drawing.Color.Blue);
				Call(d, "Button17_Click");
				Get<CheckBox>(d, "Cbackcolor").Checked = false;
				Assert.True(Get<Button>(d, "bbackcolor").Enabled);
				Ui.Color(System.Drawing.Color.Yellow);
				Call(d, "bbackcolor_Click");
				Ui.Color(System.Drawing.Color.Green);
				Call(d, "Button23_Click");
				Assert.Equal(11f, g.DefaultCellStyle.Font.Size);
				Assert.Equal(System.Drawing.Color.Blue.ToArgb(), g.ColumnHeadersDefaultCellStyle.ForeColor.ToArgb());
				Assert.Equal(System.Drawing.Color.Yellow.ToArgb(), g.AlternatingRowsDefaultCellStyle.BackColor.ToArgb());
				Assert.Equal(System.Drawing.Color.Green.ToArgb(), g.GridColor.ToArgb());
				// Checking Cbackcolor again empties the alternating back colour, so alternate rows
				// fall back to the default.
				Get<CheckBox>(d, "Cbackcolor").Checked = true;
				Assert.True(g.AlternatingRowsDefaultCellStyle.BackColor.IsEmpty);
			});
		}

		[Fact]
		public void TableStyleAndFormat()
		{
			Run(() =>
			{
				DataGridViewPrintSet d = Open(Grid());
				Get<RadioButton>(d, "R3").Checked = true;
				Get<ComboBox>(d, "ls").Text = "3";
				Get<ComboBox>(d, "bk").Text = "1010";
				Get<CheckBox>(d, "kd").Checked = false;
				// Unchecking kd enables dq and clears zoomtopaperwidth.
				Assert.True(Get<ComboBox>(d, "dq").Enabled);
				Get<ComboBox>(d, "dq").Text = "居中对齐";
				Get<CheckBox>(d, "gwxouterborder").Checked = true;
				Get<TextBox>(d, "gwxouterborderwidth").Text = "5";
				Call(d, "Button3_Click");
				// R3 gives printtype 3. ls gives mycolumns 3, and bk is kept as the string 1010.
				Assert.Equal(3, d.printtype);
				Assert.Equal(3, d.mycolumns);
				Assert.Equal("1010", d.myborder);
				Assert.False(d.zoomtopaperwidth);
				Assert.Equal(StringAlignment.Center, d.bgalignment);
				Assert.True(d.myouterborder);
				Assert.Equal(5f, d.myouterborderwidth);
			});
		}

		[Fact]
		public void TitlesHeadersFootersAndReportTexts()
		{
			Run(() =>
			{
				DataGridViewPrintSet d = Open(Grid());
				Get<TextBox>(d, "maintitle").Text = "成绩单";
				Ui.Font(new Font("宋体", 20f));
				Call(d, "Button1_Click");
				Ui.Font(new Font("宋体", 12f));
				Call(d, "Button2_Click");
				Get<ComboBox>(d, "tabletopleftalign").Text = "右对齐";
				Assert.Equal(System.Windows.Forms.HorizontalAlignment.Right, Get<TextBox>(d, "tablel").TextAlign);
				Ui.Color(System.Drawing.Color.Red);
				Call(d, "Button22_Click");
				Assert.Equal(System.Drawing.Color.Red.ToArgb(), Get<TextBox>(d, "tableright").ForeColor.ToArgb());
				Get<TextBox>(d, "pagel").Text = "第一页";
				Ui.Font(new Font("宋体", 9f));
				Call(d, "Button8_Click");
				Get<TextBox>(d, "rightm").Text = "右边文字";
				Get<TextBox>(d, "reportheadertext").Text = "报表头";
				Get<ComboBox>(d, "reportheaderalignment").Text = "居中对齐";
				Call(d, "Button3_Click");
				Assert.Equal("成绩单", d.ztitle);
				Assert.Equal(20f, d.ztitlefont.Size);
				Assert.Equal(12f, d.ftitlefont.Size);
				// Drawing with both fonts proves the Font objects handed out are still usable
				// after the dialog accepts.
				using (Graphics gr = Graphics.FromImage(new Bitmap(1, 1)))
				{
					gr.DrawString(d.ztitle, d.ztitlefont, Brushes.Black, 0, 0);
					gr.DrawString(d.ztitle, d.ftitlefont, Brushes.Black, 0, 0);
				}
				// 右对齐 maps to StringAlignment.Far in the field and to HorizontalAlignment.Right on
				// the text box.
				Assert.Equal(StringAlignment.Far, d.myTableTopLeftTitleAlign);
				Assert.Equal(System.Drawing.Color.Red.ToArgb(), d.mydefaultcolor.ToArgb());
				Assert.Equal("第一页", d.mypagel);
				Assert.Equal(9f, d.myheaderfont.Size);
				Assert.Equal("右边文字", d.myrightm);
				Assert.Equal("报表头", d.myreportheadertext);
				Assert.Equal(StringAlignment.Center, d.myreportheaderalignment);
			});
		}

		[Fact]
		public void WatermarkAndBindingLine()
		{
			Run(() =>
			{
				DataGridViewPrintSet d = Open(Grid());
				Get<TextBox>(d, "sytext").Text = "样卷";
				Get<NumericUpDown>(d, "sytm").Value = 200;
				Get<ComboBox>(d, "syfx").SelectedIndex = 1;
				Ui.Color(System.Drawing.Color.Blue);
				Call(d, "Button26_Click");
				Assert.False(Get<GroupBox>(d, "GroupBoxzdx1").Enabled);
				Get<CheckBox>(d, "isdrawzdx").Checked = true;
				Assert.True(Get<GroupBox>(d, "GroupBoxzdx1").Enabled);
				Get<RadioButton>(d, "zdxtype_bottom").Checked = true;
				Get<RadioButton>(d, "zdx_dot").Checked = true;
				Get<TextBox>(d, "zdxposition").Text = "150";
				KeyPressEventArgs key = new KeyPressEventArgs('a');
				// A letter typed into zdxposition is marked handled, so the box rejects it.
				Call(d, "zdxposition_KeyPress", Get<TextBox>(d, "zdxposition"), key);
				Assert.True(key.Handled);
				Call(d, "Button3_Click");
				Assert.Equal("样卷", d.mywatermarktext);
				Assert.Equal(200, d.mywatermarkopacity);
				// syfx index 1 gives mywatermarklandscape false.
				Assert.False(d.mywatermarklandscape);
				Assert.Equal(System.Drawing.Color.Blue.ToArgb(), d.mywatermarkcolor.ToArgb());
				Assert.True(d.myisdrawZDX);
				Assert.Equal(DataGridViewPrintSet.TheZDXTYPE.BOTTOM, d.myZDXtype);
				Assert.Equal(DashStyle.Dot, d.myZDXlinestyle);
				Assert.Equal(150f, d.myZDXposition);
			});
		}

		[Fact]
		public void PaperAndMargins()
		{
			Run(() =>
			{
				DataGridViewPrintSet d = Open(Grid());
				Get<ComboBox>(d, "papertype").SelectedItem = "[自定义纸张]";
				Get<NumericUpDown>(d, "myw").Value = 200;
				Get<NumericUpDown>(d, "myh").Value = 150;
				Get<ComboBox>(d, "fx").Text = "横向";
				Get<TextBox>(d, "pagemarginl").Text = "100";
				Call(d, "Button3_Click");
				Assert.Equal(System.Drawing.Printing.PaperKind.Custom, d.paperkind);
				Assert.Equal(200m, d.mypaperwidth);
				Assert.Equal(150m, d.mypaperheight);
				// 横向 sets PaperLandscape. Only the left margin is typed; the right keeps 254.
				Assert.True(d.PaperLandscape);
				Assert.Equal(100, d.mypapermarign.Left);
				Assert.Equal(254, d.mypapermarign.Right);
			});
		}

		[Fact]
		public void GroupSortAndSumByColumnName()
		{
			Run(() =>
			{
				DataGridViewPrintSet d = Open(Grid());
				Get<ComboBox>(d, "sortcolumn").SelectedItem = "总分";
				Get<RadioButton>(d, "sortd").Checked = true;
				ComboBox group = Get<ComboBox>(d, "groupcolumn");
				group.SelectedItem = "图像";
				// The image column is refused as group column, and the selection falls back to -1.
				Assert.Equal(-1, group.SelectedIndex);
				Assert.Equal("错误，图像列不能作为分组列", Messages[0]);
				group.SelectedItem = "姓名";
				Get<CheckBox>(d, "groupnewpage").Checked = true;
				Get<CheckedListBox>(d, "hz").SetItemChecked(2, true);
				Get<ComboBox>(d, "sumalign").Text = "右对齐";
				Call(d, "Button3_Click");
				Assert.Equal("zf", d.mysortcolumn);
				// sortd makes mysorttype false.
				Assert.False(d.mysorttype);
				Assert.Equal("xm", d.mygroupcolumne);
				Assert.True(d.mygroupnewpage);
				Assert.Equal("zf", d.myhzcolumns);
				Assert.Equal(StringAlignment.Far, d.mySumNumberAlign);
			});
		}

		[Fact]
		public void SavedSchemeReadsBackIntoAFreshDialog()
		{
			string file = Temp(".ini");
			Run(() =>
			{
				DataGridView g = Grid();
				DataGridViewPrintSet d = Open(g);
				Get<TextBox>(d, "maintitle").Text = "期末成绩";
				Get<RadioButton>(d, "R2").Checked = true;
				Get<TextBox>(d, "sytext").Text = "内部资料";
				Get<CheckBox>(d, "isdrawzdx").Checked = true;
				Get<RadioButton>(d, "zdxtype_top").Checked = true;
				Get<CheckedListBox>(d, "C1").SelectedIndex = 2;
				Get<NumericUpDown>(d, "NumericUpDown1").Value = 40;
				Get<ComboBox>(d, "ldq").Text = "居中对齐";
				Get<CheckedListBox>(d, "C1").SetItemChecked(1, false);
				Call(d, "Button19_Click");
				Get<ComboBox>(d, "sortcolumn").SelectedItem = "考生号";
				Get<CheckedListBox>(d, "hz").SetItemChecked(2, true);
				Get<CheckBox>(d, "CheckBox1").Checked = true;
				Ui.PickFile(file);
				// Button24 writes the scheme to the picked file, and Button25 reads it into a
				// fresh dialog on a new grid. The second grid then takes the width, alignment and
				// visibility of the first.
				Call(d, "Button24_Click");
				Assert.Equal("打印方案保存成功", Messages[0]);

				DataGridView g2 = Grid();
				DataGridViewPrintSet d2 = Open(g2);
				Ui.PickFile(file);
				Call(d2, "Button25_Click");
				Assert.Equal("从文件中读取打印方案成功", Messages[1]);
				Assert.Equal(Get<CheckedListBox>(d, "C1").Items.Cast<object>(), Get<CheckedListBox>(d2, "C1").Items.Cast<object>());
				Assert.Equal("期末成绩", Get<TextBox>(d2, "maintitle").Text);
				Assert.Equal("内部资料", Get<TextBox>(d2, "sytext").Text);
				Assert.True(Get<RadioButton>(d2, "zdxtype_top").Checked);
				Assert.Equal(g.Columns["zf"].Width, g2.Columns["zf"].Width);
				Assert.Equal(DataGridViewContentAlignment.MiddleCenter, g2.Columns["zf"].DefaultCellStyle.Alignment);
				Assert.False(g2.Columns["xm"].Visible);
				Call(d2, "Button3_Click");
				Assert.Equal(2, d2.printtype);
				Assert.Equal("ksh", d2.mysortcolumn);
				Assert.Equal("zf", d2.myhzcolumns);

				Ui.PickFile(file + ".none");
				// A missing scheme file gives a not-exists message and changes nothing.
				Call(d2, "Button25_Click");
				Assert.Contains("不存在", Messages[2]);
			});
		}

		[Fact]
		public void SaveToTheCurrentSchemeOverwritesIt()
		{
			string file = Temp(".ini");
			// The file exists but is empty. savefangan writes the current scheme into it without
			// asking for a file.
			File.WriteAllText(file, "");
			Run(() =>
			{
				DataGridViewPrintSet d = Open(Grid(), file);
				Get<TextBox>(d, "maintitle").Text = "当前方案";
				Call(d, "savefangan_Click");
			});
			Assert.Equal("当前方案", Module1.ReadINI("打印标题设置", "主标题", "", file));
			// Section 第3列 holds the third column's name, zf.
			Assert.Equal("zf", Module1.ReadINI("第3列", "名称", "", file));
		}

		[Fact]
		public void BothExcelExportsHoldTheVisibleCells()
		{
			string xls = Temp(".xls"), xlsx = Temp(".xlsx");
			Run(() =>
			{
				DataGridView g = Grid();
				g.Columns["xm"].Visible = false;
				DataGridViewPrintSet d = Open(g);
				Get<TextBox>(d, "maintitle").Text = "成绩表";
				Ui.PickFile(xls);
				Call(d, "Button31_Click");
				Ui.PickFile(xlsx);
				Call(d, "Button38_Click");
			});
			// WorkbookFactory opens both formats. The hidden xm column is dropped, so 总分 is column
			// 1.
			foreach (string f in new[] { xls, xlsx })
			{
				using (FileStream fs = File.OpenRead(f))
				{
					ISheet s = WorkbookFactory.Create(fs).GetSheetAt(0);
					Assert.Equal("成绩表", s.GetRow(0).GetCell(0).StringCellValue);
					Assert.Equal("考生号", s.GetRow(1).GetCell(0).StringCellValue);
					Assert.Equal("总分", s.GetRow(1).GetCell(1).StringCellValue);
					// The number stays a string and the score a number, as in the grid.
					Assert.Equal("20260002", s.GetRow(3).GetCell(0).StringCellValue);
					Assert.Equal(88, s.GetRow(3).GetCell(1).NumericCellValue);
				}
			}
		}

		[Fact]
		public void CancelLeavesTheFields()
		{
			Run(() =>
			{
				DataGridViewPrintSet d = new DataGridViewPrintSet { dgvtoprint = Grid(), ztitle = "原标题" };
				// The edits happen in Shown, while ShowDialog is running. Button4 then cancels,
				// and ztitle must keep the value set before opening.
				d.Shown += (s, e) =>
				{
					Get<TextBox>(d, "maintitle").Text = "新标题";
					Get<Button>(d, "Button4").PerformClick();
				};
				Assert.Equal(DialogResult.Cancel, d.ShowDialog());
				Assert.Equal("原标题", d.ztitle);
			});
		}
	}
}

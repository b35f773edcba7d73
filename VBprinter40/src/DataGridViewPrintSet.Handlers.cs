/*
 * Event handlers and helpers for the print-settings form. Most dialog buttons load the current
 * value into the shared ColorDialog1 or FontDialog1. Only on OK do they write the choice back,
 * both to a preview control and to the my* field that keeps the print setting. Column edits act on
 * the grid in dgvtoprint through curitem, which the code uses as a column Name, and keep the
 * titles listed in C1, hz, sortcolumn and groupcolumn in step. Pixel and millimetre conversions
 * rely on PIXELSPERINCHX, which the constructor reads after InitializeComponent.
 */
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using VBprinter40.My;

namespace VBprinter40
{
	public partial class DataGridViewPrintSet : System.Windows.Forms.Form
	{
		/// <summary>
		/// Loads a saved print scheme through RestoreFa, which reports success as a bool. An empty
		/// InitialDirectory is replaced by the application's startup folder, so the dialog never
		/// opens with no folder.
		/// </summary>
		private void Button25_Click(object sender, System.EventArgs e)
		{
			if (Operators.CompareString(this.OpenFileDialog1.InitialDirectory, "", false) == 0)
			{
				this.OpenFileDialog1.InitialDirectory = System.Windows.Forms.Application.StartupPath;
			}
			if (this.OpenFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				// If the chosen name is empty, the grid's Name is used when no scheme file name is
				// stored; otherwise schemefilename is used. Both operands of the non-short-circuit
				// & are always evaluated, which is harmless here because both are plain string
				// compares.
				if (Operators.CompareString(this.OpenFileDialog1.FileName, "", false) == 0 & Operators.CompareString(this.schemefilename, "", false) == 0)
				{
					this.OpenFileDialog1.FileName = this.dgvtoprint.Name;
				}
				else if (Operators.CompareString(this.OpenFileDialog1.FileName, "", false) == 0)
				{
					this.OpenFileDialog1.FileName = this.schemefilename;
				}
				// The name is checked exactly as given, so a bare grid name is resolved against
				// the current directory. A missing file shows a message and skips RestoreFa
				// entirely.
				if (!My.MyProject.Computer.FileSystem.FileExists(this.OpenFileDialog1.FileName))
				{
					Interaction.MsgBox("打印方案文件【" + this.OpenFileDialog1.FileName + "】不存在", MsgBoxStyle.OkOnly, "提示信息");
				}
				else if (this.RestoreFa(this.OpenFileDialog1.FileName))
				{
					Interaction.MsgBox("从文件中读取打印方案成功", MsgBoxStyle.OkOnly, "提示信息");
				}
				else
				{
					Interaction.MsgBox("从文件中读取打印方案失败或者部分内容失败", MsgBoxStyle.OkOnly, "提示信息");
				}
			}
		}

		/// <summary>
		/// Watermark colour. The sample text box sytext shows the new colour at once, and
		/// mywatermarkcolor holds it for printing.
		/// </summary>
		private void Button26_Click(object sender, System.EventArgs e)
		{
			this.ColorDialog1.Color = this.mywatermarkcolor;
			if (this.ColorDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				this.mywatermarkcolor = this.ColorDialog1.Color;
				this.sytext.ForeColor = this.mywatermarkcolor;
			}
		}

		/// <summary>
		/// Watermark font. The dialog starts from the sample box's font rather than from
		/// mywatermarkfont, so the two are expected to match.
		/// </summary>
		private void Button27_Click(object sender, System.EventArgs e)
		{
			this.FontDialog1.Font = this.sytext.Font;
			if (this.FontDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				this.sytext.Font = this.FontDialog1.Font;
				this.mywatermarkfont = this.FontDialog1.Font;
			}
		}

		/// <summary>
		/// The three right-side text boxes always share one font. All three are updated together,
		/// along with myrightfont.
		/// </summary>
		private void Button29_Click(object sender, System.EventArgs e)
		{
			this.FontDialog1.Font = this.rightt.Font;
			if (this.FontDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				this.rightt.Font = this.FontDialog1.Font;
				this.rightm.Font = this.FontDialog1.Font;
				this.rightb.Font = this.FontDialog1.Font;
				this.myrightfont = this.FontDialog1.Font;
			}
		}

		/// <summary>
		/// Same as the font button, but for colour. The dialog is seeded from rightt only, since
		/// rightm and rightb are kept identical to it.
		/// </summary>
		private void Button28_Click(object sender, System.EventArgs e)
		{
			this.ColorDialog1.Color = this.rightt.ForeColor;
			if (this.ColorDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				this.rightt.ForeColor = this.ColorDialog1.Color;
				this.rightm.ForeColor = this.ColorDialog1.Color;
				this.rightb.ForeColor = this.ColorDialog1.Color;
				this.myrightcolor = this.ColorDialog1.Color;
			}
		}

		/// <summary>
		/// Renames the print header of the column named by curitem. The rename only goes through if
		/// no other column already has that header text. When it does, the new title is pushed into
		/// every list that shows column titles.
		/// </summary>
		private void Button30_Click(object sender, System.EventArgs e)
		{
			if (Operators.CompareString(this.curitem, "", false) == 0)
			{
				return;
			}
			// The old title is taken from C1's selected item, not from the grid. This relies on C1
			// showing header texts.
			string oldTitle = Conversions.ToString(this.C1.SelectedItem);
			string newTitle = Interaction.InputBox("请输入该列要打印的新列标题名称，该列的原打印标题为【" + oldTitle + "】，注意，请确保存列标题名称在该表格是中唯一的，没有重复", "更改列标题名称", oldTitle, -1, -1);
			newTitle = Strings.Trim(newTitle);
			// Cancelling the InputBox returns an empty string, so cancel, a blank entry and an
			// unchanged title all leave everything as it was.
			if (Operators.CompareString(newTitle, oldTitle, false) == 0 | Operators.CompareString(newTitle, "", false) == 0)
			{
				return;
			}
			bool exists = false;
			int lastIndex = checked(this.dgvtoprint.ColumnCount - 1);
			for (int i = 0; i <= lastIndex; i = checked(i + 1))
			{
				// The current column is skipped by Name so that it does not count as a clash with
				// itself. The comparison is case-sensitive, so "Total" and "total" are treated as
				// different titles.
				if (Operators.CompareString(this.dgvtoprint.Columns[i].Name, this.curitem, false) != 0 && Operators.CompareString(this.dgvtoprint.Columns[i].HeaderText, newTitle, false) == 0)
				{
					exists = true;
					break;
				}
			}
			if (exists)
			{
				Interaction.MsgBox("列标题名称为【" + newTitle + "】的列已经存在，本版控件要求列标题名称唯一，因此更改列标题名称失败", MsgBoxStyle.OkOnly, "提示信息");
			}
			else
			{
				this.dgvtoprint.Columns[this.curitem].HeaderText = newTitle;
				// The check state is read before the item text is replaced and then set again
				// afterwards, so the column stays marked as printed or not printed across the
				// rename.
				bool check = this.C1.GetItemChecked(this.C1.SelectedIndex);
				this.C1.Items[this.C1.SelectedIndex] = newTitle;
				this.C1.SetItemChecked(this.C1.SelectedIndex, check);
				// hz, sortcolumn and groupcolumn are matched by the old title text, and only the
				// first match in each is renamed. This is why titles must stay unique.
				lastIndex = checked(this.hz.Items.Count - 1);
				for (int i = 0; i <= lastIndex; i = checked(i + 1))
				{
					if (Operators.CompareString(Conversions.ToString(this.hz.Items[i]), oldTitle, false) == 0)
					{
						check = this.hz.GetItemChecked(i);
						this.hz.Items[i] = newTitle;
						this.hz.SetItemChecked(i, check);
						break;
					}
				}
				lastIndex = checked(this.sortcolumn.Items.Count - 1);
				for (int i = 0; i <= lastIndex; i = checked(i + 1))
				{
					if (Operators.CompareString(Conversions.ToString(this.sortcolumn.Items[i]), oldTitle, false) == 0)
					{
						this.sortcolumn.Items[i] = newTitle;
						break;
					}
				}
				lastIndex = checked(this.groupcolumn.Items.Count - 1);
				for (int i = 0; i <= lastIndex; i = checked(i + 1))
				{
					if (Operators.CompareString(Conversions.ToString(this.groupcolumn.Items[i]), oldTitle, false) == 0)
					{
						this.groupcolumn.Items[i] = newTitle;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Exports the grid via DGVtoExcel.DGVToExcel. It first joins the three top caption boxes
		/// into one line and the three bottom boxes into another. The wait cursor is on for the
		/// length of the export.
		/// </summary>
		private void Button31_Click(object sender, System.EventArgs e)
		{
			this.UseWaitCursor = true;
			string topline = "";
			string bottomline = "";
			// Non-empty boxes are joined left to right with seven spaces between them, and empty
			// boxes are skipped. For example, left "A", middle empty and right "C" give "A
			// C". All three empty gives "".
			if (Operators.CompareString(this.tablel.Text, "", false) != 0)
			{
				topline = this.tablel.Text;
			}
			if (Operators.CompareString(this.tablem.Text, "", false) != 0)
			{
				if (Operators.CompareString(topline, "", false) == 0)
				{
					topline = this.tablem.Text;
				}
				else
				{
					topline = topline + "       " + this.tablem.Text;
				}
			}
			if (Operators.CompareString(this.tabler.Text, "", false) != 0)
			{
				if (Operators.CompareString(topline, "", false) == 0)
				{
					topline = this.tabler.Text;
				}
				else
				{
					topline = topline + "       " + this.tabler.Text;
				}
			}
			if (Operators.CompareString(this.tableleft.Text, "", false) != 0)
			{
				bottomline = this.tableleft.Text;
			}
			if (Operators.CompareString(this.tablemiddle.Text, "", false) != 0)
			{
				if (Operators.CompareString(bottomline, "", false) == 0)
				{
					bottomline = this.tablemiddle.Text;
				}
				else
				{
					bottomline = bottomline + "       " + this.tablemiddle.Text;
				}
			}
			if (Operators.CompareString(this.tableright.Text, "", false) != 0)
			{
				if (Operators.CompareString(bottomline, "", false) == 0)
				{
					bottomline = this.tableright.Text;
				}
				else
				{
					bottomline = bottomline + "       " + this.tableright.Text;
				}
			}
			// myheader and the main title text are passed along. An empty string takes the fourth
			// argument's place.
			if (!DGVtoExcel.DGVToExcel(this.dgvtoprint, this.myheader, this.maintitle.Text, "", topline, bottomline))
			{
				this.UseWaitCursor = false;
				Interaction.MsgBox("导出为Excel文件失败，请确保您的计算机上安装了Excel软件", MsgBoxStyle.OkOnly, "提示信息");
			}
			this.UseWaitCursor = false;
		}

		/// <summary>
		/// Opens a topic in a compiled help file, found by a relative file name, with the form's
		/// parent as the owner window.
		/// </summary>
		private void Button32_Click(object sender, System.EventArgs e)
		{
			Help.ShowHelp(this.Parent, "打印控件帮助文档.chm", "syy.htm");
		}

		/// <summary>
		/// When the box is checked, alternating rows use no fore colour of their own (Color.Empty),
		/// bforecolor is disabled, and the jsh sample copies the normal-row sample fontshow.
		/// </summary>
		private void Cforecolor_CheckedChanged(object sender, System.EventArgs e)
		{
			if (this.Cforecolor.Checked)
			{
				this.bforecolor.Enabled = false;
				this.dgvtoprint.AlternatingRowsDefaultCellStyle.ForeColor = System.Drawing.Color.Empty;
				this.jsh.ForeColor = this.fontshow.ForeColor;
			}
			else
			{
				this.bforecolor.Enabled = true;
				this.jsh.ForeColor = this.dgvtoprint.AlternatingRowsDefaultCellStyle.ForeColor;
				// Color.Empty gives 0 from ToArgb, and so does fully transparent black. In either
				// case the alternating colour is seeded from fontshow, so unchecking never leaves
				// an empty colour in use.
				if (this.dgvtoprint.AlternatingRowsDefaultCellStyle.ForeColor.ToArgb() == 0)
				{
					this.dgvtoprint.AlternatingRowsDefaultCellStyle.ForeColor = this.fontshow.ForeColor;
					this.jsh.ForeColor = this.fontshow.ForeColor;
				}
			}
		}

		/// <summary>
		/// Background counterpart of Cforecolor_CheckedChanged. It follows the same rules for
		/// Color.Empty and the ToArgb() == 0 seeding.
		/// </summary>
		private void Cbackcolor_CheckedChanged(object sender, System.EventArgs e)
		{
			if (this.Cbackcolor.Checked)
			{
				this.dgvtoprint.AlternatingRowsDefaultCellStyle.BackColor = System.Drawing.Color.Empty;
				this.bbackcolor.Enabled = false;
				this.jsh.BackColor = this.fontshow.BackColor;
			}
			else
			{
				this.bbackcolor.Enabled = true;
				this.jsh.BackColor = this.dgvtoprint.AlternatingRowsDefaultCellStyle.BackColor;
				if (this.dgvtoprint.AlternatingRowsDefaultCellStyle.BackColor.ToArgb() == 0)
				{
					this.dgvtoprint.AlternatingRowsDefaultCellStyle.BackColor = this.fontshow.BackColor;
					this.jsh.BackColor = this.fontshow.BackColor;
				}
			}
		}

		/// <summary>
		/// Sets the alternating-row fore colour directly on the grid's
		/// AlternatingRowsDefaultCellStyle and mirrors it on the jsh sample. The button is only
		/// enabled while Cforecolor is unchecked.
		/// </summary>
		private void bforecolor_Click(object sender, System.EventArgs e)
		{
			this.ColorDialog1.Color = this.dgvtoprint.AlternatingRowsDefaultCellStyle.ForeColor;
			if (this.ColorDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				this.dgvtoprint.AlternatingRowsDefaultCellStyle.ForeColor = this.ColorDialog1.Color;
				this.jsh.ForeColor = this.ColorDialog1.Color;
			}
		}

		/// <summary>
		/// Background counterpart of bforecolor_Click.
		/// </summary>
		private void bbackcolor_Click(object sender, System.EventArgs e)
		{
			this.ColorDialog1.Color = this.dgvtoprint.AlternatingRowsDefaultCellStyle.BackColor;
			if (this.ColorDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				this.dgvtoprint.AlternatingRowsDefaultCellStyle.BackColor = this.ColorDialog1.Color;
				this.jsh.BackColor = this.ColorDialog1.Color;
			}
		}

		/// <summary>
		/// While alternating rows follow the normal style, any change to fontshow's back colour is
		/// copied to jsh so the two samples stay identical.
		/// </summary>
		private void fontshow_BackColorChanged(object sender, System.EventArgs e)
		{
			if (this.Cbackcolor.Checked)
			{
				this.jsh.BackColor = this.fontshow.BackColor;
			}
		}

		/// <summary>
		/// Fore-colour counterpart of fontshow_BackColorChanged, active only while Cforecolor is
		/// checked.
		/// </summary>
		private void fontshow_ForeColorChanged(object sender, System.EventArgs e)
		{
			if (this.Cforecolor.Checked)
			{
				this.jsh.ForeColor = this.fontshow.ForeColor;
			}
		}

		/// <summary>
		/// Fore colour for the hz section, shown on hzfontshow and kept in myhzforecolor.
		/// </summary>
		private void Button34_Click(object sender, System.EventArgs e)
		{
			this.ColorDialog1.Color = this.hzfontshow.ForeColor;
			if (this.ColorDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				this.hzfontshow.ForeColor = this.ColorDialog1.Color;
				this.myhzforecolor = this.ColorDialog1.Color;
			}
		}

		/// <summary>
		/// Font for the hz section. The dialog is seeded from the sample box, and the result is
		/// kept in myhzfont.
		/// </summary>
		private void Button35_Click(object sender, System.EventArgs e)
		{
			this.FontDialog1.Font = this.hzfontshow.Font;
			if (this.FontDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				this.hzfontshow.Font = this.FontDialog1.Font;
				this.myhzfont = this.FontDialog1.Font;
			}
		}

		/// <summary>
		/// Back colour for the hz section, kept in myhzbackcolor.
		/// </summary>
		private void Button33_Click(object sender, System.EventArgs e)
		{
			this.ColorDialog1.Color = this.hzfontshow.BackColor;
			if (this.ColorDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				this.hzfontshow.BackColor = this.ColorDialog1.Color;
				this.myhzbackcolor = this.ColorDialog1.Color;
			}
		}

		/// <summary>
		/// Rejects an image column as the grouping column. A rejected choice shows a message and
		/// clears the selection.
		/// </summary>
		private void groupcolumn_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Appending "" turns a null selection into an empty string. The guard therefore also
			// catches the handler running again with no item, which happens when SelectedIndex is
			// set to -1 below.
			if (Operators.CompareString(Conversions.ToString(this.groupcolumn.SelectedItem) + "", "", false) != 0)
			{
				string name = Conversions.ToString(this.groupcolumn.SelectedItem) + "";
				// The check compares the runtime type name exactly. A class derived from
				// DataGridViewImageColumn would have a different name and pass. The column is
				// looked up via GetItemName(name).
				if (Operators.CompareString(Versioned.TypeName(this.dgvtoprint.Columns[this.GetItemName(name)]), "DataGridViewImageColumn", false) == 0)
				{
					Interaction.MsgBox("错误，图像列不能作为分组列", MsgBoxStyle.OkOnly, "提示信息");
					this.groupcolumn.SelectedIndex = -1;
				}
			}
		}

		/// <summary>
		/// Maps the combo's text to a TextBox alignment for the top-left caption box. Three fixed
		/// strings select Center, Left or Right, and any other text falls back to Left. The next
		/// five handlers follow the same mapping for the other caption boxes.
		/// </summary>
		private void tabletopleftalign_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			HorizontalAlignment align = HorizontalAlignment.Left;
			string text = this.tabletopleftalign.Text;
			if (Operators.CompareString(text, "居中对齐", false) == 0)
			{
				align = HorizontalAlignment.Center;
			}
			else if (Operators.CompareString(text, "左对齐", false) == 0)
			{
				align = HorizontalAlignment.Left;
			}
			else if (Operators.CompareString(text, "右对齐", false) == 0)
			{
				align = HorizontalAlignment.Right;
			}
			this.tablel.TextAlign = align;
		}

		/// <summary>
		/// Top-middle caption box, using the same mapping.
		/// </summary>
		private void tabletopmiddlealign_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			HorizontalAlignment align = HorizontalAlignment.Left;
			string text = this.tabletopmiddlealign.Text;
			if (Operators.CompareString(text, "居中对齐", false) == 0)
			{
				align = HorizontalAlignment.Center;
			}
			else if (Operators.CompareString(text, "左对齐", false) == 0)
			{
				align = HorizontalAlignment.Left;
			}
			else if (Operators.CompareString(text, "右对齐", false) == 0)
			{
				align = HorizontalAlignment.Right;
			}
			this.tablem.TextAlign = align;
		}

		/// <summary>
		/// Top-right caption box, using the same mapping.
		/// </summary>
		private void tabletoprightalign_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			HorizontalAlignment align = HorizontalAlignment.Left;
			string text = this.tabletoprightalign.Text;
			if (Operators.CompareString(text, "居中对齐", false) == 0)
			{
				align = HorizontalAlignment.Center;
			}
			else if (Operators.CompareString(text, "左对齐", false) == 0)
			{
				align = HorizontalAlignment.Left;
			}
			else if (Operators.CompareString(text, "右对齐", false) == 0)
			{
				align = HorizontalAlignment.Right;
			}
			this.tabler.TextAlign = align;
		}

		/// <summary>
		/// Bottom-left caption box, using the same mapping.
		/// </summary>
		private void tablebottomleftalign_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			HorizontalAlignment align = HorizontalAlignment.Left;
			string text = this.tablebottomleftalign.Text;
			if (Operators.CompareString(text, "居中对齐", false) == 0)
			{
				align = HorizontalAlignment.Center;
			}
			else if (Operators.CompareString(text, "左对齐", false) == 0)
			{
				align = HorizontalAlignment.Left;
			}
			else if (Operators.CompareString(text, "右对齐", false) == 0)
			{
				align = HorizontalAlignment.Right;
			}
			this.tableleft.TextAlign = align;
		}

		/// <summary>
		/// Bottom-middle caption box, using the same mapping.
		/// </summary>
		private void tablebottommiddlealign_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			HorizontalAlignment align = HorizontalAlignment.Left;
			string text = this.tablebottommiddlealign.Text;
			if (Operators.CompareString(text, "居中对齐", false) == 0)
			{
				align = HorizontalAlignment.Center;
			}
			else if (Operators.CompareString(text, "左对齐", false) == 0)
			{
				align = HorizontalAlignment.Left;
			}
			else if (Operators.CompareString(text, "右对齐", false) == 0)
			{
				align = HorizontalAlignment.Right;
			}
			this.tablemiddle.TextAlign = align;
		}

		/// <summary>
		/// Bottom-right caption box, using the same mapping.
		/// </summary>
		private void tablebottomrightalign_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			HorizontalAlignment align = HorizontalAlignment.Left;
			string text = this.tablebottomrightalign.Text;
			if (Operators.CompareString(text, "居中对齐", false) == 0)
			{
				align = HorizontalAlignment.Center;
			}
			else if (Operators.CompareString(text, "左对齐", false) == 0)
			{
				align = HorizontalAlignment.Left;
			}
			else if (Operators.CompareString(text, "右对齐", false) == 0)
			{
				align = HorizontalAlignment.Right;
			}
			this.tableright.TextAlign = align;
		}

		/// <summary>
		/// Converts pixels to millimetres: divide by pixels per inch, then multiply by 25.4. At 96
		/// DPI, 96 px gives 25.4 mm.
		/// </summary>
		private float ConvFromDisplayToMM(float myw)
		{
			return (float)(myw / this.PIXELSPERINCHX * 2.54 * 10.0);
		}

		/// <summary>
		/// Millimetres to pixels, rounded down. At 96 DPI, 10 mm is 0.3937 in, which is 37.8 px and
		/// floors to 37. A round trip can therefore lose up to one pixel.
		/// </summary>
		private float ConvFromMMToDisplay(float myw)
		{
			float inches = (float)(myw / 10f / 2.54);
			float pixels = inches * this.PIXELSPERINCHX;
			return (float)Math.Floor(pixels);
		}

		/// <summary>
		/// The Load handler is attached first, and all setting fields get their defaults before
		/// InitializeComponent runs. PIXELSPERINCHX is read last, from a Graphics on the created
		/// form, and the Graphics is disposed straight away. The unit conversions above depend on
		/// that value.
		/// </summary>
		public DataGridViewPrintSet()
		{
			this.Load += new System.EventHandler(DataGridViewPrintSet_Load);
			PaperLandscape = false;
			ztitle = "";
			ftitle = "";
			ztitlefont = null;
			ftitlefont = null;
			printtype = 1;
			zoomtopaperwidth = true;
			minfontsize = 6f;
			reppagetitle = false;
			printbackcolor = false;
			myborder = "1111";
			linespace = 30f;
			printzero = false;
			autowrap = false;
			mycolumns = 2;
			columnspace = 30f;
			lastpagemode = true;
			fixedcols = 1;
			mypapermarign = new System.Drawing.Printing.Margins(254, 254, 254, 254);
			isfirsttimeshow = true;
			mywatermarktext = "";
			mywatermarkfont = new System.Drawing.Font("华文行楷", 80f, System.Drawing.FontStyle.Bold);
			mywatermarkopacity = 128;
			mywatermarklandscape = true;
			mywatermarkcolor = System.Drawing.Color.Red;
			myshapedepth = 8;
			myrightt = "";
			myrightm = "";
			myrightb = "";
			myrightfont = new System.Drawing.Font("宋体", 10f);
			myrightcolor = System.Drawing.Color.Black;
			myhzcolumns = "";
			myhzfont = null;
			myhzforecolor = System.Drawing.Color.Empty;
			myhzbackcolor = System.Drawing.Color.Empty;
			datarowcount = 0;
			mywindowtext = "";
			currentprintname = "";
			mysortcolumn = "";
			mysorttype = true;
			mygroupcolumne = "";
			mygroupnewpage = false;
			myaddrowid = false;
			myaddrownew = false;
			myIsImmediatePrintNotPreviewShowPrintDialog = false;
			myIsShowMessageIfPrinterNotSupportPaper = false;
			mypaperwidth = 0m;
			mypaperheight = 0m;
			myTableTopLeftTitleAlign = StringAlignment.Near;
			myTableTopMiddleTitleAlign = StringAlignment.Center;
			myTableTopRightTitleAlign = StringAlignment.Far;
			myTableBottomLeftTitleAlign = StringAlignment.Near;
			myTableBottomMiddleTitleAlign = StringAlignment.Center;
			myTableBottomRightTitleAlign = StringAlignment.Far;
			mySumNumberAlign = StringAlignment.Center;
			mypagebackgroundimage = null;
			myisshowaboutpage = true;
			myisdrawpageheaderline = false;
			myisdrawpagefooterline = false;
			myisdrawmargin = true;
			myisautoaddemptyrow = false;
			myenabledprint = true;
			myisdrawtablefootereverypage = false;
			myp = new VBprinter40.Ruler();
			myisusedoubleline = false;
			myouterborder = false;
			myouterbordercolor = System.Drawing.Color.Black;
			myouterborderwidth = 1f;
			thedoublelinespace = 3f;
			myZDXtext = "装订线";
			myZDXfont = new System.Drawing.Font("宋体", 9f);
			myZDXtextcolor = System.Drawing.Color.Black;
			myZDXlinecolor = System.Drawing.Color.Black;
			myZDXlinestyle = System.Drawing.Drawing2D.DashStyle.Dash;
			myZDXposition = 0f;
			myrowheight = 0f;
			myEnableChangeScheme = true;
			NeedReadFangAn = true;
			myZDXtype = DataGridViewPrintSet.TheZDXTYPE.LEFT;
			myisdrawZDX = false;
			myEnableChangePageSettings = true;
			myEnableChangeTitle = true;
			myEnableChangeTableStyle = true;
			myEnableChangeTableSettings = true;
			myEnableChangeHeaderAndFooter = true;
			myEnableChangeGroup = true;
			myEnableChangeSum = true;
			myEnableChangeZDX = true;
			myEnableChangeWaterMark = true;
			this.InitializeComponent();
			// PIXELSPERINCHX stays at its default until this point, so the unit conversions in
			// this file are not valid until the constructor has finished.
			using (Graphics g = this.CreateGraphics())
			{
				this.PIXELSPERINCHX = g.DpiX;
			}
		}

		/// <summary>
		/// Refreshes Label79 with the summed width of the visible columns. Any exception is
		/// swallowed, and the label keeps its previous text.
		/// </summary>
		private void ComputeWidth()
		{
			try
			{
				// The format groups thousands and keeps at most one decimal. For example, 1234.56
				// appears as "1,234.6".
				string str = Strings.Format(this.GetPrintColumnSumWidth(), "#,###,###.#");
				str = "要打印的列的总宽度【" + str + "毫米】（在不自动缩放及调整的情况下）";
				this.Label79.Text = str;
			}
			catch (System.Exception ex)
			{
				ProjectData.SetProjectError(ex);
				ProjectData.ClearProjectError();
			}
		}

		/// <summary>
		/// Adds up Width for the visible columns only, in pixels, then converts the total through
		/// myp.ConvertToMM. A null grid yields the conversion of 0.
		/// </summary>
		private decimal GetPrintColumnSumWidth()
		{
			int totalWidth = 0;
			if (this.dgvtoprint != null)
			{
				try
				{
					int lastIndex = checked(this.dgvtoprint.ColumnCount - 1);
					for (int i = 0; i <= lastIndex; i = checked(i + 1))
					{
						if (this.dgvtoprint.Columns[i].Visible)
						{
							// The checked addition throws on int overflow. The catch below
							// swallows it, so the partial sum gathered so far is still converted
							// and returned.
							totalWidth = checked(totalWidth + this.dgvtoprint.Columns[i].Width);
						}
					}
				}
				catch (System.Exception ex)
				{
					ProjectData.SetProjectError(ex);
					ProjectData.ClearProjectError();
				}
			}
			return new decimal(this.myp.ConvertToMM(totalWidth, true));
		}

		/// <summary>
		/// Applies the width typed in millimetres to the column named by curitem, then refreshes
		/// the total shown in Label79.
		/// </summary>
		private void NumericUpDown1_ValueChanged(object sender, System.EventArgs e)
		{
			if (Operators.CompareString(this.curitem, "", false) == 0)
			{
				return;
			}
			System.Windows.Forms.DataGridViewColumn dataGridViewColumn;
			try
			{
				// Any exception from the lookup ends the handler silently. A null result is also
				// tolerated by the check below.
				dataGridViewColumn = this.dgvtoprint.Columns[this.curitem];
			}
			catch (System.Exception ex)
			{
				ProjectData.SetProjectError(ex);
				ProjectData.ClearProjectError();
				return;
			}
			// Negative values are ignored. Zero passes this check and reaches the Width setter,
			// whose own rules decide the outcome.
			if (dataGridViewColumn != null && Versioned.IsNumeric(this.NumericUpDown1.Value) && decimal.Compare(this.NumericUpDown1.Value, decimal.Zero) >= 0)
			{
				try
				{
					// myp.ConvertFromMM gives a float that is rounded with Math.Round's default
					// midpoint rule. The checked cast turns an out-of-range value into an
					// exception, which is swallowed.
					dataGridViewColumn.Width = checked((int)Math.Round(this.myp.ConvertFromMM(Convert.ToSingle(this.NumericUpDown1.Value), true)));
				}
				catch (System.Exception ex)
				{
					ProjectData.SetProjectError(ex);
					ProjectData.ClearProjectError();
				}
				this.ComputeWidth();
			}
		}

		/// <summary>
		/// The custom-paper entry makes the height and width boxes editable and restores the last
		/// stored size. Any named paper makes them read-only and fills them from the printer's size
		/// for that paper, looked up through definepaper.GetPrintForm.
		/// </summary>
		private void papertype_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (Operators.CompareString(this.papertype.Text, "[自定义纸张]", false) == 0)
			{
				this.myh.ReadOnly = false;
				this.myw.ReadOnly = false;
				this.myh.Value = this.mypaperheight;
				this.myw.Value = this.mypaperwidth;
				return;
			}
			this.myh.ReadOnly = true;
			this.myw.ReadOnly = true;
			System.Drawing.Printing.PaperSize printForm = this.definepaper.GetPrintForm(this.currentprintname, this.papertype.Text);
			// PaperSize reports hundredths of an inch, so multiplying by 2.54 and dividing by 10
			// gives millimetres. For example, 827 becomes 210.058. Setting Value outside the box's
			// Minimum/Maximum throws.
			this.myw.Value = new decimal(printForm.Width * 2.54 / 10.0);
			this.myh.Value = new decimal(printForm.Height * 2.54 / 10.0);
			// The size is saved only after the boxes accept it, so the fields stay in step with
			// what is displayed.
			this.mypaperheight = this.myh.Value;
			this.mypaperwidth = this.myw.Value;
		}

		/// <summary>
		/// Font for the ZDX text, previewed on zdxtext and kept in myZDXfont.
		/// </summary>
		private void Button37_Click(object sender, System.EventArgs e)
		{
			this.FontDialog1.Font = this.zdxtext.Font;
			if (this.FontDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				this.zdxtext.Font = this.FontDialog1.Font;
				this.myZDXfont = this.FontDialog1.Font;
			}
		}

		/// <summary>
		/// Colour of the ZDX text, kept in myZDXtextcolor and shown as zdxtext's fore colour.
		/// </summary>
		private void Button36_Click(object sender, System.EventArgs e)
		{
			this.ColorDialog1.Color = this.myZDXtextcolor;
			if (this.ColorDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				this.myZDXtextcolor = this.ColorDialog1.Color;
				this.zdxtext.ForeColor = this.myZDXtextcolor;
			}
		}

		/// <summary>
		/// Colour of the ZDX line. The button shows its own colour through its fore colour.
		/// </summary>
		private void zdxlinecolor_Click(object sender, System.EventArgs e)
		{
			this.ColorDialog1.Color = this.myZDXlinecolor;
			if (this.ColorDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				this.myZDXlinecolor = this.ColorDialog1.Color;
				this.zdxlinecolor.ForeColor = this.myZDXlinecolor;
			}
		}

		/// <summary>
		/// A second export path that builds the same two caption lines as Button31_Click but calls
		/// DGVtoExcel.myNewDGVtoExcel. It passes no header object and true as the last argument.
		/// </summary>
		private void Button38_Click(object sender, System.EventArgs e)
		{
			this.UseWaitCursor = true;
			string topline = "";
			string bottomline = "";
			if (Operators.CompareString(this.tablel.Text, "", false) != 0)
			{
				topline = this.tablel.Text;
			}
			if (Operators.CompareString(this.tablem.Text, "", false) != 0)
			{
				if (Operators.CompareString(topline, "", false) == 0)
				{
					topline = this.tablem.Text;
				}
				else
				{
					topline = topline + "       " + this.tablem.Text;
				}
			}
			if (Operators.CompareString(this.tabler.Text, "", false) != 0)
			{
				if (Operators.CompareString(topline, "", false) == 0)
				{
					topline = this.tabler.Text;
				}
				else
				{
					topline = topline + "       " + this.tabler.Text;
				}
			}
			if (Operators.CompareString(this.tableleft.Text, "", false) != 0)
			{
				bottomline = this.tableleft.Text;
			}
			if (Operators.CompareString(this.tablemiddle.Text, "", false) != 0)
			{
				if (Operators.CompareString(bottomline, "", false) == 0)
				{
					bottomline = this.tablemiddle.Text;
				}
				else
				{
					bottomline = bottomline + "       " + this.tablemiddle.Text;
				}
			}
			if (Operators.CompareString(this.tableright.Text, "", false) != 0)
			{
				if (Operators.CompareString(bottomline, "", false) == 0)
				{
					bottomline = this.tableright.Text;
				}
				else
				{
					bottomline = bottomline + "       " + this.tableright.Text;
				}
			}
			// Only the bool result is checked. On failure, the wait cursor is cleared before the
			// message box is shown.
			if (!DGVtoExcel.myNewDGVtoExcel(this.dgvtoprint, "", this.maintitle.Text, topline, bottomline, true))
			{
				this.UseWaitCursor = false;
				Interaction.MsgBox("抱歉，导出为Excel文件失败", MsgBoxStyle.OkOnly, "提示信息");
			}
			this.UseWaitCursor = false;
		}

		/// <summary>
		/// Outer border colour. The choice is shown as Button39's own text colour and kept in
		/// myouterbordercolor.
		/// </summary>
		private void Button39_Click(object sender, System.EventArgs e)
		{
			this.ColorDialog1.Color = this.myouterbordercolor;
			if (this.ColorDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				this.myouterbordercolor = this.ColorDialog1.Color;
				this.Button39.ForeColor = this.ColorDialog1.Color;
			}
		}

		private void zdxposition_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// Digits 0-9 and backspace always pass; one decimal point is allowed only if the
			// box holds none yet; every other key is blocked. Pasted text is not filtered here.
			if (e.KeyChar >= '0' & e.KeyChar <= '9')
			{
				return;
			}
			if (e.KeyChar != '\b')
			{
				if (Operators.CompareString(Conversions.ToString(e.KeyChar), ".", false) == 0)
				{
					if (Strings.InStr(((System.Windows.Forms.TextBox)sender).Text, ".", CompareMethod.Binary) > 0)
					{
						e.Handled = true;
					}
				}
				else
				{
					e.Handled = true;
				}
			}
		}

		/// <summary>
		/// The colour button and width control for the outer border are enabled only while the
		/// outer-border box is checked.
		/// </summary>
		private void gwxouterborder_CheckedChanged(object sender, System.EventArgs e)
		{
			if (this.gwxouterborder.Checked)
			{
				this.Button39.Enabled = true;
				this.gwxouterborderwidth.Enabled = true;
			}
			else
			{
				this.Button39.Enabled = false;
				this.gwxouterborderwidth.Enabled = false;
			}
		}

		/// <summary>
		/// dq is usable only while kd is unchecked.
		/// </summary>
		private void kd_CheckedChanged(object sender, System.EventArgs e)
		{
			if (this.kd.Checked)
			{
				this.dq.Enabled = false;
			}
			else
			{
				this.dq.Enabled = true;
			}
		}

		/// <summary>
		/// The three ZDX group boxes are enabled only while isdrawzdx is checked. Disabling a group
		/// box also disables every control inside it.
		/// </summary>
		private void isdrawzdx_CheckedChanged(object sender, System.EventArgs e)
		{
			if (this.isdrawzdx.Checked)
			{
				this.GroupBoxzdx1.Enabled = true;
				this.GroupBoxzdx2.Enabled = true;
				this.GroupBoxzdx3.Enabled = true;
			}
			else
			{
				this.GroupBoxzdx1.Enabled = false;
				this.GroupBoxzdx2.Enabled = false;
				this.GroupBoxzdx3.Enabled = false;
			}
		}
	}
}

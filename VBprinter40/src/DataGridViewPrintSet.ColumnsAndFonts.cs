/*
 * Lets the user edit the printed grid's cell styles, column order and visibility, fonts and
 * colours, then save those settings as a scheme file. C1_SelectedIndexChanged sets the shared
 * curitem field from the selected caption. Most per-column handlers return early while curitem is
 * empty and otherwise write straight into dgvtoprint's styles. Each font or colour dialog starts
 * from the current value. When the user confirms, the handler updates both the setting and the
 * preview control that displays it. The move-up and move-down handlers keep C1's list order and
 * the grid's DisplayIndex values in step.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.VisualBasic.CompilerServices;
using Microsoft.VisualBasic;
using VBprinter40.My;
namespace VBprinter40
{
	public partial class DataGridViewPrintSet : Form
	{

		private void C1_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (C1.SelectedIndex < 0)
				return;

			// curitem holds the grid column Name, not the caption. Every other per-column handler
			// in this form reads it.
			curitem = GetItemName(Conversions.ToString(C1.SelectedItem));

			// Each caption covers three alignments that differ only vertically, so Top, Middle and
			// Bottom variants all show the same caption. An alignment outside these cases leaves
			// ldq's text unchanged.
			switch (dgvtoprint.Columns[curitem].DefaultCellStyle.Alignment)
			{
				case DataGridViewContentAlignment.BottomCenter:
				case DataGridViewContentAlignment.MiddleCenter:
				case DataGridViewContentAlignment.TopCenter:
					{
						ldq.Text = "居中对齐";
						break;
					}

				case DataGridViewContentAlignment.BottomLeft:
				case DataGridViewContentAlignment.MiddleLeft:
				case DataGridViewContentAlignment.TopLeft:
					{
						ldq.Text = "左对齐";
						break;
					}

				case DataGridViewContentAlignment.NotSet:
					{
						ldq.Text = "未设置";
						break;
					}

				case DataGridViewContentAlignment.BottomRight:
				case DataGridViewContentAlignment.MiddleRight:
				case DataGridViewContentAlignment.TopRight:
					{
						ldq.Text = "右对齐";
						break;
					}
			}

			switch (dgvtoprint.Columns[curitem].DefaultCellStyle.WrapMode)
			{
				case DataGridViewTriState.NotSet:
					{
						ml.Text = "未设置";
						break;
					}

				case DataGridViewTriState.True:
					{
						ml.Text = "允许";
						break;
					}

				case DataGridViewTriState.False:
					{
						ml.Text = "不允许";
						break;
					}
			}

			// A failure while copying the column's font and colours is swallowed, and columnfont
			// keeps whatever it showed for the previous column.
			if (dgvtoprint.Columns[curitem].HasDefaultCellStyle)
			{
				try
				{
					columnfont.Font = dgvtoprint.Columns[curitem].DefaultCellStyle.Font;
					columnfont.ForeColor = dgvtoprint.Columns[curitem].DefaultCellStyle.ForeColor;
					columnfont.BackColor = dgvtoprint.Columns[curitem].DefaultCellStyle.BackColor;
				}
				catch (Exception ex)
				{
				}

			}

			try
			{
				// The column's pixel width is shown in millimetres. If the converted value falls
				// outside the NumericUpDown's Minimum and Maximum, the assignment throws, the
				// exception is ignored and the previous value stays shown.
				NumericUpDown1.Value = new decimal(myp.ConvertToMM(dgvtoprint.Columns[curitem].Width, true));
			}
			catch (Exception ex2)
			{
			}
		}

		private void ldq_SelectedIndexChanged(object sender, EventArgs e)
		{
			// NotSet is the default, so a caption matching none of the four choices clears the
			// column's alignment.
			DataGridViewContentAlignment alignment = DataGridViewContentAlignment.NotSet;
			// Nothing is written until C1_SelectedIndexChanged has chosen a column.
			if (Operators.CompareString(curitem, "", false) == 0)
				return;
			string alignText = ldq.Text;
			if (Operators.CompareString(alignText, "未设置", false) == 0)
			{
				alignment = DataGridViewContentAlignment.NotSet;
			}
			else if (Operators.CompareString(alignText, "居中对齐", false) == 0)
			{
				// The vertical part of the written alignment is always Middle. For example, a
				// column that was TopLeft becomes MiddleLeft once this handler runs with the left
				// caption.
				alignment = DataGridViewContentAlignment.MiddleCenter;
			}
			else if (Operators.CompareString(alignText, "左对齐", false) == 0)
			{
				alignment = DataGridViewContentAlignment.MiddleLeft;
			}
			else if (Operators.CompareString(alignText, "右对齐", false) == 0)
			{
				alignment = DataGridViewContentAlignment.MiddleRight;
			}
			dgvtoprint.Columns[curitem].DefaultCellStyle.Alignment = alignment;
		}

		private void Button10_Click(object sender, EventArgs e)
		{
			// These changes apply to the whole grid's default cell style, not to a single column.
			// fontshow is its preview.
			FontDialog1.Font = fontshow.Font;
			if (FontDialog1.ShowDialog() == DialogResult.OK)
			{
				fontshow.Font = FontDialog1.Font;
				dgvtoprint.DefaultCellStyle.Font = FontDialog1.Font;
			}
		}

		private void Button11_Click(object sender, EventArgs e)
		{
			FontDialog1.Font = headerfont.Font;
			if (FontDialog1.ShowDialog() == DialogResult.OK)
			{
				headerfont.Font = FontDialog1.Font;
				dgvtoprint.ColumnHeadersDefaultCellStyle.Font = FontDialog1.Font;
			}
		}

		private void Button9_Click(object sender, EventArgs e)
		{
			if (Operators.CompareString(curitem, "", false) == 0)
				return;
			// The dialog starts from the preview font. When the column has its own style, that
			// style's font replaces it, and any failure in reading it keeps the preview font.
			FontDialog1.Font = columnfont.Font;
			if (dgvtoprint.Columns[curitem].HasDefaultCellStyle)
			{
				try
				{
					FontDialog1.Font = dgvtoprint.Columns[curitem].DefaultCellStyle.Font;
				}
				catch (Exception ex)
				{
				}

			}

			if (FontDialog1.ShowDialog() == DialogResult.OK)
			{
				columnfont.Font = FontDialog1.Font;
				// The font is written only into the selected column's own style, so other columns
				// keep the grid-wide font.
				dgvtoprint.Columns[curitem].DefaultCellStyle.Font = FontDialog1.Font;
			}
		}

		private void ml_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (Operators.CompareString(curitem, "", false) == 0)
				return;
			// A caption matching none of the three choices leaves WrapMode unchanged.
			string wrapText = ml.Text;
			if (Operators.CompareString(wrapText, "未设置", false) == 0)
			{
				dgvtoprint.Columns[curitem].DefaultCellStyle.WrapMode = DataGridViewTriState.NotSet;
				return;
			}
			if (Operators.CompareString(wrapText, "允许", false) == 0)
			{
				dgvtoprint.Columns[curitem].DefaultCellStyle.WrapMode = DataGridViewTriState.True;
				return;
			}
			if (Operators.CompareString(wrapText, "不允许", false) == 0)
			{
				dgvtoprint.Columns[curitem].DefaultCellStyle.WrapMode = DataGridViewTriState.False;
				return;
			}
		}

		private void Button12_Click(object sender, EventArgs e)
		{
			if (Operators.CompareString(curitem, "", false) == 0)
				return;
			// An empty ForeColor means the column inherits its colour, so the dialog opens on
			// black instead of an empty colour.
			if (dgvtoprint.Columns[curitem].DefaultCellStyle.ForeColor.IsEmpty)
			{
				ColorDialog1.Color = Color.Black;
			}
			else
			{
				ColorDialog1.Color = dgvtoprint.Columns[curitem].DefaultCellStyle.ForeColor;
			}

			if (ColorDialog1.ShowDialog() == DialogResult.OK)
			{
				dgvtoprint.Columns[curitem].DefaultCellStyle.ForeColor = ColorDialog1.Color;
				columnfont.ForeColor = ColorDialog1.Color;
			}
		}

		private void Button13_Click(object sender, EventArgs e)
		{
			if (Operators.CompareString(curitem, "", false) == 0)
				return;
			// An empty BackColor opens the dialog on Transparent. Choosing a colour then gives the
			// column an explicit background.
			if (dgvtoprint.Columns[curitem].DefaultCellStyle.BackColor.IsEmpty)
			{
				ColorDialog1.Color = Color.Transparent;
			}
			else
			{
				ColorDialog1.Color = dgvtoprint.Columns[curitem].DefaultCellStyle.BackColor;
			}

			if (ColorDialog1.ShowDialog() == DialogResult.OK)
			{
				dgvtoprint.Columns[curitem].DefaultCellStyle.BackColor = ColorDialog1.Color;
				columnfont.BackColor = ColorDialog1.Color;
			}
		}

		private void Button17_Click(object sender, EventArgs e)
		{
			// Header and grid-wide colour handlers follow the same pattern: they seed the dialog
			// from the style, write the chosen colour back, and mirror it on headerfont or
			// fontshow.
			ColorDialog1.Color = dgvtoprint.ColumnHeadersDefaultCellStyle.ForeColor;
			if (ColorDialog1.ShowDialog() == DialogResult.OK)
			{
				dgvtoprint.ColumnHeadersDefaultCellStyle.ForeColor = ColorDialog1.Color;
				headerfont.ForeColor = ColorDialog1.Color;
			}
		}

		private void Button16_Click(object sender, EventArgs e)
		{
			if (dgvtoprint.ColumnHeadersDefaultCellStyle.BackColor.IsEmpty)
			{
				ColorDialog1.Color = Color.Transparent;
			}
			else
			{
				ColorDialog1.Color = dgvtoprint.ColumnHeadersDefaultCellStyle.BackColor;
			}

			if (ColorDialog1.ShowDialog() == DialogResult.OK)
			{
				dgvtoprint.ColumnHeadersDefaultCellStyle.BackColor = ColorDialog1.Color;
				headerfont.BackColor = ColorDialog1.Color;
			}
		}

		private void Button14_Click(object sender, EventArgs e)
		{
			ColorDialog1.Color = dgvtoprint.DefaultCellStyle.ForeColor;
			if (ColorDialog1.ShowDialog() == DialogResult.OK)
			{
				dgvtoprint.DefaultCellStyle.ForeColor = ColorDialog1.Color;
				fontshow.ForeColor = ColorDialog1.Color;
			}
		}

		private void Button15_Click(object sender, EventArgs e)
		{
			if (dgvtoprint.DefaultCellStyle.BackColor.IsEmpty)
			{
				ColorDialog1.Color = Color.Transparent;
			}
			else
			{
				ColorDialog1.Color = dgvtoprint.DefaultCellStyle.BackColor;
			}

			if (ColorDialog1.ShowDialog() == DialogResult.OK)
			{
				dgvtoprint.DefaultCellStyle.BackColor = ColorDialog1.Color;
				fontshow.BackColor = ColorDialog1.Color;
			}
		}

		/// <summary>
		/// Moves the selected column one place up, both in C1 and in the grid's display order.
		/// </summary>
		private void Button18_Click(object sender, EventArgs e)
		{
			string curname;
			string othertitle;
			string curtitle;
			string othername;
			bool otherchecked;
			bool curchecked;
			int curindex;
			int curdisplayindex;

			if (Operators.CompareString(curitem, "", false) == 0)
				return;
			if (C1.SelectedIndex < 0)
				return;
			// At index 0 there is no item above, so only a message is shown.
			if (C1.SelectedIndex == 0)
			{
				Interaction.MsgBox("该列已经是第一列了，不能再上移了", MsgBoxStyle.OkOnly, "提示信息");
			}
			else
			{
				// curname is copied before the list is edited because setting C1.SelectedIndex at
				// the end fires C1_SelectedIndexChanged, which rewrites curitem.
				curname = curitem;
				curchecked = C1.GetItemChecked(C1.SelectedIndex);
				curtitle = Conversions.ToString(C1.SelectedItem);
				curindex = C1.SelectedIndex;
				othertitle = Conversions.ToString(C1.Items[checked(curindex - 1)]);
				otherchecked = C1.GetItemChecked(checked(curindex - 1));
				othername = GetItemName(othertitle);
				// Captions and check states swap together, so each column keeps its
				// print-visibility tick. For example, with [A, B, C] and B selected, the list
				// becomes [B, A, C] with B still ticked as before.
				C1.Items[checked(curindex - 1)] = curtitle;
				C1.SetItemChecked(checked(curindex - 1), curchecked);
				C1.Items[curindex] = othertitle;
				C1.SetItemChecked(curindex, otherchecked);
				// The two grid columns exchange DisplayIndex values, so the printed order follows
				// the list.
				curdisplayindex = dgvtoprint.Columns[curname].DisplayIndex;
				dgvtoprint.Columns[curname].DisplayIndex = dgvtoprint.Columns[othername].DisplayIndex;
				dgvtoprint.Columns[othername].DisplayIndex = curdisplayindex;
				// Moving the selection to the new position keeps the same column selected and
				// refreshes the per-column controls.
				C1.SelectedIndex = checked(curindex - 1);
			}
		}

		/// <summary>
		/// Mirror of Button18_Click: the selected column swaps with the one below it. The last item
		/// only shows a message.
		/// </summary>
		private void Button19_Click(object sender, EventArgs e)
		{
			string curname;
			string othertitle;
			string curtitle;
			string othername;
			bool otherchecked;
			bool curchecked;
			int curindex;
			int curdisplayindex;

			if (Operators.CompareString(curitem, "", false) == 0)
				return;
			if (C1.SelectedIndex < 0)
				return;
			if (C1.SelectedIndex == checked(C1.Items.Count - 1))
			{
				Interaction.MsgBox("该列已经是最后一列了，不能再下移了", MsgBoxStyle.OkOnly, "提示信息");
			}
			else
			{
				curname = curitem;
				curchecked = C1.GetItemChecked(C1.SelectedIndex);
				curtitle = Conversions.ToString(C1.SelectedItem);
				curindex = C1.SelectedIndex;
				othertitle = Conversions.ToString(C1.Items[checked(curindex + 1)]);
				otherchecked = C1.GetItemChecked(checked(curindex + 1));
				othername = GetItemName(othertitle);
				C1.Items[checked(curindex + 1)] = curtitle;
				C1.SetItemChecked(checked(curindex + 1), curchecked);
				C1.Items[curindex] = othertitle;
				C1.SetItemChecked(curindex, otherchecked);
				curdisplayindex = dgvtoprint.Columns[curname].DisplayIndex;
				dgvtoprint.Columns[curname].DisplayIndex = dgvtoprint.Columns[othername].DisplayIndex;
				dgvtoprint.Columns[othername].DisplayIndex = curdisplayindex;
				C1.SelectedIndex = checked(curindex + 1);
			}
		}

		private void Button5_Click(object sender, EventArgs e)
		{
			// Before the user has picked a font the field is null, so the dialog starts from the
			// label's current font. The chosen font is then shared by all three table-top labels.
			FontDialog1.Font = mytopfont ?? tablel.Font;
			if (FontDialog1.ShowDialog() == DialogResult.OK)
			{
				mytopfont = FontDialog1.Font;
				tablel.Font = mytopfont;
				tablem.Font = mytopfont;
				tabler.Font = mytopfont;
			}
		}

		private void Button6_Click(object sender, EventArgs e)
		{
			// Same as the table-top font, but the bottom labels tableleft, tablemiddle and
			// tableright share mybottomfont.
			FontDialog1.Font = mybottomfont ?? tableleft.Font;
			if (FontDialog1.ShowDialog() == DialogResult.OK)
			{
				mybottomfont = FontDialog1.Font;
				tableleft.Font = mybottomfont;
				tablemiddle.Font = mybottomfont;
				tableright.Font = mybottomfont;
			}
		}

		private void Button8_Click(object sender, EventArgs e)
		{
			// The page header labels pagel, pagem and pager share myheaderfont. Button7 does the
			// same for the footer labels with myfooterfont.
			FontDialog1.Font = myheaderfont ?? pagel.Font;
			if (FontDialog1.ShowDialog() == DialogResult.OK)
			{
				myheaderfont = FontDialog1.Font;
				pagel.Font = myheaderfont;
				pager.Font = myheaderfont;
				pagem.Font = myheaderfont;
			}
		}

		private void Button7_Click(object sender, EventArgs e)
		{
			FontDialog1.Font = myfooterfont ?? pageleft.Font;
			if (FontDialog1.ShowDialog() == DialogResult.OK)
			{
				myfooterfont = FontDialog1.Font;
				pageleft.Font = myfooterfont;
				pageright.Font = myfooterfont;
				pagemiddle.Font = myfooterfont;
			}
		}

		private void Button21_Click(object sender, EventArgs e)
		{
			// Page header and footer colours are kept in fields and copied to all three labels of
			// each band.
			ColorDialog1.Color = myheadercolor;
			if (ColorDialog1.ShowDialog() == DialogResult.OK)
			{
				myheadercolor = ColorDialog1.Color;
				pagel.ForeColor = myheadercolor;
				pagem.ForeColor = myheadercolor;
				pager.ForeColor = myheadercolor;
			}
		}

		private void Button20_Click(object sender, EventArgs e)
		{
			ColorDialog1.Color = myfootercolor;
			if (ColorDialog1.ShowDialog() == DialogResult.OK)
			{
				myfootercolor = ColorDialog1.Color;
				pageleft.ForeColor = myfootercolor;
				pagemiddle.ForeColor = myfootercolor;
				pageright.ForeColor = myfootercolor;
			}
		}

		private void Button22_Click(object sender, EventArgs e)
		{
			// mydefaultcolor colours the two titles and the six table top and bottom labels. The
			// page header and footer labels keep their own colours.
			ColorDialog1.Color = mydefaultcolor;
			if (ColorDialog1.ShowDialog() == DialogResult.OK)
			{
				mydefaultcolor = ColorDialog1.Color;
				maintitle.ForeColor = mydefaultcolor;
				subtitle.ForeColor = mydefaultcolor;
				tablel.ForeColor = mydefaultcolor;
				tablem.ForeColor = mydefaultcolor;
				tabler.ForeColor = mydefaultcolor;
				tableleft.ForeColor = mydefaultcolor;
				tableright.ForeColor = mydefaultcolor;
				tablemiddle.ForeColor = mydefaultcolor;
			}
		}

		private void Button23_Click(object sender, EventArgs e)
		{
			// The button's own text colour serves as the preview of the grid-line colour.
			ColorDialog1.Color = dgvtoprint.GridColor;
			if (ColorDialog1.ShowDialog() == DialogResult.OK)
			{
				dgvtoprint.GridColor = ColorDialog1.Color;
				Button23.ForeColor = ColorDialog1.Color;
			}
		}

		/// <summary>
		/// Saves the settings to a file the user picks, which may differ from the current scheme
		/// file.
		/// </summary>
		private void Button24_Click(object sender, EventArgs e)
		{
			// The branches seed the save dialog only when it has no file name yet. With no scheme
			// file the grid's Name is suggested. Otherwise the scheme path is split into folder
			// and name, and the whole path is used as the name if splitting throws.
			if (Operators.CompareString(schemefilename, "", false) == 0 & Operators.CompareString(SaveFileDialog1.FileName, "", false) == 0)
			{
				SaveFileDialog1.FileName = dgvtoprint.Name;
			}
			else if (Operators.CompareString(SaveFileDialog1.FileName, "", false) == 0)
			{
				try
				{
					SaveFileDialog1.InitialDirectory = MyProject.Computer.FileSystem.GetParentPath(schemefilename);
					SaveFileDialog1.FileName = MyProject.Computer.FileSystem.GetName(schemefilename);
				}
				catch (Exception Ex)
				{
					SaveFileDialog1.FileName = schemefilename;
				}
			}

			// If no folder has been set yet, the dialog opens in the application's startup folder.
			if (Operators.CompareString(SaveFileDialog1.InitialDirectory, "", false) == 0)
			{
				SaveFileDialog1.InitialDirectory = Application.StartupPath;
			}

			if (SaveFileDialog1.ShowDialog() == DialogResult.OK)
			{
				// An existing file is deleted before SaveFa writes it.
				if (MyProject.Computer.FileSystem.FileExists(SaveFileDialog1.FileName))
				{
					MyProject.Computer.FileSystem.DeleteFile(SaveFileDialog1.FileName);
				}

				// GetAlign runs first so the alignment fields and printtype match the combos and
				// radio buttons before they are saved.
				GetAlign();
				SaveFa(SaveFileDialog1.FileName, CheckBox1.Checked);
				Interaction.MsgBox("打印方案保存成功", MsgBoxStyle.OkOnly, "提示信息");
			}
		}
	}
}

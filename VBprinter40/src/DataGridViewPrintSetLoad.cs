/*
 * Fills the print-settings dialog from its fields when it loads, and copies the controls back into
 * those fields on OK. Load sets every control from the fields, then runs RestoreFa if a scheme
 * file should be read. It then re-runs some CheckedChanged handlers so dependent controls match,
 * applies the enable flags, and selects the first column, which sets curitem. The helpers convert
 * between alignment captions and StringAlignment, and between grid column captions and column
 * Names. Button3_Click gathers everything back in a fixed order and ends by setting DialogResult.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace VBprinter40
{
	public partial class DataGridViewPrintSet
	{
		/// <summary>
		/// Gives the installed paper sizes for currentprintname and looks up a single paper form by
		/// kind or by name.
		/// </summary>
		private definepaper definepaper = new definepaper();

		private void DataGridViewPrintSet_Load(object sender, EventArgs e)
		{
			// savefangan_Click uses this copy. Its button is enabled only when the copy is
			// non-empty.
			s_schemefilename = schemefilename;
			if (Operators.CompareString(mywindowtext, "", false) != 0)
				Text = mywindowtext;
			FillColumnLists();

			// A printtype outside 1 to 4 leaves all four radios unchecked, and GetAlign then reads
			// it back as 1.
			R1.Checked = printtype == 1;
			R2.Checked = printtype == 2;
			R3.Checked = printtype == 3;
			R4.Checked = printtype == 4;
			dq.Text = AlignText(bgalignment);
			bk.Text = myborder;
			minsize.Text = Conversions.ToString(minfontsize);
			kd.Checked = zoomtopaperwidth;
			gd.Checked = autoresizerowheight;
			bt.Checked = reppagetitle;
			bj.Checked = printbackcolor;
			gsf.Checked = autoformat;
			autoaddrow.Checked = myisautoaddemptyrow;
			gzjj.Value = new decimal(linespace);
			lz.Checked = printzero;
			gzwrap.Checked = autowrap;
			ls.Text = Conversions.ToString(mycolumns);
			ljj.Value = new decimal(columnspace);
			zh.Checked = lastpagemode;
			columns.Text = Conversions.ToString(fixedcols);
			rowheight.Value = new decimal(myrowheight);
			gwxdoubleline.Checked = myisusedoubleline;
			gwxdoublinespace.Text = Conversions.ToString(thedoublelinespace);
			gwxouterborder.Checked = myouterborder;
			gwxouterborderwidth.Text = Conversions.ToString(myouterborderwidth);
			Button39.ForeColor = myouterbordercolor;
			// Padding is stored in pixels but shown in millimetres rounded to one decimal.
			// MMToPixel converts back on OK.
			Padding padding = dgvtoprint.DefaultCellStyle.Padding;
			cleft.Text = Conversions.ToString(Math.Round(myp.ConvertToMM(padding.Left, true), 1));
			cright.Text = Conversions.ToString(Math.Round(myp.ConvertToMM(padding.Right, true), 1));
			ctop.Text = Conversions.ToString(Math.Round(myp.ConvertToMM(padding.Top, true), 1));
			cbottom.Text = Conversions.ToString(Math.Round(myp.ConvertToMM(padding.Bottom, true), 1));

			maintitle.Text = ztitle;
			maintitle.Font = ztitlefont;
			subtitle.Text = ftitle;
			subtitle.Font = ftitlefont;
			zys.SelectedIndex = mytitletextstyle;
			fys.SelectedIndex = mysubtitlestyle;
			tablel.Text = mytablel;
			tablem.Text = mytablem;
			tabler.Text = mytabler;
			tableleft.Text = mytableleft;
			tablemiddle.Text = mytablemiddle;
			tableright.Text = mytableright;
			SetFont(mytopfont, tablel, tablem, tabler);
			SetFont(mybottomfont, tableleft, tablemiddle, tableright);
			SetColor(mydefaultcolor, maintitle, subtitle, tablel, tablem, tabler, tableleft, tablemiddle, tableright);
			tabletopleftalign.Text = AlignText(myTableTopLeftTitleAlign);
			tabletopmiddlealign.Text = AlignText(myTableTopMiddleTitleAlign);
			tabletoprightalign.Text = AlignText(myTableTopRightTitleAlign);
			tablebottomleftalign.Text = AlignText(myTableBottomLeftTitleAlign);
			tablebottommiddlealign.Text = AlignText(myTableBottomMiddleTitleAlign);
			tablebottomrightalign.Text = AlignText(myTableBottomRightTitleAlign);
			drawheader.Checked = myisdrawpageheaderline;
			drawfooter.Checked = myisdrawpagefooterline;
			yj.Checked = myisdrawtablefootereverypage;

			pagel.Text = mypagel;
			pagem.Text = mypagem;
			pager.Text = mypager;
			pageleft.Text = mypageleft;
			pagemiddle.Text = mypagemiddle;
			pageright.Text = mypageright;
			rightt.Text = myrightt;
			rightm.Text = myrightm;
			rightb.Text = myrightb;
			SetFont(myheaderfont, pagel, pagem, pager);
			SetColor(myheadercolor, pagel, pagem, pager);
			SetFont(myfooterfont, pageleft, pagemiddle, pageright);
			SetColor(myfootercolor, pageleft, pagemiddle, pageright);
			SetFont(myrightfont, rightt, rightm, rightb);
			SetColor(myrightcolor, rightt, rightm, rightb);
			reportheadertext.Text = myreportheadertext;
			reportheaderalignment.Text = AlignText(myreportheaderalignment);
			SetFont(myreportheaderfont, reportheadertext);
			SetColor(myreportheadercolor, reportheadertext);
			reportheaderspace.Value = new decimal(myreportheaderspace);
			reportfootertext.Text = myreportfootertext;
			reportfooteralignment.Text = AlignText(myreportfooteralignment);
			SetFont(myreportfooterfont, reportfootertext);
			SetColor(myreportfootercolor, reportfootertext);
			reportfooterspace.Value = new decimal(myreportfooterspace);

			sytext.Text = mywatermarktext;
			sytext.Font = mywatermarkfont;
			sytext.ForeColor = mywatermarkcolor;
			sytm.Value = mywatermarkopacity;
			// Index 0 stands for landscape, matching the syfx.SelectedIndex == 0 test in
			// Button3_Click.
			syfx.SelectedIndex = mywatermarklandscape ? 0 : 1;
			isdrawzdx.Checked = myisdrawZDX;
			SetZDXRadios();
			zdxposition.Text = Conversions.ToString(myZDXposition);
			zdxtext.Text = myZDXtext;
			zdxtext.Font = myZDXfont;
			zdxtext.ForeColor = myZDXtextcolor;
			zdxlinecolor.ForeColor = myZDXlinecolor;

			sorta.Checked = mysorttype;
			sortd.Checked = !mysorttype;
			groupnewpage.Checked = mygroupnewpage;
			addrowid.Checked = myaddrowid;
			addrownew.Checked = myaddrownew;
			SetFont(myhzfont, hzfontshow);
			hzfontshow.ForeColor = myhzforecolor;
			hzfontshow.BackColor = myhzbackcolor;
			sumalign.Text = AlignText(mySumNumberAlign);

			// A style whose Font is null inherits, so the preview falls back to the grid's own
			// font.
			fontshow.Font = dgvtoprint.DefaultCellStyle.Font ?? dgvtoprint.Font;
			fontshow.ForeColor = dgvtoprint.DefaultCellStyle.ForeColor;
			fontshow.BackColor = dgvtoprint.DefaultCellStyle.BackColor;
			headerfont.Font = dgvtoprint.ColumnHeadersDefaultCellStyle.Font ?? dgvtoprint.Font;
			headerfont.ForeColor = dgvtoprint.ColumnHeadersDefaultCellStyle.ForeColor;
			headerfont.BackColor = dgvtoprint.ColumnHeadersDefaultCellStyle.BackColor;
			// A ticked box means the alternating rows have no colour of their own. The colour
			// buttons are then disabled, and the jsh preview uses the normal row colours.
			Cforecolor.Checked = dgvtoprint.AlternatingRowsDefaultCellStyle.ForeColor.IsEmpty;
			Cbackcolor.Checked = dgvtoprint.AlternatingRowsDefaultCellStyle.BackColor.IsEmpty;
			bforecolor.Enabled = !Cforecolor.Checked;
			bbackcolor.Enabled = !Cbackcolor.Checked;
			jsh.ForeColor = Cforecolor.Checked ? fontshow.ForeColor : dgvtoprint.AlternatingRowsDefaultCellStyle.ForeColor;
			jsh.BackColor = Cbackcolor.Checked ? fontshow.BackColor : dgvtoprint.AlternatingRowsDefaultCellStyle.BackColor;
			Button23.ForeColor = dgvtoprint.GridColor;

			papertype.Items.Clear();
			foreach (PaperSize ps in definepaper.GetPaperSizes(currentprintname))
				papertype.Items.Add(ps.PaperName);
			// The custom entry is always added last, after the printer's own paper names.
			papertype.Items.Add("[自定义纸张]");
			SelectPaper();
			fx.Text = PaperLandscape ? "横向" : "纵向";
			pagemarginl.Text = Conversions.ToString(mypapermarign.Left);
			pagemarginr.Text = Conversions.ToString(mypapermarign.Right);
			pagemargint.Text = Conversions.ToString(mypapermarign.Top);
			pagemarginb.Text = Conversions.ToString(mypapermarign.Bottom);

			// RestoreFa runs only after every control has its default value, and only when a
			// scheme should be read and the file exists.
			if (NeedReadFangAn && File.Exists(schemefilename))
				RestoreFa(schemefilename);

			// Passing null is fine because these handlers are called here only to sync dependent
			// controls with the loaded values.
			isdrawzdx_CheckedChanged(null, null);
			kd_CheckedChanged(null, null);
			gwxouterborder_CheckedChanged(null, null);
			SetEnabled(myEnableChangeTableStyle, GroupBoxtablestyle, pt, gz, fl, fy);
			SetEnabled(myEnableChangeTableSettings, GroupBoxxx1, GroupBoxxx2, GroupBoxxx3, GroupBox13, GroupBox17, GroupBox3, GroupBox31, GroupBox11);
			SetEnabled(myEnableChangeTitle, GroupBoxtitle1, GroupBoxtitle2, GroupBoxtitle3, GroupBoxtitle4, Button22);
			SetEnabled(myEnableChangeHeaderAndFooter, GroupBoxheader1, GroupBoxheader2, GroupBoxheader3, GroupBox2, GroupBox4);
			SetEnabled(myEnableChangePageSettings, GroupBoxpaper, GroupBox14);
			SetEnabled(myEnableChangeGroup, GroupBoxgroup);
			SetEnabled(myEnableChangeSum, GroupBoxhz);
			SetEnabled(myEnableChangeZDX, GroupBoxZDX);
			SetEnabled(myEnableChangeWaterMark, GroupBoxwater);
			SetEnabled(myEnableChangeScheme, Button24, Button25, CheckBox1);
			// Saving back to the current scheme needs both the scheme permission and a known
			// scheme file name.
			savefangan.Enabled = myEnableChangeScheme && Operators.CompareString(s_schemefilename, "", false) != 0;
			ComputeWidth();
			// Selecting the first item fires C1_SelectedIndexChanged, which sets curitem and fills
			// the per-column controls.
			if (C1.Items.Count > 0)
				C1.SelectedIndex = 0;
		}

		/// <summary>
		/// Fills the column, sum, sort and group lists with the grid's titles: the columns in first, then the rest in
		/// display order.
		/// </summary>
		private void FillColumnLists(params DataGridViewColumn[] first)
		{
			// myhzcolumns is a comma-separated list of column Names. For example, "qty,price"
			// ticks the sum entries of the columns named qty and price.
			List<string> hzcolumns = new List<string>(myhzcolumns.Split(','));
			C1.Items.Clear();
			hz.Items.Clear();
			sortcolumn.Items.Clear();
			groupcolumn.Items.Clear();
			// Union drops duplicates, so a column passed in first is not listed again in display
			// order. For example, columns B (DisplayIndex 0) and A (DisplayIndex 1) are listed as
			// B then A.
			foreach (DataGridViewColumn col in first.Union(dgvtoprint.Columns.Cast<DataGridViewColumn>().OrderBy(c => c.DisplayIndex)))
			{
				// All four lists use captions, and GetItemName maps a caption back to the column
				// Name.
				C1.Items.Add(col.HeaderText, col.Visible);
				hz.Items.Add(col.HeaderText, hzcolumns.Contains(col.Name));
				sortcolumn.Items.Add(col.HeaderText);
				groupcolumn.Items.Add(col.HeaderText);
				// Count - 1 is the index of the entry just added, so the saved sort and group
				// columns come out selected.
				if (Operators.CompareString(col.Name, mysortcolumn, false) == 0)
					sortcolumn.SelectedIndex = sortcolumn.Items.Count - 1;
				if (Operators.CompareString(col.Name, mygroupcolumne, false) == 0)
					groupcolumn.SelectedIndex = groupcolumn.Items.Count - 1;
			}
		}

		private void SelectPaper()
		{
			string name = papername;
			// When the saved paper name is missing or not offered, it is looked up by paperkind. A
			// Custom kind or an unknown form falls back to the custom entry.
			if (string.IsNullOrEmpty(name) || !papertype.Items.Contains(name))
			{
				PaperSize ps = paperkind != PaperKind.Custom ? definepaper.GetPrintForm(currentprintname, paperkind) : null;
				name = ps != null ? ps.PaperName : "[自定义纸张]";
			}
			// Setting SelectedItem to the item already selected raises no change event, so the
			// handler is called directly to apply the paper.
			if (Equals(papertype.SelectedItem, name))
				papertype_SelectedIndexChanged(null, null);
			else
				papertype.SelectedItem = name;
		}

		private void SetZDXRadios()
		{
			zdxtype_left.Checked = myZDXtype == TheZDXTYPE.LEFT;
			zdxtype_top.Checked = myZDXtype == TheZDXTYPE.TOP;
			zdxtype_right.Checked = myZDXtype == TheZDXTYPE.RIGHT;
			zdxtype_bottom.Checked = myZDXtype == TheZDXTYPE.BOTTOM;
			zdx_solid.Checked = myZDXlinestyle == DashStyle.Solid;
			zdx_dash.Checked = myZDXlinestyle == DashStyle.Dash;
			zdx_dot.Checked = myZDXlinestyle == DashStyle.Dot;
			zdx_dashdot.Checked = myZDXlinestyle == DashStyle.DashDot;
			zdx_dashdotdot.Checked = myZDXlinestyle == DashStyle.DashDotDot;
		}

		private static string AlignText(StringAlignment align)
		{
			// Near and any other value give the left caption, so TextAlign(AlignText(x)) returns x
			// for all three alignments.
			switch (align)
			{
				case StringAlignment.Center:
					return "居中对齐";
				case StringAlignment.Far:
					return "右对齐";
				default:
					return "左对齐";
			}
		}

		private static StringAlignment TextAlign(string text)
		{
			// Any caption other than centre or right, including an empty one, reads as Near.
			if (Operators.CompareString(text, "居中对齐", false) == 0)
				return StringAlignment.Center;
			if (Operators.CompareString(text, "右对齐", false) == 0)
				return StringAlignment.Far;
			return StringAlignment.Near;
		}

		private static void SetFont(Font font, params Control[] boxes)
		{
			// A null font is passed through unchanged. A control given a null Font takes its
			// parent's font.
			foreach (Control c in boxes)
				c.Font = font;
		}

		private static void SetColor(Color color, params Control[] boxes)
		{
			foreach (Control c in boxes)
				c.ForeColor = color;
		}

		private static void SetEnabled(bool enabled, params Control[] boxes)
		{
			foreach (Control c in boxes)
				c.Enabled = enabled;
		}

		/// <summary>
		/// Returns the Name of the column titled title, or "" when no column has that title.
		/// </summary>
		private string GetItemName(string title)
		{
			// The first column with a matching caption wins, so columns with the same caption
			// resolve to the same Name.
			foreach (DataGridViewColumn col in dgvtoprint.Columns)
			{
				if (Operators.CompareString(col.HeaderText, title, false) == 0)
					return col.Name;
			}
			return "";
		}

		private void GetAlign()
		{
			myTableTopLeftTitleAlign = TextAlign(tabletopleftalign.Text);
			myTableTopMiddleTitleAlign = TextAlign(tabletopmiddlealign.Text);
			myTableTopRightTitleAlign = TextAlign(tabletoprightalign.Text);
			myTableBottomLeftTitleAlign = TextAlign(tablebottomleftalign.Text);
			myTableBottomMiddleTitleAlign = TextAlign(tablebottommiddlealign.Text);
			myTableBottomRightTitleAlign = TextAlign(tablebottomrightalign.Text);
			mySumNumberAlign = TextAlign(sumalign.Text);
			bgalignment = TextAlign(dq.Text);
			// The highest-numbered checked radio wins, and none checked gives 1.
			printtype = R4.Checked ? 4 : R3.Checked ? 3 : R2.Checked ? 2 : 1;
		}

		private void ParaPaperType()
		{
			papername = papertype.Text;
			// For the custom entry the size comes from myw and myh. A named paper the printer no
			// longer reports also becomes Custom, but keeps the previous width and height.
			if (Operators.CompareString(papername, "[自定义纸张]", false) == 0)
			{
				paperkind = PaperKind.Custom;
				mypaperwidth = myw.Value;
				mypaperheight = myh.Value;
			}
			else
			{
				PaperSize ps = definepaper.GetPrintForm(currentprintname, papername);
				paperkind = ps != null ? ps.Kind : PaperKind.Custom;
			}
			// Only the exact landscape caption gives landscape. Any other text gives portrait.
			PaperLandscape = Operators.CompareString(fx.Text, "横向", false) == 0;
		}

		private void GetZDXTypeAndLineType()
		{
			// With no radio checked, the defaults are LEFT and Solid.
			myZDXtype = zdxtype_top.Checked ? TheZDXTYPE.TOP : zdxtype_right.Checked ? TheZDXTYPE.RIGHT : zdxtype_bottom.Checked ? TheZDXTYPE.BOTTOM : TheZDXTYPE.LEFT;
			myZDXlinestyle = zdx_dash.Checked ? DashStyle.Dash : zdx_dot.Checked ? DashStyle.Dot : zdx_dashdot.Checked ? DashStyle.DashDot : zdx_dashdotdot.Checked ? DashStyle.DashDotDot : DashStyle.Solid;
		}

		private void GethzColumns()
		{
			List<string> names = new List<string>();
			// Checked captions are turned back into Names. For example, ticking the captions Qty
			// and Price gives "qty,price" when those are the columns' Names.
			foreach (object item in hz.CheckedItems)
				names.Add(GetItemName(Conversions.ToString(item)));
			myhzcolumns = string.Join(",", names.ToArray());
		}

		private void Button1_Click(object sender, EventArgs e)
		{
			FontDialog1.Font = ztitlefont ?? maintitle.Font;
			if (FontDialog1.ShowDialog() == DialogResult.OK)
			{
				ztitlefont = FontDialog1.Font;
				maintitle.Font = ztitlefont;
			}
		}

		private void Button2_Click(object sender, EventArgs e)
		{
			FontDialog1.Font = ftitlefont ?? subtitle.Font;
			if (FontDialog1.ShowDialog() == DialogResult.OK)
			{
				ftitlefont = FontDialog1.Font;
				subtitle.Font = ftitlefont;
			}
		}

		/// <summary>
		/// OK: hands the dialog's settings back in the public fields.
		/// </summary>
		private void Button3_Click(object sender, EventArgs e)
		{
			// The helpers run first so alignment, paper, line type and sum columns are stored
			// before the single-value fields.
			GetAlign();
			ParaPaperType();
			GetZDXTypeAndLineType();
			GethzColumns();
			zoomtopaperwidth = kd.Checked;
			autoresizerowheight = gd.Checked;
			// Conversion.Val reads the leading number of the text and gives 0 for text that does
			// not start with one.
			minfontsize = (float)Conversion.Val(minsize.Text);
			reppagetitle = bt.Checked;
			printbackcolor = bj.Checked;
			autoformat = gsf.Checked;
			myborder = bk.Text;
			myisautoaddemptyrow = autoaddrow.Checked;
			linespace = (float)gzjj.Value;
			printzero = lz.Checked;
			autowrap = gzwrap.Checked;
			mycolumns = (int)Conversion.Val(ls.Text);
			columnspace = (float)ljj.Value;
			lastpagemode = zh.Checked;
			fixedcols = (int)Conversion.Val(columns.Text);
			myrowheight = (float)rowheight.Value;
			myisusedoubleline = gwxdoubleline.Checked;
			thedoublelinespace = (float)Conversion.Val(gwxdoublinespace.Text);
			myouterborder = gwxouterborder.Checked;
			myouterborderwidth = (float)Conversion.Val(gwxouterborderwidth.Text);
			// The Padding constructor takes left, top, right and bottom in that order.
			dgvtoprint.DefaultCellStyle.Padding = new Padding(MMToPixel(cleft.Text), MMToPixel(ctop.Text), MMToPixel(cright.Text), MMToPixel(cbottom.Text));
			// The Margins constructor takes left, right, top and bottom in that order, unlike
			// Padding above.
			mypapermarign = new Margins((int)Conversion.Val(pagemarginl.Text), (int)Conversion.Val(pagemarginr.Text), (int)Conversion.Val(pagemargint.Text), (int)Conversion.Val(pagemarginb.Text));

			ztitle = maintitle.Text;
			ftitle = subtitle.Text;
			mytitletextstyle = zys.SelectedIndex;
			mysubtitlestyle = fys.SelectedIndex;
			mytablel = tablel.Text;
			mytablem = tablem.Text;
			mytabler = tabler.Text;
			mytableleft = tableleft.Text;
			mytablemiddle = tablemiddle.Text;
			mytableright = tableright.Text;
			myisdrawpageheaderline = drawheader.Checked;
			myisdrawpagefooterline = drawfooter.Checked;
			myisdrawtablefootereverypage = yj.Checked;
			mypagel = pagel.Text;
			mypagem = pagem.Text;
			mypager = pager.Text;
			mypageleft = pageleft.Text;
			mypagemiddle = pagemiddle.Text;
			mypageright = pageright.Text;
			myrightt = rightt.Text;
			myrightm = rightm.Text;
			myrightb = rightb.Text;
			myreportheadertext = reportheadertext.Text;
			myreportheaderspace = (float)reportheaderspace.Value;
			myreportfootertext = reportfootertext.Text;
			myreportfooterspace = (float)reportfooterspace.Value;

			mywatermarktext = sytext.Text;
			mywatermarkopacity = (byte)sytm.Value;
			mywatermarklandscape = syfx.SelectedIndex == 0;
			myisdrawZDX = isdrawzdx.Checked;
			myZDXtext = zdxtext.Text;
			myZDXposition = (float)Conversion.Val(zdxposition.Text);

			// Appending "" gives a string even when nothing is selected. GetItemName then finds no
			// column and returns "".
			mysortcolumn = GetItemName(Conversions.ToString(sortcolumn.SelectedItem) + "");
			mysorttype = sorta.Checked;
			mygroupcolumne = GetItemName(Conversions.ToString(groupcolumn.SelectedItem) + "");
			mygroupnewpage = groupnewpage.Checked;
			myaddrowid = addrowid.Checked;
			myaddrownew = addrownew.Checked;
			// Each list entry's tick becomes the visibility of the column with that caption.
			for (int i = 0; i < C1.Items.Count; i++)
				dgvtoprint.Columns[GetItemName(Conversions.ToString(C1.Items[i]))].Visible = C1.GetItemChecked(i);
			// Setting DialogResult closes the form when it is shown modally.
			DialogResult = DialogResult.OK;
		}

		private int MMToPixel(string mm)
		{
			// Val parses the millimetre text, ConvertFromMM converts it to pixels, and the result
			// is rounded to a whole pixel.
			return (int)Math.Round(myp.ConvertFromMM((float)Conversion.Val(mm), true));
		}
	}
}

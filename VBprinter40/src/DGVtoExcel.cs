/*
 * Both entry points feed into WriteExcel. It writes the non-empty title lines, then an optional
 * row of tree node texts, then a header row, then one row per visible data row, and saves the
 * workbook. Any exception is swallowed and reported as false, the same result as cancelling the
 * save dialog.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace VBprinter40
{
	/// <summary>
	/// Exports the visible columns of a grid in display order, under the title lines, to a spreadsheet file.
	/// An empty file name asks the user for one.
	/// </summary>
	public static class DGVtoExcel
	{
		public static bool DGVToExcel(DataGridView dgv, TreeView myheader, string title, string filename, string topline, string bottomline)
		{
			// This entry point always writes the older .xls format, with the title lines in the
			// order title, topline, bottomline.
			return WriteExcel(dgv, myheader, filename, false, title, topline, bottomline);
		}

		public static bool myNewDGVtoExcel(DataGridView dgv, string filename, string title, string topline, string bottomline, bool isxlsx)
		{
			return WriteExcel(dgv, null, filename, isxlsx, title, topline, bottomline);
		}

		private static bool WriteExcel(DataGridView dgv, TreeView myheader, string filename, bool isxlsx, params string[] titles)
		{
			try
			{
				if (filename == "")
				{
					SaveFileDialog dlg = new SaveFileDialog();
					dlg.Filter = isxlsx ? "Excel文件(*.xlsx)|*.xlsx" : "Excel文件(*.xls)|*.xls";
					dlg.FileName = dgv.Name;
					dlg.RestoreDirectory = true;
					if (dlg.ShowDialog() != DialogResult.OK)
						return false;
					filename = dlg.FileName;
				}
				// Cell positions follow this list, so hidden columns leave no gap: sheet column i
				// holds the i-th visible column by DisplayIndex.
				List<DataGridViewColumn> cols = dgv.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).OrderBy(c => c.DisplayIndex).ToList();
				IWorkbook book = isxlsx ? (IWorkbook)new XSSFWorkbook() : new HSSFWorkbook();
				ISheet sheet = book.CreateSheet(dgv.Name == "" ? "Sheet1" : dgv.Name);
				int r = 0;
				foreach (string t in titles)
				{
					// Empty titles add no blank row, so with all three empty the header goes on
					// row 0.
					if (t != "")
						sheet.CreateRow(r++).CreateCell(0).SetCellValue(t);
				}
				if (myheader != null && myheader.Nodes.Count > 0)
				{
					IRow hr = sheet.CreateRow(r++);
					// Only the top-level node texts are written; child nodes are ignored.
					for (int i = 0; i < myheader.Nodes.Count; i++)
						hr.CreateCell(i).SetCellValue(myheader.Nodes[i].Text);
				}
				IRow head = sheet.CreateRow(r++);
				for (int i = 0; i < cols.Count; i++)
					head.CreateCell(i).SetCellValue(cols[i].HeaderText);
				foreach (DataGridViewRow row in dgv.Rows)
				{
					if (row.IsNewRow || !row.Visible)
						continue;
					IRow xr = sheet.CreateRow(r++);
					for (int i = 0; i < cols.Count; i++)
					{
						// cols[i].Index maps the display position back to the row's cell
						// collection.
						object v = row.Cells[cols[i].Index].Value;
						// Image and byte-array values get no cell, so that spot stays blank.
						if (v is byte[] || v is System.Drawing.Image)
							continue;
						// Numbers are stored as numeric cells (for example 95.5); everything else
						// is stored as the grid's formatted text.
						if (v is double || v is int || v is decimal || v is float || v is long)
							xr.CreateCell(i).SetCellValue(Convert.ToDouble(v));
						else
							xr.CreateCell(i).SetCellValue(Convert.ToString(row.Cells[cols[i].Index].FormattedValue));
					}
				}
				// FileMode.Create overwrites an existing file of the same name.
				using (FileStream fs = new FileStream(filename, FileMode.Create, FileAccess.Write))
					book.Write(fs);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}
	}
}

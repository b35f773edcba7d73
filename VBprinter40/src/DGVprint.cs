/*
 * Gives a form a single call that exports a grid to an .xlsx file with no title lines, asking
 * where to save.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace VBprinter40
{
	// 表格打印组件：放在窗体上，把表格导出到Excel
	public class DGVprint : Component
	{
		public bool ExportDGVToExcel2(DataGridView dgv)
		{
			return DGVtoExcel.myNewDGVtoExcel(dgv, "", "", "", "", true);
		}
	}
}

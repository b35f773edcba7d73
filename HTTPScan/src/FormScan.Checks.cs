/*
 * Validates and groups the scanned sheets listed in dataGridView1 before submission. It also reads
 * a serial from getpara.GetSno_et199 to compare with a given value, and slices a dash-separated
 * string into a short code. checkmpage is driven by getpara settings (stydkt, icurkmsheetcnt,
 * isbksh, icurkmkeycnt, btyjzs). It reads and rewrites grid cells, using column ymwz as a per-row
 * grouping marker that the later passes depend on. When stydkt is "2", it copies the page images
 * of rows in the same group next to the first sheet's image files.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Web;
using System.Windows.Forms;
using Newtonsoft.Json;
namespace HTTPScan
{
	public partial class FormScan : Form
	{
		/// <summary>
		/// Returns false when any grid check fails, and shows a message box per problem only when
		/// bdiserr is true. The passes must run in order: duplicate marking, four-sheet repair,
		/// ymwz reset, optional number fill-down, grouping, and finally flagging rows whose ymwz is
		/// still "0".
		/// </summary>
		private bool checkmpage(bool bdiserr)
		{
			int pageCount = 1;
			bool result = true;
			if (getpara.stydkt == "2" && getpara.icurkmsheetcnt == 1)
			{
				// ymwz is reset to "0" so that the loop below treats each row as ungrouped until
				// it is claimed.
				for (int i = 0; i < dataGridView1.RowCount; i++)
				{
					dataGridView1.Rows[i].Cells["ymwz"].Value="0";
				}
				for (int i = 0; i < dataGridView1.RowCount; i++)
				{
					string position = dataGridView1.Rows[i].Cells["ymwz"].Value.ToString();
					if (position == "0")
					{
						string examNo = dataGridView1.Rows[i].Cells["sbksh"].Value.ToString();

						dataGridView1.Rows[i].Cells["pagenum"].Value.ToString();
						string recogFlag = dataGridView1.Rows[i].Cells["sbbz"].Value.ToString();
						if (recogFlag == "9")
						{
							// In this single-sheet mode, later rows with the same number become
							// extra pages of row i. For example, the second match gets pageCount
							// 2, so its images are copied to names ending "_3.jpg" and "_4.jpg"
							// and its pagenum becomes "3,4,".
							pageCount = 1;
							for (int j = i + 1; j < dataGridView1.RowCount; j++)
							{
								if (dataGridView1.Rows[j].Cells["sbksh"].Value.ToString() == examNo)
								{
									pageCount++;
									string frontSuffix = string.Format("_{0}.jpg", pageCount * 2 - 1);
									string backSuffix = string.Format("_{0}.jpg", pageCount * 2);

									string srcFront = dataGridView1.Rows[j].Cells[1].Value.ToString();
									string srcBack = dataGridView1.Rows[j].Cells[2].Value.ToString();

									string dstFront = dataGridView1.Rows[i].Cells[1].Value.ToString().Replace("_1.jpg", frontSuffix);
									string dstBack = dataGridView1.Rows[i].Cells[2].Value.ToString().Replace("_2.jpg", backSuffix);
									File.Copy(srcFront, dstFront, true);
									File.Copy(srcBack, dstBack, true);

									dataGridView1.Rows[j].Cells["ymwz"].Value=pageCount.ToString();
									dataGridView1.Rows[j].Cells["pagenum"].Value=string.Format("{0},{1},", pageCount * 2 - 1, pageCount * 2);
								}
							}
							dataGridView1.Rows[i].Cells["ymwz"].Value=pageCount.ToString();
						}
					}
				}
				return true;
			}
			if (getpara.icurkmsheetcnt == 1)
			{
				return true;
			}
			for (int i = 0; i < dataGridView1.RowCount; i++)
			{
				bool duplicated = false;
				string rowExamNo = dataGridView1.Rows[i].Cells["sbksh"].Value.ToString();
				string rowPages = dataGridView1.Rows[i].Cells["pagenum"].Value.ToString();
				string rowFlag = dataGridView1.Rows[i].Cells["sbbz"].Value.ToString();
				string rowSubject = dataGridView1.Rows[i].Cells["kmdm"].Value.ToString();
				if (rowExamNo != "")
				{
					// Only rows with flag "9" or "8" are checked for duplicates. A duplicate is a
					// later row with the same number, pagenum and kmdm; both rows get the text in
					// xm and flag "2".
					if (rowFlag == "9" || rowFlag == "8")
					{
						for (int j = i + 1; j < dataGridView1.RowCount; j++)
						{
							if (dataGridView1.Rows[j].Cells["sbksh"].Value.ToString() == rowExamNo && dataGridView1.Rows[j].Cells["pagenum"].Value.ToString() == rowPages && dataGridView1.Rows[j].Cells["kmdm"].Value.ToString() == rowSubject)
							{
								dataGridView1.Rows[j].Cells["xm"].Value="重号";
								dataGridView1.Rows[j].Cells["sbbz"].Value="2";
								duplicated = true;
							}
							// Once a match has been found for row i, this keeps row i marked for
							// the rest of the inner loop.
							if (duplicated)
							{
								dataGridView1.Rows[i].Cells["xm"].Value="重号";
								dataGridView1.Rows[i].Cells["sbbz"].Value="2";
							}
						}
					}
				}
			}
			if (getpara.stydkt == "2" && getpara.icurkmsheetcnt == 4 && dataGridView1.RowCount > 4)
			{
				// The loop starts at 3 and stops one row before the end, so the rows i-3 and i+1
				// are always valid.
				for (int i = 3; i < dataGridView1.RowCount - 1; i++)
				{
					// This targets a row whose number equals getpara.skhqz, with or without a
					// trailing dot.
					if (dataGridView1.Rows[i].Cells["sbksh"].Value.ToString() == getpara.skhqz || dataGridView1.Rows[i].Cells["sbksh"].Value.ToString() == getpara.skhqz + ".")
					{
						string firstNo = dataGridView1.Rows[i - 3].Cells["sbksh"].Value.ToString();
						string secondNo = dataGridView1.Rows[i - 2].Cells["sbksh"].Value.ToString();
						string thirdNo = dataGridView1.Rows[i - 1].Cells["sbksh"].Value.ToString();

						dataGridView1.Rows[i].Cells["sbksh"].Value.ToString();
						string nextNo = dataGridView1.Rows[i + 1].Cells["sbksh"].Value.ToString();
						string firstFlag = dataGridView1.Rows[i - 3].Cells["sbbz"].Value.ToString();
						dataGridView1.Rows[i - 2].Cells["sbbz"].Value.ToString();
						dataGridView1.Rows[i - 1].Cells["sbbz"].Value.ToString();
						dataGridView1.Rows[i].Cells["sbbz"].Value.ToString();
						string nextFlag = dataGridView1.Rows[i + 1].Cells["sbbz"].Value.ToString();
						string firstPages = dataGridView1.Rows[i - 3].Cells["pagenum"].Value.ToString();
						string secondPages = dataGridView1.Rows[i - 2].Cells["pagenum"].Value.ToString();
						string thirdPages = dataGridView1.Rows[i - 1].Cells["pagenum"].Value.ToString();
						string nextPages = dataGridView1.Rows[i + 1].Cells["pagenum"].Value.ToString();
						string firstSubject = dataGridView1.Rows[i - 3].Cells["kmdm"].Value.ToString();
						string nextSubject = dataGridView1.Rows[i + 1].Cells["kmdm"].Value.ToString();
						// The row is treated as the missing fourth sheet when the three rows
						// before it share one number with pages "1,2,", "3,4," and "5,6,", and the
						// next row starts a new "1,2," group for another number or subject.
						if (firstNo == secondNo && firstNo == thirdNo && firstPages == "1,2," && secondPages == "3,4," && thirdPages == "5,6," && firstFlag == "9" && ((firstNo != nextNo || firstSubject != nextSubject) && (nextFlag == "9" && nextPages == "1,2,")))
						{
							dataGridView1.Rows[i].Cells["sbksh"].Value=firstNo;
							dataGridView1.Rows[i].Cells["sbbz"].Value="9";
							dataGridView1.Rows[i].Cells["pagenum"].Value="7,8,";
							dataGridView1.Rows[i].Cells["gjzzjbz"].Value="1";
							dataGridView1.Rows[i].Cells["xm"].Value=dataGridView1.Rows[i - 1].Cells["xm"].Value;
							dataGridView1.Rows[i].Cells["kmdm"].Value=dataGridView1.Rows[i - 1].Cells["kmdm"].Value;
						}
					}
				}
			}
			for (int i = 0; i < dataGridView1.RowCount; i++)
			{
				dataGridView1.Rows[i].Cells["ymwz"].Value="0";
			}
			// When numbers are not read from every sheet, rows are assumed to come in fixed blocks
			// of icurkmsheetcnt. Each non-first row copies the number and xm of the row above.
			// With 2 sheets, rows 1, 3 and 5 take their values from rows 0, 2 and 4.
			if (getpara.icurkmkeycnt < getpara.icurkmsheetcnt || getpara.isbksh == 0)
			{
				if (dataGridView1.RowCount % getpara.icurkmsheetcnt != 0)
				{
					if (bdiserr)
					{
						string countMessage = string.Format("扫描张数不是[{0}]的倍数", getpara.icurkmsheetcnt);
						MessageBox.Show(countMessage);
					}
					result = false;
					return result;
				}
				for (int i = 0; i < dataGridView1.RowCount; i++)
				{
					if (i % getpara.icurkmsheetcnt != 0)
					{
						dataGridView1.Rows[i].Cells["sbksh"].Value=dataGridView1.Rows[i - 1].Cells["sbksh"].Value.ToString();
						dataGridView1.Rows[i].Cells["xm"].Value=dataGridView1.Rows[i - 1].Cells["xm"].Value.ToString();
					}
				}
			}
			string fullPages = "";
			string collectedPages = "";
			// This builds the expected page list. With 3 sheets it is "1,2,3,4,5,6,".
			for (int j = 0; j < getpara.icurkmsheetcnt; j++)
			{
				fullPages += string.Format("{0},{1},", j * 2 + 1, j * 2 + 2);
			}
			for (int i = 0; i < dataGridView1.RowCount; i++)
			{
				if (getpara.icurkmsheetcnt >= 2)
				{
					string pages = dataGridView1.Rows[i].Cells["pagenum"].Value.ToString();
					// Only a group's first sheet ("1,2,") starts a search, and the other rows are
					// gathered into it.
					if (pages != "1,2,")
					{
						continue;
					}
					collectedPages = pages;
					pageCount = 1;
					List<string> matchedRows = new List<string>();
					matchedRows.Clear();
					for (int k = 0; k < dataGridView1.RowCount; k++)
					{
						// Rows already claimed by another group (ymwz "1") are skipped.
						if (k != i && dataGridView1.Rows[k].Cells["ymwz"].Value.ToString() != "1")
						{
							if (dataGridView1.Rows[i].Cells["sbbz"].Value.ToString() == "9" || dataGridView1.Rows[i].Cells["sbbz"].Value.ToString() == "8")
							{
								if (dataGridView1.Rows[i].Cells["pagenum"].Value.ToString() == "1,2," && dataGridView1.Rows[i].Cells["sbksh"].Value.ToString() == dataGridView1.Rows[k].Cells["sbksh"].Value.ToString() && dataGridView1.Rows[i].Cells["kmdm"].Value.ToString() == dataGridView1.Rows[k].Cells["kmdm"].Value.ToString())
								{
									pageCount++;
									collectedPages += dataGridView1.Rows[k].Cells["pagenum"].Value.ToString();
									pages += dataGridView1.Rows[k].Cells["pagenum"].Value.ToString();
									matchedRows.Add(k.ToString());
									// If any member row has gjzzjbz "1", the group's first row is
									// also given "1".
									if (dataGridView1.Rows[k].Cells["gjzzjbz"].Value.ToString() == "1")
									{
										dataGridView1.Rows[i].Cells["gjzzjbz"].Value="1";
									}
									// With stydkt "2", each match is claimed at once and its
									// images are copied beside row i's images. The file names use
									// the matched row's own page numbers, for example "_5.jpg" and
									// "_6.jpg" for "5,6,".
									if (getpara.stydkt == "2")
									{
										dataGridView1.Rows[k].Cells["ymwz"].Value="1";
										string[] pageParts = dataGridView1.Rows[k].Cells["pagenum"].Value.ToString().Split(',');
										string frontName = string.Format("_{0}.jpg", pageParts[0]);
										string backName = string.Format("_{0}.jpg", pageParts[1]);
										string sourceFront = dataGridView1.Rows[k].Cells[1].Value.ToString();
										string sourceBack = dataGridView1.Rows[k].Cells[2].Value.ToString();
										string targetFront = dataGridView1.Rows[i].Cells[1].Value.ToString().Replace("_1.jpg", frontName);
										string targetBack = dataGridView1.Rows[i].Cells[2].Value.ToString().Replace("_2.jpg", backName);
										File.Copy(sourceFront, targetFront, true);
										File.Copy(sourceBack, targetBack, true);
									}
									else if (scmp(pages, fullPages))
									{
										dataGridView1.Rows[i].Cells["ymwz"].Value="1";
										for (int l = 0; l < matchedRows.Count; l++)
										{
											int rowIndex = Convert.ToInt32(matchedRows[l].ToString());
											dataGridView1.Rows[rowIndex].Cells["ymwz"].Value="1";
											string[] matchedParts = dataGridView1.Rows[rowIndex].Cells["pagenum"].Value.ToString().Split(',');
											string matchedFrontName = string.Format("_{0}.jpg", matchedParts[0]);
											string matchedBackName = string.Format("_{0}.jpg", matchedParts[1]);
											string matchedSourceFront = dataGridView1.Rows[rowIndex].Cells[1].Value.ToString();
											string matchedSourceBack = dataGridView1.Rows[rowIndex].Cells[2].Value.ToString();
											string matchedTargetFront = dataGridView1.Rows[i].Cells[1].Value.ToString().Replace("_1.jpg", matchedFrontName);
											string matchedTargetBack = dataGridView1.Rows[i].Cells[2].Value.ToString().Replace("_2.jpg", matchedBackName);
											File.Copy(matchedSourceFront, matchedTargetFront, true);
											File.Copy(matchedSourceBack, matchedTargetBack, true);
										}
										break;
									}
								}
							}
						}
					}
				}
				if (getpara.stydkt == "2")
				{
					// In this mode, ymwz holds the group's sheet count instead of "1".
					dataGridView1.Rows[i].Cells["ymwz"].Value=pageCount.ToString();
					// A complete group of n sheets must reach page 2n. For example, with pageCount
					// 3 and collectedPages "1,2,3,4,5,6,", the highest number parsed is 6, which
					// equals 6. The empty item after the trailing comma is skipped, and unparsable
					// items are ignored.
					int expectedMax = pageCount * 2;
					int maxPage = 0;
					string[] pageItems = collectedPages.Split(',');
					for (int m = 0; m < pageItems.Count(); m++)
					{
						if (pageItems[m] != "")
						{
							try
							{
								int page = Convert.ToInt32(pageItems[m]);
								if (maxPage < page)
								{
									maxPage = page;
								}
							}
							catch
							{
							}
						}
					}
					if (expectedMax != maxPage)
					{
						dataGridView1.Rows[i].DefaultCellStyle.BackColor=Color.Yellow;
						string incompleteMessage = string.Format("第{0}行扫描不完整{1}", i + 1, collectedPages);
						if (bdiserr)
						{
							MessageBox.Show(incompleteMessage);
						}
						result = false;
					}
					// When fewer than 3 sheets are found, the user can confirm. Submission is kept
					// only if they answer Yes and FormVermm then reports bLogin.
					if (getpara.icurkmsheetcnt >= 3 && pageCount < 3)
					{
						string fewMessage = string.Format("第{0}行扫描少于3张，请核对：{1}", i + 1, collectedPages);
						if (bdiserr)
						{
							MessageBox.Show(fewMessage);
							DialogResult dialogResult = MessageBox.Show(this, "少于3张确定要提交吗", "提示", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
							if (dialogResult == DialogResult.Yes)
							{
								FormVermm formVermm = new FormVermm();
								formVermm.StartPosition=FormStartPosition.CenterParent;
								formVermm.ShowDialog();
								if (!formVermm.bLogin)
								{
									result = false;
								}
							}
							else
							{
								result = false;
							}
						}
					}
					if (getpara.btyjzs && pageCount != getpara.tyjzs)
					{
						// Resetting ymwz to "0" makes the final pass flag this row again.
						dataGridView1.Rows[i].Cells["ymwz"].Value="0";
						dataGridView1.Rows[i].DefaultCellStyle.BackColor=Color.Yellow;
						string mismatchMessage = string.Format("第{0}行扫描不完整", i + 1);
						if (bdiserr)
						{
							MessageBox.Show(mismatchMessage);
						}
						result = false;
					}
				}
			}
			if (getpara.stydkt == "2" && getpara.icurkmsheetcnt == 1)
			{
				return result;
			}
			// Any row still at ymwz "0" never joined a complete group, so it is highlighted and
			// fails the check.
			for (int i = 0; i < dataGridView1.RowCount; i++)
			{
				if (dataGridView1.Rows[i].Cells["ymwz"].Value.ToString() == "0")
				{
					dataGridView1.Rows[i].DefaultCellStyle.BackColor=Color.Yellow;
					string rowMessage = string.Format("第{0}行扫描不完整", i + 1);
					if (bdiserr)
					{
						MessageBox.Show(rowMessage);
					}
					result = false;
				}
			}
			return result;
		}

		/// <summary>
		/// Returns 0 when sysno is empty or equals the first 24 characters of the serial read into
		/// the buffer. Otherwise it returns -1.
		/// </summary>
		private int checkdogsno(string sysno)
		{
			StringBuilder stringBuilder = new StringBuilder(1024);
			string dogSno = "";
			try
			{
				// A nonzero return code, an exception, or a serial shorter than 24 characters
				// (which makes Substring throw) leaves dogSno as "". In that case, any non-empty
				// sysno gives -1.
				int ret = getpara.GetSno_et199(stringBuilder);
				if (ret == 0)
				{
					dogSno = stringBuilder.ToString().Substring(0,24);
				}
			}
			catch
			{
			}
			if (sysno == "")
			{
				return 0;
			}
			if (sysno == dogSno)
			{
				return 0;
			}
			return -1;
		}

		/// <summary>
		/// For a string with exactly five dash-separated parts, this returns the second part
		/// followed by the first character of the third. For example, "a-BC-DE-f-g" gives "BCD".
		/// Any other part count returns "". An empty third part makes Substring throw, and the
		/// exception is swallowed, so "" is returned.
		/// </summary>
		private string checksysno(string sysno)
		{
			string result = "";
			try
			{
				string[] parts = sysno.Split('-');
				if (parts.Count<string>() == 5)
				{
					result = parts[1].ToString() + parts[2].ToString().Substring(0, 1);
				}
			}
			catch
			{
			}
			return result;
		}
	}
}

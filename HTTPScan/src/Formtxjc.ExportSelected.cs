/*
 * Exports JPEG images for the grid rows the user has selected into a folder they pick, then writes
 * each record's outcome back to the database. The click handler collects each selected row's first
 * two cell values as "bmh,ksh" pairs in bmh_kmcjb and asks for a destination. For each pair it
 * either copies full-page images and builds cut images (getpara.ibzxk == 1), or only builds cut
 * images keyed by bmh (== 2). Sources are read under Listener.gdir and failures are logged to a
 * dated file. A per-record error count decides whether the closing update sets DZDABZ to '1' or
 * '5'.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace HTTPScan
{
    public partial class Formtxjc : Form
    {
		/// <summary>
		/// Handles the export click. Shared state it relies on: getpara's current subject and exam
		/// codes, zgtofimg (filled by getzgtxx), surl (overwritten for every source file) and
		/// bmh_kmcjb (rebuilt on each click).
		/// </summary>
		private void button26_Click(object sender, EventArgs e)
		{
			if (this.dataGridView1.Rows.Count == 0)
			{
				string message = "您没有检索选中要下载的记录";
				MessageBox.Show(message);
			}
			else
			{
				// If rows exist but none are selected, the handler does nothing and shows no
				// message.
				if (this.dataGridView1.SelectedRows.Count > 0)
				{
					// The list is cleared so pairs from an earlier click are not exported again.
					this.bmh_kmcjb.Clear();
					foreach (DataGridViewRow dataGridViewRow in this.dataGridView1.SelectedRows)
					{
						dataGridViewRow.Cells[2].Value.ToString();
						// Cell 0 holds bmh and cell 1 holds ksh. The pair is joined with a comma
						// and split back apart in the loop, so a comma inside bmh would shift the
						// fields.
						string ksh = dataGridViewRow.Cells[1].Value.ToString();
						string bmh = dataGridViewRow.Cells[0].Value.ToString();
						string entry = string.Format("{0},{1}", bmh, ksh);
						this.bmh_kmcjb.Add(entry);
					}
					string subjectCode = getpara.scurkmdm;
					string targetDir = "";
					string fullImageRoot = "";
					FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
					// Cancelling the folder dialog returns before bscanning is set and before
					// anything is copied.
					bool dialogOk = folderBrowserDialog.ShowDialog() == DialogResult.OK;
					if(dialogOk)
					{
						targetDir = folderBrowserDialog.SelectedPath;
						fullImageRoot = targetDir;
					}
					else
					{
						return;
					}
					this.bscanning = true;
					// The returned count limits how many zgtofimg entries are read. Each entry is
					// a comma list whose first item is the cut-image name and whose remaining
					// items are piece suffixes.
					int cutCount = this.getzgtxx(getpara.scurkmdm);
					int total = this.bmh_kmcjb.Count;
					if (total == 0)
					{
						return;
					}
					// The bar runs from 0 to the record count. PerformStep is called at the start
					// of each iteration, so the bar is full as soon as the last record begins.
					this.progressBar1.Maximum = total;
					this.progressBar1.Minimum = 0;
					this.progressBar1.Value = 0;
					this.progressBar1.Step = 1;
					int errorCount = 0;
					int okCount = 0;
					int failCount = 0;
					string okList = "(";
					string failList = "(";
					for (int i = 0; i < total; i++)
					{
						// errorCount is reset for each record and shared by the full-page and cut
						// steps. One missing full page therefore also blocks every join for that
						// record.
						errorCount = 0;
						this.progressBar1.PerformStep();
						string curBmh = this.bmh_kmcjb[i].ToString().Split(',')[0];
						string curKsh = this.bmh_kmcjb[i].ToString().Split(',')[1];
						if (getpara.ibzxk == 1)
						{
							// Mode 1 copies getpara.icurtxsl pages. Page j goes to
							// "<root>\整图\<subject>\<first 6 of ksh>\<ksh>_NN.jpg", with NN being
							// j+1 padded to two digits: page index 0 gives "_01". ksh must be at
							// least 6 characters, or Substring throws.
							for (int j = 0; j < getpara.icurtxsl; j++)
							{
								string relPath = string.Format("{0}\\{1}\\{2}\\{3}\\{4}_full_{5}.jpg", getpara.sslid, getpara.scurksdm, subjectCode, curBmh, curBmh, j + 1);
								this.surl = string.Format("{0}\\{1}", Listener.gdir, relPath);
								string pageNo = string.Format("{0:d2}", j + 1);
								string destFile = string.Format("{0}\\整图\\{1}\\{2}\\{3}_{4}.jpg", fullImageRoot, subjectCode, curKsh.Substring(0, 6), curKsh, pageNo);
								string[] pathParts = destFile.Split('\\');
								string dirPath = "";
								// Every ancestor directory prefix of the destination, such as
								// "D:\", then "D:\out\", and so on down to the file's parent
								// folder, is passed to checkNewTemp outermost first. The file name
								// part itself is excluded.
								for (int k = 0; k < pathParts.Length - 1; k++)
								{
									dirPath = "";
									for (int l = 0; l < k + 1; l++)
									{
										dirPath = dirPath + pathParts[l] + "\\";
									}
									getpara.checkNewTemp(dirPath);
								}
								if (!File.Exists(this.surl))
								{
									errorCount++;
									string logText = string.Format("file exists err:{0}", this.surl);
									new Log(Application.StartupPath + "\\log\\亳州学考" + Log.logfilename + DateTime.Now.Date.ToString("yyyyMMdd") + "log.txt").log(logText);
								}
								else
								{
									try
									{
										// Copy overwrites any existing destination file, so a
										// rerun replaces earlier exports.
										File.Copy(this.surl, destFile, true);
									}
									catch
									{
										errorCount++;
										string logText = string.Format("copy err:{0},{1}", this.surl, destFile);
										new Log(Application.StartupPath + "\\log\\亳州学考" + Log.logfilename + DateTime.Now.Date.ToString("yyyyMMdd") + "log.txt").log(logText);
									}
								}
								// The destination is checked again after the copy, so a failed
								// copy of an existing source counts twice.
								if (!File.Exists(destFile))
								{
									errorCount++;
								}
							}
							// Cut images go to "<root>\切分图\<subject>\<cutName>\<ksh 0-3>\<ksh
							// 3-6>\<ksh>_<cutName>.jpg". Format slot {2} is reused for the cutName
							// in the file name.
							for (int m = 0; m < cutCount; m++)
							{
								string[] cutParts = this.zgtofimg[m].Split(',');
								string cutName = cutParts[0];
								int pieceCount = cutParts.Count() - 1;
								string cutFile = string.Format("{0}\\切分图\\{1}\\{2}\\{3}\\{4}\\{5}_{2}.jpg", targetDir, subjectCode, cutName, curKsh.Substring(0, 3), curKsh.Substring(3, 3), curKsh);
								string[] cutPathParts = cutFile.Split('\\');
								string cutDir = "";
								for (int n = 0; n < cutPathParts.Length - 1; n++)
								{
									cutDir = "";
									for (int q = 0; q < n + 1; q++)
									{
										cutDir = cutDir + cutPathParts[q] + "\\";
									}
									getpara.checkNewTemp(cutDir);
								}
								// The first piece is copied as the base file. For the entry
								// "A1,p1,p2,p3", pieceCount is 3: p1 is copied here and p2 and p3
								// are joined below. An entry with only a name still prepares the
								// directories but copies nothing.
								if (pieceCount > 0)
								{
									string pieceName = cutParts[1];
									string pieceRel = string.Format("{0}\\{1}\\{2}\\{3}\\{4}_{5}.jpg", getpara.sslid, getpara.scurksdm, getpara.scurkmdm, curBmh, curBmh, pieceName);
									this.surl = string.Format("{0}/{1}", Listener.gdir, pieceRel);
									if (!File.Exists(this.surl))
									{
										errorCount++;
										string logText = string.Format("file exists err:{0}", this.surl);
										new Log(Application.StartupPath + "\\log\\亳州学考" + Log.logfilename + DateTime.Now.Date.ToString("yyyyMMdd") + "log.txt").log(logText);
									}
									else
									{
										try
										{
											File.Copy(this.surl, cutFile, true);
										}
										catch
										{
											errorCount++;
											string logText = string.Format("copy err:{0},{1}", this.surl, cutFile);
											new Log(Application.StartupPath + "\\log\\亳州学考" + Log.logfilename + DateTime.Now.Date.ToString("yyyyMMdd") + "log.txt").log(logText);
										}
									}
									if (!File.Exists(cutFile))
									{
										errorCount++;
									}
								}
								if (pieceCount > 1)
								{
									// p starts at 1 because piece index 0 was the copied base.
									// cutParts[p + 1] skips the name item.
									for (int p = 1; p < pieceCount; p++)
									{
										string pieceName = cutParts[p + 1];
										string pieceRel = string.Format("{0}\\{1}\\{2}\\{3}\\{4}_{5}.jpg", getpara.sslid, getpara.scurksdm, getpara.scurkmdm, curBmh, curBmh, pieceName);
										this.surl = string.Format("{0}/{1}", Listener.gdir, pieceRel);
										if (!File.Exists(cutFile))
										{
											errorCount++;
											string logText = string.Format("file exists err:{0}", cutFile);
											new Log(Application.StartupPath + "\\log\\亳州学考" + Log.logfilename + DateTime.Now.Date.ToString("yyyyMMdd") + "log.txt").log(logText);
										}
										if (!File.Exists(this.surl))
										{
											errorCount++;
											string logText = string.Format("file exists err:{0}", this.surl);
											new Log(Application.StartupPath + "\\log\\亳州学考" + Log.logfilename + DateTime.Now.Date.ToString("yyyyMMdd") + "log.txt").log(logText);
										}
										// A join runs only while the record has no errors so far.
										// This includes errors from earlier pages, pieces or cut
										// images of the same record.
										if (errorCount == 0)
										{
											int joinResult = -1;
											try
											{
												// The output path equals the first input, so each
												// successful join grows cutFile in place by one
												// piece. A negative return is treated as failure in
												// the same way as an exception.
												joinResult = LoadDll.JpgJoinJpg(cutFile, this.surl, cutFile);
											}
											catch
											{
												errorCount++;
												string logText = string.Format("JpgJoinJpg err:{0},{1}", cutFile, this.surl);
												new Log(Application.StartupPath + "\\log\\亳州学考" + Log.logfilename + DateTime.Now.Date.ToString("yyyyMMdd") + "log.txt").log(logText);
											}
											if (joinResult < 0)
											{
												errorCount++;
												string logText = string.Format("JpgJoinJpg err:{0},{1}", cutFile, this.surl);
												new Log(Application.StartupPath + "\\log\\亳州学考" + Log.logfilename + DateTime.Now.Date.ToString("yyyyMMdd") + "log.txt").log(logText);
											}
										}
									}
								}
							}
						}
						else if (getpara.ibzxk == 2)
						{
							// Mode 2 skips full pages and keys cut images by bmh. The folders use
							// bmh characters 0-4 and 4-7, so bmh must be at least 7 characters
							// long.
							for (int m = 0; m < cutCount; m++)
							{
								string[] cutParts = this.zgtofimg[m].Split(',');
								string cutName = cutParts[0];
								int pieceCount = cutParts.Count() - 1;
								string cutFile = string.Format("{0}\\切分图\\{1}\\{2}\\{3}\\{4}\\{5}_{2}.jpg", targetDir, subjectCode, cutName, curBmh.Substring(0, 4), curBmh.Substring(4, 3), curBmh);
								string[] cutPathParts = cutFile.Split('\\');
								string cutDir = "";
								for (int n = 0; n < cutPathParts.Length - 1; n++)
								{
									cutDir = "";
									for (int q = 0; q < n + 1; q++)
									{
										cutDir = cutDir + cutPathParts[q] + "\\";
									}
									getpara.checkNewTemp(cutDir);
								}
								if (pieceCount > 0)
								{
									string pieceName = cutParts[1];
									string pieceRel = string.Format("{0}\\{1}\\{2}\\{3}\\{4}_{5}.jpg", getpara.sslid, getpara.scurksdm, getpara.scurkmdm, curBmh, curBmh, pieceName);
									this.surl = string.Format("{0}/{1}", Listener.gdir, pieceRel);
									if (!File.Exists(this.surl))
									{
										errorCount++;
										string logText = string.Format("file exists err:{0}", this.surl);
										new Log(Application.StartupPath + "\\log\\亳州学考" + Log.logfilename + DateTime.Now.Date.ToString("yyyyMMdd") + "log.txt").log(logText);
									}
									else
									{
										try
										{
											File.Copy(this.surl, cutFile, true);
										}
										catch
										{
											errorCount++;
											string logText = string.Format("copy err:{0},{1}", this.surl, cutFile);
											new Log(Application.StartupPath + "\\log\\亳州学考" + Log.logfilename + DateTime.Now.Date.ToString("yyyyMMdd") + "log.txt").log(logText);
										}
									}
									if (!File.Exists(cutFile))
									{
										errorCount++;
									}
								}
								if (pieceCount > 1)
								{
									for (int p = 1; p < pieceCount; p++)
									{
										string pieceName = cutParts[p + 1];
										string pieceRel = string.Format("{0}\\{1}\\{2}\\{3}\\{4}_{5}.jpg", getpara.sslid, getpara.scurksdm, getpara.scurkmdm, curBmh, curBmh, pieceName);
										this.surl = string.Format("{0}/{1}", Listener.gdir, pieceRel);
										if (!File.Exists(cutFile))
										{
											errorCount++;
											string logText = string.Format("file exists err:{0}", cutFile);
											new Log(Application.StartupPath + "\\log\\亳州学考" + Log.logfilename + DateTime.Now.Date.ToString("yyyyMMdd") + "log.txt").log(logText);
										}
										if (!File.Exists(this.surl))
										{
											errorCount++;
											string logText = string.Format("file exists err:{0}", this.surl);
											new Log(Application.StartupPath + "\\log\\亳州学考" + Log.logfilename + DateTime.Now.Date.ToString("yyyyMMdd") + "log.txt").log(logText);
										}
										if (errorCount == 0)
										{
											int joinResult = -1;
											try
											{
												joinResult = LoadDll.JpgJoinJpg(cutFile, this.surl, cutFile);
											}
											catch
											{
												errorCount++;
												string logText = string.Format("JpgJoinJpg err0:{0},{1}", cutFile, this.surl);
												new Log(Application.StartupPath + "\\log\\亳州学考" + Log.logfilename + DateTime.Now.Date.ToString("yyyyMMdd") + "log.txt").log(logText);
											}
											if (joinResult < 0)
											{
												errorCount++;
												string logText = string.Format("JpgJoinJpg err1:{0},{1}", cutFile, this.surl);
												new Log(Application.StartupPath + "\\log\\亳州学考" + Log.logfilename + DateTime.Now.Date.ToString("yyyyMMdd") + "log.txt").log(logText);
											}
										}
									}
								}
							}
						}
						// Each record lands in exactly one list. Single quotes in ksh are doubled
						// so the value stays a valid SQL string literal.
						if (errorCount == 0)
						{
							okCount++;
							okList = string.Format("{0}'{1}',", okList, curKsh.Replace("'", "''"));
						}
						else
						{
							failCount++;
							failList = string.Format("{0}'{1}',", failList, curKsh.Replace("'", "''"));
						}
					}
					// okList and failList start as "(" and gain "'ksh'," per record.
					List<string> sqls = new List<string>();
					string sql = "";
					sqls.Clear();
					if (okCount > 0)
					{
						// For two successes the list is "('a','b',". Dropping the final comma and
						// appending ")" gives "('a','b')". This is only done when the count is
						// above zero, so a trailing comma is always present.
						okList = string.Format("{0})", okList.Substring(0, okList.Length - 1));
						// Successful records get DZDABZ '1' and failed ones get '5' (next
						// statement). Both target the t_<exam>_<subject>_kmcjb table of the
						// current context.
						sql = string.Format("update {0}.t_{1}_{2}_kmcjb set DZDABZ = '1' where  ksh in {3}", getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, okList);
						sqls.Add(sql);
					}
					if (failCount > 0)
					{
						failList = string.Format("{0})", failList.Substring(0, failList.Length - 1));
						sql = string.Format("update {0}.t_{1}_{2}_kmcjb set DZDABZ = '5' where  ksh in {3}", getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, failList);
						sqls.Add(sql);
					}
					if (sqls.Count > 0)
					{
						// Both statements are sent in a single runupdatesqls call, and only when
						// at least one record was processed.
						this.runupdatesqls(sqls);
					}
					return;
				}
			}
		}
	}
}

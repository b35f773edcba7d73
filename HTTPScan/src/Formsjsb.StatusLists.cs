/*
 * Fills the form's candidate grids from a remote SQL web service and draws score text onto
 * downloaded answer-sheet images. Each query method builds a SELECT against per-exam tables named
 * from getpara fields. It posts the SQL as a form body through the shared webClient,
 * DES-encrypting it when enabled, then parses the JSON reply and writes one grid row per result.
 * The download handler walks the selected rows of dataGridView2, relying on column 3 holding the
 * bool those query methods wrote, and fetches two page images per row, drawing entries of zgtstfs
 * at positions taken from zgtstwz. All methods overwrite shared form-level fields such as smysql,
 * surl, JO and resultarr on every call, so each result is consumed before the next request starts.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Text;

namespace HTTPScan
{
    public partial class Formsjsb : Form
    {
        /// <summary>
        /// Exports two annotated page images for each selected, flagged row into a folder the user
        /// picks, naming them from the cell 0 value plus _1.jpg and _2.jpg.
        /// </summary>
        private void 下载阅卷轨迹ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // With an empty grid nothing runs, not even the helper calls below, so a query method
            // must have filled the grid first.
            if (dataGridView2.Rows.Count == 0)
            {
                return;
            }
            // getzgtxx and getzgtwz run once per click, before any row is processed; getzgtfs runs
            // per row inside the loop, and the drawing code then reads zgtstfs and zgtstwz.
            getzgtxx();
            getzgtwz();
            // Without a selection the handler ends silently and no folder dialog appears.
            if (dataGridView2.SelectedRows.Count > 0)
            {
                string spath;
                FolderBrowserDialog dialog0 = new FolderBrowserDialog();
                // Cancelling the folder dialog ends the handler before the progress bar is
                // touched.
                if (dialog0.ShowDialog() == DialogResult.OK)
                {
                    spath = dialog0.SelectedPath;
                }
                else
                {
                    return;
                }

                // The bar counts selected rows, and PerformStep runs before the skip test, so
                // skipped rows still advance it and it always ends at Maximum.
                progressBar1.Maximum = dataGridView2.SelectedRows.Count;
                progressBar1.Minimum = 0;
                progressBar1.Value = 0;
                progressBar1.Step = 1;
                string sksh, sname, sstzt, ssmzt, simgurl;
                string sfilename1, sfilename2, sfilename3, srSavePath;
                Bitmap originalImage, rotatedImage, sourceBitmap;
                Graphics sourceGraphics, G;
                Font font;
                Brush redBrush;
                string content;
                int fontx;
                string fonttmp;
                string[] strtmpArr;
                string stmpjg;
                int fontx1, fonty1;
                Bitmap originalImage1, rotatedImage1, sourceBitmap1;
                Graphics sourceGraphics1, G1;
                Font font1;
                Brush redBrush1;
                string content1;
                int fontx2;
                string fonttmp1;
                string[] strtmpArr1;
                string stmpjg1;
                int fontx3, fonty2;
                foreach (DataGridViewRow dr in dataGridView2.SelectedRows)
                {
                    progressBar1.PerformStep();
                    // DoEvents lets the bar repaint between the blocking downloads, but it also
                    // lets other UI events run in the middle of the loop.
                    Application.DoEvents();
                    // Cell 0 names the output files and cell 2 forms the server path; a null cell
                    // value throws here and ends the export.
                    sksh = dr.Cells[0].Value.ToString();
                    sname = dr.Cells[2].Value.ToString();
                    ssmzt = dr.Cells[3].Value.ToString(); 
                    // Column 3 holds a bool set by the query methods, whose ToString gives "True"
                    // or "False". Example: a row loaded with SMZT "0" holds false and is skipped.
                    if (ssmzt != "True")
                    {
                        continue;
                    }
                    // Called with the cell 2 value for every exported row, so zgtstfs matches this
                    // row when the pages are drawn below.
                    getzgtfs(sname);

                    // Both pages download into this one temp file, so each download overwrites the
                    // previous one; the separator replacement makes the path valid on the running
                    // platform.
                    srSavePath = (Application.StartupPath + "\\tmpimg\\FontMark.jpg").Replace('\\', System.IO.Path.DirectorySeparatorChar);
                    sfilename1 = (spath + "\\" + sksh + "_1.jpg").Replace('\\', System.IO.Path.DirectorySeparatorChar);
                    sfilename2 = spath + "\\" + sksh + "_mark_1.jpg";
                    
                    
                    // The server-relative path is sslid, scurksdm, scurkmdm, then the cell 2 value
                    // used as both folder and file stem with suffix _full_1.jpg; it is appended to
                    // txfwqdz after a slash.
                    sstzt = string.Format("{0}\\{1}\\{2}\\{3}\\{4}_full_1.jpg", getpara.sslid, getpara.scurksdm, getpara.scurkmdm, sname, sname);
                    surl = string.Format("{0}/{1}", getpara.txfwqdz, sstzt);
                    downloadfile(surl, srSavePath);

                    // A Bitmap built from a path keeps that file open until disposed, which is why
                    // originalImage is disposed after saving, before the next download reuses
                    // srSavePath.
                    originalImage = new Bitmap(srSavePath);
                    // The clone into 24bppRgb is a separate drawable copy, since GDI+ cannot
                    // create a Graphics on indexed formats, and the drawing never touches
                    // originalImage.
                    sourceBitmap = originalImage.Clone(new Rectangle(0, 0, originalImage.Width, originalImage.Height), PixelFormat.Format24bppRgb);
                    if (indexedPixelFormats.Contains(sourceBitmap.PixelFormat))
                    {
                        rotatedImage = new Bitmap(sourceBitmap.Width, sourceBitmap.Height);
                        sourceGraphics = Graphics.FromImage(rotatedImage);
                        try
                        {
                            sourceGraphics.DrawImage(sourceBitmap, 0, 0);
                        }
                        finally
                        {
                            sourceGraphics.Dispose();
                        }
                    }

                    G = Graphics.FromImage(sourceBitmap);
                    try
                    {
                        G.DrawImage(sourceBitmap, 0, 0, sourceBitmap.Width, sourceBitmap.Height);
                        // Font, brush and Graphics are each released in their own finally,
                        // innermost first, so a failed draw or parse still frees the GDI objects.
                        font = new Font("宋体", 24);
                        try
                        {
                            redBrush = new SolidBrush(Color.Red);
                            try
                            {

                                // Page one starts with the first three zgtstfs entries joined
                                // without separators at the fixed point (120, 40); fewer than
                                // three entries throws here.
                                content = zgtstfs[0].ToString() + zgtstfs[1].ToString() + zgtstfs[2].ToString();
                                G.DrawString(content, font, redBrush, 120, 40);
                                // Entries from index 3 onward pair with zgtstwz shifted back by
                                // three, so zgtstwz must hold at least Count minus 3 items.
                                for (int j = 3; j < zgtstfs.Count; j++)
                                {
                                    fonttmp = zgtstwz[j - 3].ToString();
                                    // Each position string has the form page:x;y. Example:
                                    // "1:300;450" gives page "1", x 300 and y 450, and zgtstfs[j]
                                    // is drawn there on page one only.
                                    strtmpArr = fonttmp.Split(':');
                                    stmpjg = strtmpArr[0];
                                    // Convert.ToInt32 throws on a non-numeric coordinate, and a
                                    // string lacking the colon or semicolon throws on the array
                                    // index, ending the whole export.
                                    fontx = Convert.ToInt32(strtmpArr[1].Split(';')[0]);
                                    fonty1 = Convert.ToInt32(strtmpArr[1].Split(';')[1]);
                                    content = zgtstfs[j].ToString();
                                    if (stmpjg == "1")
                                    {
                                        G.DrawString(content, font, redBrush, fontx, fonty1);
                                    }
                                }

                            }
                            finally
                            {
                                redBrush.Dispose();
                            }
                        }
                        finally
                        {
                            font.Dispose();
                        }
                    }
                    finally
                    {
                        G.Dispose();
                    }
                    
                    // Image.Save replaces any file of the same name already in the chosen folder.
                    sourceBitmap.Save(sfilename1, ImageFormat.Jpeg);
                    sourceBitmap.Dispose();
                    originalImage.Dispose();

                    // Page two reuses sfilename1, srSavePath and the same drawing variables, so
                    // page one must be saved and its bitmaps disposed first.
                    sfilename1 = (spath + "\\" + sksh + "_2.jpg").Replace('\\', System.IO.Path.DirectorySeparatorChar);

                    // Same path layout as page one, with suffix _full_2.jpg.
                    sstzt = string.Format("{0}\\{1}\\{2}\\{3}\\{4}_full_2.jpg", getpara.sslid, getpara.scurksdm, getpara.scurkmdm, sname, sname);
                    surl = string.Format("{0}/{1}", getpara.txfwqdz, sstzt);
                    downloadfile(surl, srSavePath);

                    originalImage = new Bitmap(srSavePath);
                    sourceBitmap = originalImage.Clone(new Rectangle(0, 0, originalImage.Width, originalImage.Height), PixelFormat.Format24bppRgb);
                    if (indexedPixelFormats.Contains(sourceBitmap.PixelFormat))
                    {
                        rotatedImage = new Bitmap(sourceBitmap.Width, sourceBitmap.Height);
                        sourceGraphics = Graphics.FromImage(rotatedImage);
                        try
                        {
                            sourceGraphics.DrawImage(sourceBitmap, 0, 0);
                        }
                        finally
                        {
                            sourceGraphics.Dispose();
                        }
                    }

                    G = Graphics.FromImage(sourceBitmap);
                    try
                    {
                        G.DrawImage(sourceBitmap, 0, 0, sourceBitmap.Width, sourceBitmap.Height);
                        font = new Font("宋体", 24);
                        try
                        {
                            redBrush = new SolidBrush(Color.Red);
                            try
                            {

                                // Page two gets no header text; only entries whose position tag is
                                // "2" are drawn, using the same three-place offset into zgtstwz.
                                content = "";
                                for (int j = 3; j < zgtstfs.Count; j++)
                                {
                                    fonttmp = zgtstwz[j - 3].ToString();
                                    strtmpArr = fonttmp.Split(':');
                                    stmpjg = strtmpArr[0];
                                    fontx = Convert.ToInt32(strtmpArr[1].Split(';')[0]);
                                    fonty1 = Convert.ToInt32(strtmpArr[1].Split(';')[1]);
                                    content = zgtstfs[j].ToString();
                                    if (stmpjg == "2")
                                    {
                                        G.DrawString(content, font, redBrush, fontx, fonty1);
                                    }
                                }

                            }
                            finally
                            {
                                redBrush.Dispose();
                            }
                        }
                        finally
                        {
                            font.Dispose();
                        }
                    }
                    finally
                    {
                        G.Dispose();
                    }

                    // An exception on any row propagates out of the handler, and the remaining
                    // selected rows are not exported.
                    sourceBitmap.Save(sfilename1, ImageFormat.Jpeg);
                    sourceBitmap.Dispose();
                    originalImage.Dispose();
                }

                // Shown once after the loop, even when every selected row was skipped.
                MessageBox.Show("下载结束！");
            }
        }
        /// <summary>
        /// Lists every candidate of the current exam and subject, ordered by kmcj descending, into
        /// the nine columns of dataGridView2.
        /// </summary>
        private void sykscx()
        {
            // Rows are cleared before the request, so a failed query leaves the grid empty rather
            // than showing stale rows.
            dataGridView2.Rows.Clear();
            // Item 0 of comboBox1 means all groups; items from 1 onward map to list entries offset
            // by one.
            if (comboBox1.SelectedIndex == 0)
            {
                // When scuruserzzdm is empty and zzdmofxq is non-empty, the query is restricted to
                // FormMain2.szzdmofxq, which is placed straight after "in" and so must already
                // carry its parentheses and quotes.
                if (getpara.scuruserzzdm == "" && getpara.zzdmofxq.Count > 0)
                {
                    smysql = string.Format("select * from {0}.t_{1}_{2}_kmcjb  where  zzdm in {3} order by kmcj DESC ", getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, FormMain2.szzdmofxq);
                }
                else
                {
                    smysql = string.Format("select * from {0}.t_{1}_{2}_kmcjb order by kmcj DESC ", getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm);
                }

            }
            else if (comboBox1.SelectedIndex > 0)
            {
                // Example: SelectedIndex 2 reads zzdm[1], or zzdmofxq[1] when the restricted list
                // applies, so the combo items must line up with whichever list is in use.
                string zzdmtmp = getpara.zzdm[comboBox1.SelectedIndex - 1];
                if (getpara.scuruserzzdm == "" && getpara.zzdmofxq.Count > 0)
                {
                    zzdmtmp = getpara.zzdmofxq[comboBox1.SelectedIndex - 1];
                }
                smysql = string.Format("select * from {0}.t_{1}_{2}_kmcjb where  zzdm = '{3}' order by kmcj DESC ", getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, zzdmtmp);
            }
            else
            {
                // With no selection (index -1) this returns after clearing the grid; the other
                // query methods have no such branch, so they need a selection before being called.
                return;
            }
            // Every query goes to the same select endpoint under strServerIp, with the account,
            // the token and the SQL text as form fields.
            surl = string.Format("{0}/CloudMarking/webService_select.do", getpara.strServerIp);
            spostString = string.Format("yhzh={0}&token={1}&sql={2}", getpara.strDbUser,getpara.stoken,smysql);
            // With encryption on, the SQL is replaced by the getpara.DES output and encryption=1
            // is added, overwriting the plain body built just above.
            if (getpara.bencryption)
            {
                smysql = getpara.DES(smysql, "YOUR_KEY");
                spostString = string.Format("yhzh={0}&token={1}&sql={2}&encryption=1", getpara.strDbUser, getpara.stoken, smysql);
            }


            bpostData = Encoding.UTF8.GetBytes(spostString);
            webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
            // UploadData blocks the UI thread until the server answers and throws WebException on
            // transport or HTTP errors.
            bresponseData = webClient.UploadData(surl, "POST", bpostData);
            //获取响应的字符串

            srcString = Encoding.UTF8.GetString(bresponseData);
            jsonStr = srcString;
            // The reply must be a JSON object carrying result, res and msg; res must be exactly
            // the string "True", otherwise msg is shown and the grid stays empty.
            JO = JsonConvert.DeserializeObject(jsonStr) as JObject;
            resultarr = (JArray)JO["result"];
            sres = (string)JO["res"];
            smsg = (string)JO["msg"];
            if (sres != "True")
            {
                MessageBox.Show(smsg);
                return;
            }
            // Columns: 0 KSH, 1 XM, 2 BMH, 3 SMZT as a bool, 4 the group name from getzzmc(ZZDM),
            // 5 BJ, 6 KC, 7 ZH, 8 KMCJ.
            for (int i = 0; i < resultarr.Count; i++)
            {
                JObject t1 = (JObject)resultarr[i];
                string sksh = t1["KSH"].ToString();
                string sxm = t1["XM"].ToString();
                string sbmh = t1["BMH"].ToString();
                string ssmzt = t1["SMZT"].ToString();
                int k = dataGridView2.Rows.Add();
                dataGridView2.Rows[k].Cells[0].Value = sksh;
                dataGridView2.Rows[k].Cells[1].Value = sxm;
                dataGridView2.Rows[k].Cells[2].Value = sbmh;
                // Only "1" becomes true; any other value, such as "0" or an empty string, becomes
                // false, and the download handler exports only the true rows.
                if (ssmzt == "1")
                {
                    dataGridView2.Rows[k].Cells[3].Value = true;
                }
                else
                {
                    dataGridView2.Rows[k].Cells[3].Value = false;
                }

                string szzdm = t1["ZZDM"].ToString();
                string sbjdm = t1["BJ"].ToString();
                string szzmc = getzzmc(szzdm);
                dataGridView2.Rows[k].Cells[4].Value = szzmc;
                dataGridView2.Rows[k].Cells[5].Value = sbjdm;
                string skc = t1["KC"].ToString();
                string szh = t1["ZH"].ToString();
                dataGridView2.Rows[k].Cells[6].Value = skc;
                dataGridView2.Rows[k].Cells[7].Value = szh;

                // KMCJ alone is optional: a missing key makes the indexer return null, ToString
                // throws, and the catch leaves the cell empty, whereas any other missing key
                // throws out of the method.
                string skmcj = "";
                try
                {
                    skmcj = t1["KMCJ"].ToString();
                }
                catch (Exception ex)
                { }
                dataGridView2.Rows[k].Cells[8].Value = skmcj;
            }
        }
        /// <summary>
        /// Same request and row mapping as sykscx, limited to rows with smzt '1' and omrzjbz
        /// greater than '0'.
        /// </summary>
        private void omrbj()
        {
            dataGridView2.Rows.Clear();
            if (comboBox1.SelectedIndex == 0)
            {
                if (getpara.scuruserzzdm == "" && getpara.zzdmofxq.Count > 0)
                {
                    smysql = string.Format("select * from {0}.t_{1}_{2}_kmcjb where smzt = '1' and omrzjbz > '0' and zzdm in {3} order by kmcj DESC ", getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, FormMain2.szzdmofxq);
                }
                else
                {
                    smysql = string.Format("select * from {0}.t_{1}_{2}_kmcjb where smzt = '1' and omrzjbz > '0' order by kmcj DESC ", getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm);
                }

            }
            else
            {
                // There is no -1 branch here, so comboBox1 must have a selection before this runs.
                string zzdmtmp = getpara.zzdm[comboBox1.SelectedIndex - 1];
                if (getpara.scuruserzzdm == "" && getpara.zzdmofxq.Count > 0)
                {
                    zzdmtmp = getpara.zzdmofxq[comboBox1.SelectedIndex - 1];
                }
                smysql = string.Format("select * from {0}.t_{1}_{2}_kmcjb where smzt = '1'  and omrzjbz > '0' and zzdm = '{3}' order by kmcj DESC ", getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, zzdmtmp);                      
            }
            // Sending, checking and parsing follow sykscx step for step and overwrite the same
            // form-level fields.
            surl = string.Format("{0}/CloudMarking/webService_select.do", getpara.strServerIp);
            spostString = string.Format("yhzh={0}&token={1}&sql={2}", getpara.strDbUser, getpara.stoken, smysql);
            if (getpara.bencryption)
            {
                smysql = getpara.DES(smysql, "YOUR_KEY");
                spostString = string.Format("yhzh={0}&token={1}&sql={2}&encryption=1", getpara.strDbUser, getpara.stoken, smysql);
            }

            bpostData = Encoding.UTF8.GetBytes(spostString);
            webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
            bresponseData = webClient.UploadData(surl, "POST", bpostData);
            //获取响应的字符串

            srcString = Encoding.UTF8.GetString(bresponseData);
            jsonStr = srcString;
            JO = JsonConvert.DeserializeObject(jsonStr) as JObject;
            resultarr = (JArray)JO["result"];
            sres = (string)JO["res"];
            smsg = (string)JO["msg"];
            if (sres != "True")
            {
                MessageBox.Show(smsg);
                return;
            }
            // Columns 0 to 8 are filled exactly as in sykscx, so the download handler's reads of
            // cells 0, 2 and 3 hold for these rows too.
            for (int i = 0; i < resultarr.Count; i++)
            {
                JObject t1 = (JObject)resultarr[i];
                string sksh = t1["KSH"].ToString();
                string sxm = t1["XM"].ToString();
                string sbmh = t1["BMH"].ToString();
                string ssmzt = t1["SMZT"].ToString();
                int k = dataGridView2.Rows.Add();
                dataGridView2.Rows[k].Cells[0].Value = sksh;
                dataGridView2.Rows[k].Cells[1].Value = sxm;
                dataGridView2.Rows[k].Cells[2].Value = sbmh;
                if (ssmzt == "1")
                {
                    dataGridView2.Rows[k].Cells[3].Value = true;
                }
                else
                {
                    dataGridView2.Rows[k].Cells[3].Value = false;
                }

                string szzdm = t1["ZZDM"].ToString();
                string sbjdm = t1["BJ"].ToString();
                string szzmc = getzzmc(szzdm);
                dataGridView2.Rows[k].Cells[4].Value = szzmc;
                dataGridView2.Rows[k].Cells[5].Value = sbjdm;
                string skc = t1["KC"].ToString();
                string szh = t1["ZH"].ToString();
                dataGridView2.Rows[k].Cells[6].Value = skc;
                dataGridView2.Rows[k].Cells[7].Value = szh;

                string skmcj = "";
                try
                {
                    skmcj = t1["KMCJ"].ToString();
                }
                catch (Exception ex)
                { }
                dataGridView2.Rows[k].Cells[8].Value = skmcj;
            }
        }
        /// <summary>
        /// Same as omrbj, but keeps only rows whose omrzjbz equals '3'.
        /// </summary>
        private void omrxg()
        {
            dataGridView2.Rows.Clear();
            if (comboBox1.SelectedIndex == 0)
            {
                
                    if (getpara.scuruserzzdm == "" && getpara.zzdmofxq.Count > 0)
                    {
                        smysql = string.Format("select * from {0}.t_{1}_{2}_kmcjb where smzt = '1' and omrzjbz = '3' and zzdm in {3} order by kmcj DESC ", getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, FormMain2.szzdmofxq);
                    }
                    else
                    {
                        smysql = string.Format("select * from {0}.t_{1}_{2}_kmcjb where smzt = '1' and omrzjbz = '3' order by kmcj DESC ", getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm);
                    }

            }
            else
            {
                // Same mapping as sykscx: combo item n reads entry n-1 of zzdm, or of zzdmofxq
                // when the restricted list applies.
                string zzdmtmp = getpara.zzdm[comboBox1.SelectedIndex - 1];
                if (getpara.scuruserzzdm == "" && getpara.zzdmofxq.Count > 0)
                {
                    zzdmtmp = getpara.zzdmofxq[comboBox1.SelectedIndex - 1];
                }
                smysql = string.Format("select * from {0}.t_{1}_{2}_kmcjb where smzt = '1'  and omrzjbz = '3' and zzdm = '{3}' order by kmcj DESC ", getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, zzdmtmp);
            }
            surl = string.Format("{0}/CloudMarking/webService_select.do", getpara.strServerIp);
            spostString = string.Format("yhzh={0}&token={1}&sql={2}", getpara.strDbUser, getpara.stoken, smysql);
            if (getpara.bencryption)
            {
                smysql = getpara.DES(smysql, "YOUR_KEY");
                spostString = string.Format("yhzh={0}&token={1}&sql={2}&encryption=1", getpara.strDbUser, getpara.stoken, smysql);
            }

            bpostData = Encoding.UTF8.GetBytes(spostString);
            webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
            bresponseData = webClient.UploadData(surl, "POST", bpostData);
            //获取响应的字符串

            srcString = Encoding.UTF8.GetString(bresponseData);
            jsonStr = srcString;
            JO = JsonConvert.DeserializeObject(jsonStr) as JObject;
            resultarr = (JArray)JO["result"];
            sres = (string)JO["res"];
            smsg = (string)JO["msg"];
            if (sres != "True")
            {
                MessageBox.Show(smsg);
                return;
            }
            // Grid filling matches sykscx column for column, including the optional KMCJ cell.
            for (int i = 0; i < resultarr.Count; i++)
            {
                JObject t1 = (JObject)resultarr[i];
                string sksh = t1["KSH"].ToString();
                string sxm = t1["XM"].ToString();
                string sbmh = t1["BMH"].ToString();
                string ssmzt = t1["SMZT"].ToString();
                int k = dataGridView2.Rows.Add();
                dataGridView2.Rows[k].Cells[0].Value = sksh;
                dataGridView2.Rows[k].Cells[1].Value = sxm;
                dataGridView2.Rows[k].Cells[2].Value = sbmh;
                if (ssmzt == "1")
                {
                    dataGridView2.Rows[k].Cells[3].Value = true;
                }
                else
                {
                    dataGridView2.Rows[k].Cells[3].Value = false;
                }

                string szzdm = t1["ZZDM"].ToString();
                string sbjdm = t1["BJ"].ToString();
                string szzmc = getzzmc(szzdm);
                dataGridView2.Rows[k].Cells[4].Value = szzmc;
                dataGridView2.Rows[k].Cells[5].Value = sbjdm;
                string skc = t1["KC"].ToString();
                string szh = t1["ZH"].ToString();
                dataGridView2.Rows[k].Cells[6].Value = skc;
                dataGridView2.Rows[k].Cells[7].Value = szh;

                string skmcj = "";
                try
                {
                    skmcj = t1["KMCJ"].ToString();
                }
                catch (Exception ex)
                { }
                dataGridView2.Rows[k].Cells[8].Value = skmcj;
            }
        }
        /// <summary>
        /// Lists per-question marks by joining kmcjb and pyrw on ksh and zgtxxb on stbh, filling
        /// the six columns of dataGridView3.
        /// </summary>
        private void pysj()
        {
            dataGridView3.Rows.Clear();
            if (comboBox1.SelectedIndex == 0)
            {
                // The all-groups branch has no zzdmofxq restriction, unlike the other query
                // methods; zgtxxb is named by scurksdm alone, so c.kmdm narrows it to the current
                // subject.
                smysql = string.Format("SELECT a.KSH,a.XM,b.STBH,c.STMC,b.PYCJ_1,b.PYCJ_2 from {0}.t_{1}_{2}_kmcjb a,{0}.t_{1}_{2}_pyrw b,{0}.t_{1}_zgtxxb c where a.ksh = b.ksh and c.stbh = b.stbh and c.kmdm = '{2}' order by a.ksh,b.stbh ", getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm);
            }
            else
            {
                string zzdmtmp = getpara.zzdm[comboBox1.SelectedIndex - 1];
                if (getpara.scuruserzzdm == "" && getpara.zzdmofxq.Count > 0)
                {
                    zzdmtmp = getpara.zzdmofxq[comboBox1.SelectedIndex - 1];
                }
                // The group filter applies to a.zzdm, and ordering by ksh then stbh keeps each
                // candidate's question rows adjacent.
                smysql = string.Format("SELECT a.KSH,a.XM,b.STBH,c.STMC,b.PYCJ_1,b.PYCJ_2 from {0}.t_{1}_{2}_kmcjb a,{0}.t_{1}_{2}_pyrw b,{0}.t_{1}_zgtxxb c where a.ksh = b.ksh and c.stbh = b.stbh and c.kmdm = '{2}' and a.zzdm = '{3}' order by a.ksh,b.stbh ", getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, zzdmtmp);
            }
            surl = string.Format("{0}/CloudMarking/webService_select.do", getpara.strServerIp);
            spostString = string.Format("yhzh={0}&token={1}&sql={2}", getpara.strDbUser, getpara.stoken, smysql);
            if (getpara.bencryption)
            {
                smysql = getpara.DES(smysql, "YOUR_KEY");
                spostString = string.Format("yhzh={0}&token={1}&sql={2}&encryption=1", getpara.strDbUser, getpara.stoken, smysql);
            }

            bpostData = Encoding.UTF8.GetBytes(spostString);
            webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
            bresponseData = webClient.UploadData(surl, "POST", bpostData);
            //获取响应的字符串

            srcString = Encoding.UTF8.GetString(bresponseData);
            jsonStr = srcString;
            JO = JsonConvert.DeserializeObject(jsonStr) as JObject;
            resultarr = (JArray)JO["result"];
            sres = (string)JO["res"];
            smsg = (string)JO["msg"];
            // On failure msg is shown and dataGridView3 stays cleared.
            if (sres != "True")
            {
                MessageBox.Show(smsg);
                return;
            }
            // Each result becomes one row of KSH, XM, STBH, STMC, PYCJ_1 and PYCJ_2; none of these
            // is guarded like KMCJ, so a key absent from the object throws.
            for (int i = 0; i < resultarr.Count; i++)
            {
                JObject t1 = (JObject)resultarr[i];
                string ksh = t1["KSH"].ToString();
                string name = t1["XM"].ToString();
                string stbh = t1["STBH"].ToString();
                string stmc = t1["STMC"].ToString();
                string pycj_1 = t1["PYCJ_1"].ToString();
                string pycj_2 = t1["PYCJ_2"].ToString();
                int k = dataGridView3.Rows.Add();
                dataGridView3.Rows[k].Cells[0].Value = ksh;
                dataGridView3.Rows[k].Cells[1].Value = name;
                dataGridView3.Rows[k].Cells[2].Value = stbh;
                dataGridView3.Rows[k].Cells[3].Value = stmc;
                dataGridView3.Rows[k].Cells[4].Value = pycj_1;
                dataGridView3.Rows[k].Cells[5].Value = pycj_2;
            }
        }
        /// <summary>
        /// Same as sykscx, with rows limited to smzt '1' and qfbz not equal to '1'.
        /// </summary>
        private void wqf()
        {
            dataGridView2.Rows.Clear();
            if (comboBox1.SelectedIndex == 0)
            {

                    if (getpara.scuruserzzdm == "" && getpara.zzdmofxq.Count > 0)
                    {
                        // In SQL, qfbz != '1' is not true for NULL, so rows with a NULL qfbz are
                        // left out along with those equal to '1'.
                        smysql = string.Format("select * from {0}.t_{1}_{2}_kmcjb where smzt = '1' and qfbz != '1' and zzdm in {3} order by kmcj DESC ", getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, FormMain2.szzdmofxq);
                    }
                    else
                    {
                        smysql = string.Format("select * from {0}.t_{1}_{2}_kmcjb where smzt = '1' and qfbz != '1' order by kmcj DESC ", getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm);
                    }

            }
            else
            {
                // Same combo-to-list mapping and selection precondition as omrbj.
                string zzdmtmp = getpara.zzdm[comboBox1.SelectedIndex - 1];
                if (getpara.scuruserzzdm == "" && getpara.zzdmofxq.Count > 0)
                {
                    zzdmtmp = getpara.zzdmofxq[comboBox1.SelectedIndex - 1];
                }
                smysql = string.Format("select * from {0}.t_{1}_{2}_kmcjb where smzt = '1'  and  qfbz != '1' and zzdm = '{3}' order by kmcj DESC ", getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, zzdmtmp);
            }
            surl = string.Format("{0}/CloudMarking/webService_select.do", getpara.strServerIp);
            spostString = string.Format("yhzh={0}&token={1}&sql={2}", getpara.strDbUser, getpara.stoken, smysql);
            if (getpara.bencryption)
            {
                smysql = getpara.DES(smysql, "YOUR_KEY");
                spostString = string.Format("yhzh={0}&token={1}&sql={2}&encryption=1", getpara.strDbUser, getpara.stoken, smysql);
            }

            bpostData = Encoding.UTF8.GetBytes(spostString);
            webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
            bresponseData = webClient.UploadData(surl, "POST", bpostData);
            //获取响应的字符串

            srcString = Encoding.UTF8.GetString(bresponseData);
            jsonStr = srcString;
            JO = JsonConvert.DeserializeObject(jsonStr) as JObject;
            resultarr = (JArray)JO["result"];
            sres = (string)JO["res"];
            smsg = (string)JO["msg"];
            // Failure handling matches the other queries: msg is shown and the grid is left empty.
            if (sres != "True")
            {
                MessageBox.Show(smsg);
                return;
            }
            for (int i = 0; i < resultarr.Count; i++)
            {
                JObject t1 = (JObject)resultarr[i];
                string sksh = t1["KSH"].ToString();
                string sxm = t1["XM"].ToString();
                string sbmh = t1["BMH"].ToString();
                string ssmzt = t1["SMZT"].ToString();
                int k = dataGridView2.Rows.Add();
                dataGridView2.Rows[k].Cells[0].Value = sksh;
                dataGridView2.Rows[k].Cells[1].Value = sxm;
                dataGridView2.Rows[k].Cells[2].Value = sbmh;
                if (ssmzt == "1")
                {
                    dataGridView2.Rows[k].Cells[3].Value = true;
                }
                else
                {
                    dataGridView2.Rows[k].Cells[3].Value = false;
                }

                string szzdm = t1["ZZDM"].ToString();
                string sbjdm = t1["BJ"].ToString();
                string szzmc = getzzmc(szzdm);
                dataGridView2.Rows[k].Cells[4].Value = szzmc;
                dataGridView2.Rows[k].Cells[5].Value = sbjdm;
                string skc = t1["KC"].ToString();
                string szh = t1["ZH"].ToString();
                dataGridView2.Rows[k].Cells[6].Value = skc;
                dataGridView2.Rows[k].Cells[7].Value = szh;

                // KMCJ is again the only field whose absence leaves an empty cell instead of
                // throwing.
                string skmcj = "";
                try
                {
                    skmcj = t1["KMCJ"].ToString();
                }
                catch (Exception ex)
                { }
                dataGridView2.Rows[k].Cells[8].Value = skmcj;
            }
        }
    }
}

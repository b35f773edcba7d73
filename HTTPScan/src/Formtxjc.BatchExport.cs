/*
 * Exports the current subject's scanned answer images to a folder the user picks, and lists the
 * students still waiting for export. button24_Click fetches batches into bmh_kmcjb (passing 600
 * each time) until a batch comes back empty. For each student it copies the full-page images and
 * builds one cut image per region from the zgtofimg piece lists. It then sends SQL updates that
 * set each student's DZDABZ flag to '1' if there were no errors, or '5' if there was any error.
 * button25_Click asks the server for scanned rows whose DZDABZ is still '0' and fills
 * dataGridView1 with them, so rows already flagged by the export are left out. Both handlers share
 * form fields such as surl and bscanning, and both read the getpara settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace HTTPScan
{
    public partial class Formtxjc : Form
    {
        /// <summary>
        /// Runs the batch export. Once a folder is chosen, it loops over batches until
        /// getbmhkshfromkmcjb returns 0, and counts each student's errors in ierr to decide which
        /// DZDABZ update that student's ksh joins.
        /// </summary>
        private void button24_Click(object sender, EventArgs e)
        {
            // sksdm holds the current subject code (getpara.scurkmdm), which is used as a folder
            // level in both output trees.
            string sksdm = getpara.scurkmdm;
            string rdir = "";
            string sdir = "";
            FolderBrowserDialog tfolderBrowserDialog = new FolderBrowserDialog();
            // Cancelling the folder dialog returns before any file or flag is touched.
            if (tfolderBrowserDialog.ShowDialog() == DialogResult.OK)
            {
                rdir = tfolderBrowserDialog.SelectedPath;
                sdir = rdir;
            }
            else
            {
                return;
            }
            bscanning = true;

            // izgtxsl is used as the number of zgtofimg entries read for each student; it is
            // computed once, before the batch loop.
            int izgtxsl = getzgtxx(getpara.scurkmdm);

            // The only exit is the return when a batch is empty; each pass processes whatever
            // bmh_kmcjb now holds and then writes that batch's flags.
            while (true)
            {
                // irecorder is the number of bmh_kmcjb entries read in this pass; the same
                // argument 600 is passed on every call.
                int irecorder = getbmhkshfromkmcjb(600);
                if (irecorder == 0)
                {
                    return;
                }

                // The progress bar is reset for each batch and steps once per student.
                progressBar1.Maximum = irecorder;
                progressBar1.Minimum = 0;
                progressBar1.Value = 0;
                progressBar1.Step = 1;

                int ierr = 0;
                int isum1 = 0;
                int isum2 = 0;

                // sksh1 and sksh2 collect quoted ksh values for the success and failure IN lists;
                // both start with the opening parenthesis.
                string sksh1 = "(";
                string sksh2 = "(";
                for (int i = 0; i < irecorder; i++)
                {
                    // ierr is reset for each student: any missing source, failed copy or failed
                    // join for this student sends its ksh to the failure list.
                    ierr = 0;
                    progressBar1.PerformStep();
                    // Each bmh_kmcjb entry is read as "bmh,ksh"; an entry without a comma throws
                    // when index 1 is read.
                    string sbmh = bmh_kmcjb[i].ToString().Split(',')[0];
                    string sksh = bmh_kmcjb[i].ToString().Split(',')[1];
                    string sname = "";
                    // ibzxk selects the layout. With 1, full pages plus cut images are filed by
                    // ksh; with 2, only cut images are filed, by bmh. Any other value copies
                    // nothing and leaves ierr at 0, so the student is still marked '1'.
                    if (getpara.ibzxk == 1)
                    {
                        #region 默认准考证的切分图处理
                        // Copies getpara.icurtxsl full-page images per student.
                        for (int ii = 0; ii < getpara.icurtxsl; ii++)
                        {
                            string sstrr;

                            // The source is {sslid}\{ksdm}\{kmdm}\{bmh}\{bmh}_full_{n}.jpg under
                            // Listener.gdir, with n counting from 1.
                            sname = string.Format("{0}\\{1}\\{2}\\{3}\\{4}_full_{5}.jpg",
                                getpara.sslid,
                                getpara.scurksdm,
                                sksdm,
                                sbmh,
                                sbmh,
                                ii + 1);
                            surl = string.Format("{0}\\{1}", Listener.gdir, sname);

                            // The page number is padded to two digits, so ii = 0 gives "01" and ii
                            // = 10 gives "11".
                            sstrr = string.Format("{0:d2}", ii + 1);

                            // The destination groups pages by subject and by the first six
                            // characters of ksh. For example, ksh 123456789 page 2 goes to
                            // {sdir}\整图\{kmdm}\123456\123456789_02.jpg; a ksh shorter than six
                            // characters throws here.
                            sname = string.Format("{0}\\整图\\{1}\\{2}\\{3}_{4}.jpg", sdir, sksdm, sksh.Substring(0, 6), sksh, sstrr);
                            string spath = sname;
                            // Every ancestor folder prefix of the destination, each ending in a
                            // backslash, is passed to getpara.checkNewTemp, shallowest first. For
                            // C:\a\b\f.jpg the calls get C:\, C:\a\ and C:\a\b\; stopping at
                            // t.Length - 1 skips the file name.
                            string[] t = spath.Split('\\');
                            string tempfilename = "";
                            for (int u = 0; u < t.Length - 1; u++)
                            {
                                tempfilename = "";
                                for (int p = 0; p < u + 1; p++)
                                {
                                    tempfilename += t[p] + "\\";
                                }

                                getpara.checkNewTemp(tempfilename);
                            }

                            // A missing source is logged to the dated log file in the startup
                            // folder's log directory and counted as an error, and the copy is
                            // skipped.
                            if (!File.Exists(surl))
                            {
                                ierr++;
                                string serr = string.Format("file exists err:{0}", surl);
                                Log trlog = new Log(System.Windows.Forms.Application.StartupPath + @"\log\亳州学考" + Log.logfilename + DateTime.Now.Date.ToString("yyyyMMdd") + "log.txt");
                                trlog.log(serr);
                            }
                            else
                            {
                                try
                                {
                                    // The copy overwrites an existing destination, so running the
                                    // export again replaces earlier files.
                                    File.Copy(surl, sname, true);
                                }
                                catch
                                {
                                    ierr++;
                                    string serr = string.Format("copy err:{0},{1}",surl,sname);
                                    Log trlog = new Log(System.Windows.Forms.Application.StartupPath + @"\log\亳州学考" + Log.logfilename + DateTime.Now.Date.ToString("yyyyMMdd") + "log.txt");
                                    trlog.log(serr);
                                }
                            }
                            // The destination is checked again, so a skipped or failed copy also
                            // adds to ierr; a missing source therefore counts twice.
                            if (!File.Exists(sname))
                            {
                                ierr++;
                            }
                        }
                        #endregion

                        #region 针对该科目整图信息进行切分
                        // Each zgtofimg entry is a comma list: the region name first, then the
                        // suffixes of the source pieces that make up that region's cut image.
                        for (int iii = 0; iii < izgtxsl; iii++)
                        {
                            string[] sarrall = zgtofimg[iii].Split(',');
                            string sarryt = sarrall[0];

                            // imaxcount is the number of pieces. For example, "A,3,4,5" gives 3,
                            // so piece 3 is copied and pieces 4 and 5 are joined onto it.
                            int imaxcount = sarrall.Count() - 1;
                            string sname3;
                            // The cut-image path splits ksh into its first three and next three
                            // characters and names the file ksh_region; placeholder {2} is used
                            // for both the region folder and the file suffix. ksh needs at least
                            // six characters.
                            sname3 = string.Format("{0}\\切分图\\{1}\\{2}\\{3}\\{4}\\{5}_{2}.jpg", sdir, sksdm, sarryt, sksh.Substring(0, 3), sksh.Substring(3, 3), sksh);

                            string[] t = sname3.Split('\\');
                            string tempfilename = "";
                            for (int u = 0; u < t.Length - 1; u++)
                            {
                                tempfilename = "";
                                for (int p = 0; p < u + 1; p++)
                                {
                                    tempfilename += t[p] + "\\";
                                }

                                getpara.checkNewTemp(tempfilename);
                            }

                            string stemp = "";

                            // The first piece is copied to sname3 to become the base file that
                            // later pieces are joined onto.
                            if (imaxcount > 0)
                            {
                                stemp = sarrall[0 + 1];
                                string tpath1;
                                // Piece sources are {sslid}\{ksdm}\{kmdm}\{bmh}\{bmh}_{suffix}.jpg
                                // under Listener.gdir, joined to it with a forward slash.
                                tpath1 = string.Format("{0}\\{1}\\{2}\\{3}\\{4}_{5}.jpg", getpara.sslid, getpara.scurksdm, getpara.scurkmdm, sbmh, sbmh, stemp);
                                surl = string.Format("{0}/{1}", Listener.gdir, tpath1);

                                // If the first piece is missing, it is logged and counted, and
                                // sname3 is never created, so the existence check below counts a
                                // second error.
                                if (!File.Exists(surl))
                                {
                                    ierr++;
                                    sname = string.Format("file exists err:{0}", surl);
                                    Log trlog = new Log(System.Windows.Forms.Application.StartupPath + @"\log\亳州学考" + Log.logfilename + DateTime.Now.Date.ToString("yyyyMMdd") + "log.txt");
                                    trlog.log(sname);
                                }
                                else
                                {
                                    try
                                    {
                                        File.Copy(surl, sname3, true);
                                    }
                                    catch
                                    {
                                        ierr++;
                                        sname = string.Format("copy err:{0},{1}", surl, sname3);
                                        Log trlog = new Log(System.Windows.Forms.Application.StartupPath + @"\log\亳州学考" + Log.logfilename + DateTime.Now.Date.ToString("yyyyMMdd") + "log.txt");
                                        trlog.log(sname);
                                    }
                                }

                                if (!File.Exists(sname3))
                                {
                                    ierr++;
                                }
                            }

                            // The remaining pieces are appended in list order, with itt running
                            // from 1 to imaxcount - 1 and reading sarrall[itt + 1].
                            if (imaxcount > 1)
                            {
                                for (int itt = 1; itt < imaxcount; itt++)
                                {
                                    stemp = sarrall[itt + 1];
                                    string tpath;

                                    #region
                                    tpath = string.Format("{0}\\{1}\\{2}\\{3}\\{4}_{5}.jpg", getpara.sslid, getpara.scurksdm, getpara.scurkmdm, sbmh, sbmh, stemp);
                                    surl = string.Format("{0}/{1}", Listener.gdir, tpath);
                                    // Both the growing base file and the next piece must exist;
                                    // each missing file is logged and counted separately.
                                    if (!File.Exists(sname3))
                                    {
                                        ierr++;
                                        sname = string.Format("file exists err:{0}", sname3);
                                        Log trlog = new Log(System.Windows.Forms.Application.StartupPath + @"\log\亳州学考" + Log.logfilename + DateTime.Now.Date.ToString("yyyyMMdd") + "log.txt");
                                        trlog.log(sname);
                                    }
                                    if (!File.Exists(surl))
                                    {
                                        ierr++;
                                        sname = string.Format("file exists err:{0}", surl);
                                        Log trlog = new Log(System.Windows.Forms.Application.StartupPath + @"\log\亳州学考" + Log.logfilename + DateTime.Now.Date.ToString("yyyyMMdd") + "log.txt");
                                        trlog.log(sname);
                                    }
                                    // Joining happens only while this student has no error so far.
                                    // One earlier failure, including in the full-page copies,
                                    // therefore skips every later join for the student.
                                    if (ierr == 0)
                                    {
                                        // ith starts at -1, so when JpgJoinJpg throws, the
                                        // negative-result check below also fires and the failure
                                        // is counted twice.
                                        int ith = -1;
                                        try
                                        {
                                            // JpgJoinJpg receives the base, the piece and the
                                            // output path. Passing sname3 as both base and output
                                            // grows the cut image in place, and a negative return
                                            // is treated as failure.
                                            ith = LoadDll.JpgJoinJpg(sname3, surl, sname3);
                                        }
                                        catch
                                        {
                                            ierr++;
                                            sname = string.Format("JpgJoinJpg err0:{0},{1}", sname3, surl);
                                            Log trlog = new Log(System.Windows.Forms.Application.StartupPath + @"\log\亳州学考" + Log.logfilename + DateTime.Now.Date.ToString("yyyyMMdd") + "log.txt");
                                            trlog.log(sname);
                                        }
                                        if (ith < 0)
                                        {
                                            ierr++;
                                            sname = string.Format("JpgJoinJpg err1:{0},{1}", sname3, surl);
                                            Log trlog = new Log(System.Windows.Forms.Application.StartupPath + @"\log\亳州学考" + Log.logfilename + DateTime.Now.Date.ToString("yyyyMMdd") + "log.txt");
                                            trlog.log(sname);
                                        }
                                    }
                                    #endregion
                                }//for
                            }//if
                        }
                        #endregion
                    }//if (getpara.ibzxk == 1)
                    else if (getpara.ibzxk == 2)
                    {
                        #region 针对该科目整图信息进行切分
                        // This is the same cut-image assembly as in layout 1, differing only in
                        // how the output folders are named.
                        for (int iii = 0; iii < izgtxsl; iii++)
                        {
                            string[] sarrall = zgtofimg[iii].Split(',');
                            string sarryt = sarrall[0];

                            int imaxcount = sarrall.Count() - 1;
                            string sname3;
                            // Folders come from bmh instead of ksh: its first four characters,
                            // then the next three. For example, bmh 1234567 gives
                            // ...\1234\567\1234567_{region}.jpg; bmh needs at least seven
                            // characters.
                            sname3 = string.Format("{0}\\切分图\\{1}\\{2}\\{3}\\{4}\\{5}_{2}.jpg", sdir, sksdm, sarryt, sbmh.Substring(0, 4), sbmh.Substring(4, 3), sbmh);

                            string[] t = sname3.Split('\\');
                            string tempfilename = "";
                            for (int u = 0; u < t.Length - 1; u++)
                            {
                                tempfilename = "";
                                for (int p = 0; p < u + 1; p++)
                                {
                                    tempfilename += t[p] + "\\";
                                }

                                getpara.checkNewTemp(tempfilename);
                            }

                            string stemp = "";

                            if (imaxcount > 0)
                            {
                                stemp = sarrall[0 + 1];
                                string tpath1;
                                tpath1 = string.Format("{0}\\{1}\\{2}\\{3}\\{4}_{5}.jpg", getpara.sslid, getpara.scurksdm, getpara.scurkmdm, sbmh, sbmh, stemp);
                                surl = string.Format("{0}/{1}", Listener.gdir, tpath1);

                                if (!File.Exists(surl))
                                {
                                    ierr++;
                                    sname = string.Format("file exists err:{0}", surl);
                                    Log trlog = new Log(System.Windows.Forms.Application.StartupPath + @"\log\亳州学考" + Log.logfilename + DateTime.Now.Date.ToString("yyyyMMdd") + "log.txt");
                                    trlog.log(sname);
                                }
                                else
                                {
                                    try
                                    {
                                        File.Copy(surl, sname3, true);
                                    }
                                    catch
                                    {
                                        ierr++;
                                        sname = string.Format("copy err:{0},{1}", surl, sname3);
                                        Log trlog = new Log(System.Windows.Forms.Application.StartupPath + @"\log\亳州学考" + Log.logfilename + DateTime.Now.Date.ToString("yyyyMMdd") + "log.txt");
                                        trlog.log(sname);
                                    }
                                }

                                if (!File.Exists(sname3))
                                {
                                    ierr++;
                                }
                            }

                            if (imaxcount > 1)
                            {
                                for (int itt = 1; itt < imaxcount; itt++)
                                {
                                    stemp = sarrall[itt + 1];
                                    string tpath;

                                    #region
                                    tpath = string.Format("{0}\\{1}\\{2}\\{3}\\{4}_{5}.jpg", getpara.sslid, getpara.scurksdm, getpara.scurkmdm, sbmh, sbmh, stemp);
                                    surl = string.Format("{0}/{1}", Listener.gdir, tpath);
                                    if (!File.Exists(sname3))
                                    {
                                        ierr++;
                                        sname = string.Format("file exists err:{0}", sname3);
                                        Log trlog = new Log(System.Windows.Forms.Application.StartupPath + @"\log\亳州学考" + Log.logfilename + DateTime.Now.Date.ToString("yyyyMMdd") + "log.txt");
                                        trlog.log(sname);
                                    }
                                    if (!File.Exists(surl))
                                    {
                                        ierr++;
                                        sname = string.Format("file exists err:{0}", surl);
                                        Log trlog = new Log(System.Windows.Forms.Application.StartupPath + @"\log\亳州学考" + Log.logfilename + DateTime.Now.Date.ToString("yyyyMMdd") + "log.txt");
                                        trlog.log(sname);
                                    }
                                    if (ierr == 0)
                                    {
                                        int ith = -1;
                                        try
                                        {
                                            ith = LoadDll.JpgJoinJpg(sname3, surl, sname3);
                                        }
                                        catch
                                        {
                                            ierr++;
                                            sname = string.Format("JpgJoinJpg err0:{0},{1}", sname3, surl);
                                            Log trlog = new Log(System.Windows.Forms.Application.StartupPath + @"\log\亳州学考" + Log.logfilename + DateTime.Now.Date.ToString("yyyyMMdd") + "log.txt");
                                            trlog.log(sname);
                                        }
                                        if (ith < 0)
                                        {
                                            ierr++;
                                            sname = string.Format("JpgJoinJpg err1:{0},{1}", sname3, surl);
                                            Log trlog = new Log(System.Windows.Forms.Application.StartupPath + @"\log\亳州学考" + Log.logfilename + DateTime.Now.Date.ToString("yyyyMMdd") + "log.txt");
                                            trlog.log(sname);
                                        }
                                    }
                                    #endregion
                                }//for
                            }//if
                        }
                        #endregion
                    }

                    // ksh is quoted for the IN list with every single quote doubled, so O'1
                    // becomes 'O''1'.
                    if (ierr == 0)
                    {
                        isum1++;
                        sksh1 = string.Format("{0}'{1}',",  sksh1, sksh.Replace("'", "''"));
                    }
                    else
                    {
                        isum2++;
                        sksh2 = string.Format("{0}'{1}',", sksh2, sksh.Replace("'", "''"));
                    }
                }//for (int i = 0; i < irecorder; i++)

                // Each batch sends at most two UPDATE statements, together, through runupdatesqls.
                List<string> listsql = new List<string>();
                string sqlstr = "";
                listsql.Clear();
                //成功
                if (isum1 > 0)
                {
                    // The trailing comma is dropped and the list closed, so "('1','2'," becomes
                    // "('1','2')"; the count check guarantees at least one value first.
                    sksh1 = string.Format("{0})", sksh1.Substring(0, sksh1.Length - 1));//截取
                    // Students whose export had no error get DZDABZ = '1' in
                    // t_{ksdm}_{kmdm}_kmcjb.
                    sqlstr = string.Format("update {0}.t_{1}_{2}_kmcjb set DZDABZ = '1' where  ksh in {3}",
                    getpara.strDatabase,
                    getpara.scurksdm,
                    getpara.scurkmdm,
                    sksh1);

                    listsql.Add(sqlstr);
                }
                //失败
                if (isum2 > 0)
                {
                    sksh2 = string.Format("{0})", sksh2.Substring(0, sksh2.Length - 1));//截取
                    // Students with any error get DZDABZ = '5'; these, like '1', no longer match
                    // the refresh query's DZDABZ = '0'.
                    sqlstr = string.Format("update {0}.t_{1}_{2}_kmcjb set DZDABZ = '5' where  ksh in {3}",
                    getpara.strDatabase,
                    getpara.scurksdm,
                    getpara.scurkmdm,
                    sksh2);

                    listsql.Add(sqlstr);
                }
                if (listsql.Count > 0)
                {
                    runupdatesqls(listsql);
                }
            }
        }


        /// <summary>
        /// 刷新列表
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button25_Click(object sender, EventArgs e)
        {
            // Resets idrxzbz and rebuilds stxdir, the scan folder path for the current sslid, ksdm
            // and kmdm, ending in a backslash.
            idrxzbz = 0;
            stxdir = string.Format("{0}\\{1}\\{2}\\{3}\\", getpara.ScanFilePath, getpara.sslid, getpara.scurksdm, getpara.scurkmdm);

            // bscanning stays true while the request runs and the grid fills, and is cleared once
            // both are done.
            bscanning = true;
            dataGridView1.Rows.Clear();

            // Selects students with smzt = '1' whose DZDABZ is still '0'.
            smysql = string.Format("select * from {0}.t_{1}_{2}_kmcjb where smzt = '1' and DZDABZ = '0' ", getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm);

            // The query is sent as a form-encoded POST to the server's webService_select.do,
            // together with the user account and token.
            surl = string.Format("{0}/CloudMarking/webService_select.do", getpara.strServerIp);
            spostString = string.Format("yhzh={0}&token={1}&sql={2}", getpara.strDbUser, getpara.stoken, smysql);

            // With encryption on, the SQL text is replaced by its getpara.DES result and
            // encryption=1 is added, overwriting the plain post string built just above.
            if (getpara.bencryption)
            {
                smysql = getpara.DES(smysql, "KEY_HERE");
                spostString = string.Format("yhzh={0}&token={1}&sql={2}&encryption=1", getpara.strDbUser, getpara.stoken, smysql);
            }

            bpostData = Encoding.UTF8.GetBytes(spostString);
            webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
            // UploadData waits for the server's reply before the handler continues, and the reply
            // bytes are decoded as UTF-8.
            bresponseData = webClient.UploadData(surl, "POST", bpostData);//得到返回字符流
            srcString = Encoding.UTF8.GetString(bresponseData);

            jsonStr = srcString.ToString();

            // The reply is read as a JSON object with result (an array of rows), res and msg. Rows
            // are shown only when res is the string "True"; otherwise msg is displayed and the
            // grid stays empty.
            JO = JsonConvert.DeserializeObject(jsonStr) as JObject;
            resultarr = (JArray)JO["result"];
            sres = (string)JO["res"];
            smsg = (string)JO["msg"];

            if (sres != "True")//获取数据失败
            {
                MessageBox.Show(smsg);
            }
            else
            {

                for (int i = 0; i < resultarr.Count; i++)
                {
                    // Each row's fields are read by upper-case key; a missing key makes the
                    // indexer return null, and ToString then throws.
                    JObject TempJobject1 = (JObject)resultarr[i];
                    string ksh = TempJobject1["KSH"].ToString();
                    string xm = TempJobject1["XM"].ToString();
                    string bmh = TempJobject1["BMH"].ToString();
                    string smzt = TempJobject1["SMZT"].ToString();
                    string kc = TempJobject1["KC"].ToString();
                    string zksh = TempJobject1["ZH"].ToString();
                    string sbj = TempJobject1["BJ"].ToString();
                    string DZDABZ = TempJobject1["DZDABZ"].ToString();
                    string SMYH = TempJobject1["SMYH"].ToString();

                    // The first six grid columns are filled by position and the rest by column
                    // name; MC and sjzs start empty.
                    int n = this.dataGridView1.Rows.Add();
                    dataGridView1.Rows[n].Cells[0].Value = bmh;
                    dataGridView1.Rows[n].Cells[1].Value = ksh;
                    dataGridView1.Rows[n].Cells[2].Value = xm;
                    dataGridView1.Rows[n].Cells[3].Value = kc;
                    dataGridView1.Rows[n].Cells[4].Value = zksh;
                    dataGridView1.Rows[n].Cells[5].Value = sbj;
                    dataGridView1.Rows[n].Cells["MC"].Value = "";
                    dataGridView1.Rows[n].Cells["sjzs"].Value = "";
                    dataGridView1.Rows[n].Cells["DZDABZ"].Value = DZDABZ;
                    dataGridView1.Rows[n].Cells["smyh"].Value = SMYH;
                    // SJZS is read only when getpara.stydkt is "2", so rows need that key only in
                    // that mode.
                    if (getpara.stydkt == "2")
                    {
                        string sjzs = TempJobject1["SJZS"].ToString();//张数
                        dataGridView1.Rows[n].Cells["sjzs"].Value = sjzs;
                    }
                }
            }
            bscanning = false;
            // When rows exist, the grid gets focus and the first row becomes current. Its
            // selection is cleared and then set again, so it ends up selected.
            if (dataGridView1.Rows.Count > 0)
            {
                this.dataGridView1.Focus();
                var row = this.dataGridView1.Rows[0];
                row.Selected = false;
                row.Selected = true;
                this.dataGridView1.CurrentCell = row.Cells[0];
            }
        }
    }
}

/*
 * Builds marking summaries and downloads exam images for the current subject. getzgtfs reads one
 * candidate's score row and calls getpyrw for each subjective question, appending display lines to
 * the shared lists zgtstfs, zgtbz and kgtzd. The button handlers download images for the selected
 * grid rows into a folder the user picks: button7 fetches full-page scans and per-question crops;
 * button8 marks rows for archive generation, polls the server until every row reports done, then
 * fetches the generated pages; button9 fetches raw page scans. Every request goes through the
 * shared fields smysql, surl, spostString, JO and resultarr, so each call overwrites what the
 * previous one left there. While downloading, the loops call Application.DoEvents, so button10 can
 * set istopflag and stop them between rows.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace HTTPScan
{
    public partial class Formtxjc : Form
    {
        /// <summary>
        /// Returns null unchanged; otherwise doubles every backslash and every single quote so the
        /// value can sit inside a quoted SQL literal, e.g. O'a\b becomes O''a\\b.
        /// </summary>
        private static string sqlesc(string s)
        {
            if (s == null)
            {
                return s;
            }
            return s.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// Returns the marker description for question stbh of candidate bmh in subject skm, read
        /// from that subject's pyrw table. Returns an empty string when the server reports failure,
        /// no row matches, the status is not 9, or PYCS is neither 1 nor 2. Side effects: it
        /// rebuilds sdfd and appends remark rows to zgtbz.
        /// </summary>
        private string getpyrw(string stbh,string bmh, string skm)
        {
            // Stays empty; it is returned only when no branch below produces text.
            string resstr = "";
            string midstr;
            // Cleared on every call because the single-marking branch appends to it; without this,
            // one question's score points would carry into the next question's text.
            sdfd = "";
            // Only bmh and stbh pass through sqlesc; the database, exam code and subject parts go
            // into the table name as they are.
            smysql = string.Format("select * from {0}.t_{1}_{2}_pyrw where bmh = '{3}' and stbh = '{4}'",
                getpara.strDatabase, getpara.scurksdm ,skm,sqlesc(bmh),sqlesc(stbh));

            surl = string.Format("{0}/CloudMarking/webService_select.do", getpara.strServerIp);
            // The plain request carries the SQL text as the sql form field.
            spostString = string.Format("yhzh={0}&token={1}&sql={2}", getpara.strDbUser, getpara.stoken, smysql);
            // In encrypted mode the SQL is replaced by getpara.DES output and the body is rebuilt
            // with encryption=1, because spostString already holds the plain text.
            if (getpara.bencryption)
            {
                smysql = getpara.DES(smysql, "CHANGEME");
                spostString = string.Format("yhzh={0}&token={1}&sql={2}&encryption=1", getpara.strDbUser, getpara.stoken, smysql);
            }
            bpostData = System.Text.Encoding.UTF8.GetBytes(spostString);
            webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
            bresponseData = webClient.UploadData(surl, "POST", bpostData);
            srcString = System.Text.Encoding.UTF8.GetString(bresponseData);
            jsonStr = srcString;
            // The reply must be a JSON object with a result array, a res string and a msg string;
            // the cast throws if the top level is anything else.
            JO = (Newtonsoft.Json.Linq.JObject)Newtonsoft.Json.JsonConvert.DeserializeObject(jsonStr);
            resultarr = (Newtonsoft.Json.Linq.JArray)JO["result"];
            sres = (string)JO["res"];
            smsg = (string)JO["msg"];
            // Any res value other than the exact string True shows the server message and falls
            // through to the empty result.
            if (sres != "True")
            {
                System.Windows.Forms.MessageBox.Show(smsg);
            }
            else
            {
                if (resultarr.Count == 0)
                {
                    return "";
                }

                // Only the first matching row is used, even when several come back.
                Newtonsoft.Json.Linq.JObject o = (Newtonsoft.Json.Linq.JObject)resultarr[0];

                // The row must carry every column read below; a missing key yields null, and
                // ToString on it throws.
                string spyzt = o["PYZT"].ToString();		//评阅状态
                string spycs = o["PYCS"].ToString();		//评阅次数
                string ssfyc = o["SFYC"].ToString();		//是否有差
                string ssfzc = o["SFZC"].ToString();		//是否仲裁
                string spyr1 = o["PYR_1"].ToString();		//评阅人1
                string spyr2 = o["PYR_2"].ToString();		//评阅人2
                string spycj1 = o["PYCJ_1"].ToString();		//评阅成绩1
                string spycj2 = o["PYCJ_2"].ToString();		//评阅成绩2
                string szcr = o["ZCR"].ToString();		//仲裁人
                string szccj = o["ZCCJ"].ToString();		//仲裁成绩
                string syccslr = o["YCCLR"].ToString();		//差异处理人
                string spybz_1 = o["PYBZ_1"].ToString();		//评阅备注_1
                string spybz_2 = o["PYBZ_2"].ToString();		//评阅备注_2

                string spysj_1 = o["PYSJ_1"].ToString();		//评阅时间_1
                string spysj_2 = o["PYSJ_2"].ToString();		//评阅时间_2
                String spydfd = o["PYDFD_1"].ToString();		//评卷得分点备注
                String spydfd2 = o["PYDFD_2"].ToString();		//评卷得分点备注

                // Only status 9 produces text; every other status returns empty.
                if (spyzt != "9")
                {
                    return "";
                }
                else
                {
                    // PYBZ_1 is split on ';' and is used only when it has at least two parts. The
                    // first part becomes a whole-question remark and the second holds
                    // '|'-separated sub-remarks. For example "ab;x,1|y,2" adds "Q,0,ab,0,0",
                    // "Q,x,1" and "Q,y,2" to zgtbz for question Q.
                    string[] pybzarr = spybz_1.Split(';');
                    string pybzstr = "";
                    if (Enumerable.Count(pybzarr) >= 2)
                    {
                        if (pybzarr[0].Length > 0)
                        {
                            pybzstr = string.Format("{0},0,{1},0,0", stbh, pybzarr[0]);
                            zgtbz.Add(pybzstr);
                        }

                        if (pybzarr[1].Length > 0)
                        {
                            string[] zgtpybzarr = pybzarr[1].Split('|');

                            // Empty pieces, such as the one after a trailing '|', are skipped.
                            for (int i = 0; i < Enumerable.Count(zgtpybzarr); i++)
                            {
                                if (zgtpybzarr[i].Length > 0)
                                {
                                    pybzstr = string.Format("{0},{1}", stbh,zgtpybzarr[i]);
                                    zgtbz.Add(pybzstr);
                                }
                            }
                        }
                    }

                    // Single marking: PYDFD_1 is split on '|' and listed point by point only when
                    // it has more than one part, e.g. "2|3" gives "(1):2分;(2):3分;". A single value
                    // adds nothing.
                    if (spycs == "1")//单评
                    {
                        string[] spydfdarr = spydfd.Split('|');
                        if (Enumerable.Count(spydfdarr) > 1)
                        {
                            for (int i = 0; i < Enumerable.Count(spydfdarr); i++)
                            {
                                sdfd = sdfd + string.Format("({0}):{1}分;", i + 1, spydfdarr[i]);
                            }
                        }
                        // With no difference flagged, the first marker is named; otherwise the
                        // difference handler YCCLR is named. Both use PYSJ_1 as the time. _user_tb
                        // maps an id to a display name, and the raw id is shown when the id is
                        // missing from it.
                        if (ssfyc == "0")
                        {
                            if (_user_tb.Contains(spyr1))
                            {
                               midstr = string.Format("评阅人：{0};{1}", _user_tb[spyr1].ToString(), spysj_1);
                            }
                            else
                            {
                                midstr = string.Format("评阅人：{0};{1}", spyr1, spysj_1);
                            }
                        }
                        else
                        {
                            if (_user_tb.Contains(syccslr))
                            {
                                midstr = string.Format("评阅人：{0};{1}", _user_tb[syccslr].ToString(), spysj_1);
                            }
                            else
                            {
                                midstr = string.Format("评阅人：{0};{1}", syccslr, spysj_1);
                            }
                        }
                        // The point list comes first, then a line break, then the marker line;
                        // with no point list the text starts with the line break.
                        midstr = sdfd + "\r\n" + midstr;
                        return midstr;

                    }

                    // Double marking: without a difference, both markers are shown with their
                    // scores and times. When arbitration happened, the arbiter and the arbitration
                    // score are added, PYSJ_2 is printed after the arbiter, and the second marker
                    // gets no time. With a difference, only the handler is named, with no score.
                    if (spycs == "2")//双评
                    {
                        if (ssfyc == "0")
                        {
                            if (ssfzc == "0")
                            {
                                // Display names replace ids only when every id involved is in
                                // _user_tb; if any one is missing, all of them print as raw ids.
                                if (_user_tb.Contains(spyr1) && _user_tb.Contains(spyr2))
                                {
                                    midstr = string.Format("评阅人1：{1}({0};{4})；\r\n    评阅人2：{3}({2};{5})", _user_tb[spyr1].ToString(), spycj1, _user_tb[spyr2].ToString(), spycj2, spysj_1, spysj_2);
                                }
                                else
                                {
                                    midstr = string.Format("评阅人1：{1}({0};{4})；\r\n    评阅人2：{3}({2};{5})", spyr1, spycj1, spyr2.ToString(), spycj2, spysj_1, spysj_2);
                                }
                            }
                            else
                            {
                                if (_user_tb.Contains(spyr1) && _user_tb.Contains(spyr2) && _user_tb.Contains(szcr))
                                {
                                    midstr = string.Format("评阅人1：{1}({0};{6})；\r\n    评阅人2：{3}({2})；仲裁人：{5}({4};{7})", _user_tb[spyr1].ToString(), spycj1, _user_tb[spyr2].ToString(), spycj2, _user_tb[szcr].ToString(), szccj, spysj_1, spysj_2);
                                }
                                else
                                {
                                    midstr = string.Format("评阅人1：{1}({0};{6})；\r\n    评阅人2：{3}({2})；仲裁人：{5}({4};{7})", spyr1, spycj1, spyr2.ToString(), spycj2, szcr, szccj, spysj_1, spysj_2);
                                }
                            }
                        }
                        else
                        {
                            if (_user_tb.Contains(syccslr))
                            {
                                midstr = string.Format("评阅人：{0}", _user_tb[syccslr].ToString());
                            }
                            else
                            {
                                midstr = string.Format("评阅人：{0}", syccslr);
                            }
                        }
                        return midstr;
                    }
                }
            }
            return resstr;
        }
        /// <summary>
        /// Reads candidate bmh's row from the subject's kmcjb table and appends to zgtstfs, which
        /// is not cleared here: three total lines plus one line per subjective question. It also
        /// rebuilds kgtzd. It returns zgtstfs.Count, so lines left from earlier calls are counted
        /// too. It returns 0 when no row matches, and the current count when the server reports
        /// failure.
        /// </summary>
        private int getzgtfs(string bmh, string skm)
        {
            smysql = string.Format("select * from {0}.t_{1}_{2}_kmcjb where bmh = '{3}'",
                getpara.strDatabase, getpara.scurksdm, skm, sqlesc(bmh));

            surl = string.Format("{0}/CloudMarking/webService_select.do", getpara.strServerIp);
            spostString = string.Format("yhzh={0}&token={1}&sql={2}", getpara.strDbUser, getpara.stoken, smysql);
            if (getpara.bencryption)
            {
                smysql = getpara.DES(smysql, "CHANGEME");
                spostString = string.Format("yhzh={0}&token={1}&sql={2}&encryption=1", getpara.strDbUser, getpara.stoken, smysql);
            }
            bpostData = System.Text.Encoding.UTF8.GetBytes(spostString);
            webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
            bresponseData = webClient.UploadData(surl, "POST", bpostData);
            srcString = System.Text.Encoding.UTF8.GetString(bresponseData);
            jsonStr = srcString;
            JO = (Newtonsoft.Json.Linq.JObject)Newtonsoft.Json.JsonConvert.DeserializeObject(jsonStr);
            resultarr = (Newtonsoft.Json.Linq.JArray)JO["result"];
            sres = (string)JO["res"];
            smsg = (string)JO["msg"];
            if (sres != "True")
            {
                System.Windows.Forms.MessageBox.Show(smsg);
            }
            else
            {
                if (resultarr.Count == 0)
                {
                    return 0;
                }
                // The row is held in a local because getpyrw, called in the loop below, overwrites
                // the shared JO and resultarr fields.
                Newtonsoft.Json.Linq.JObject o = (Newtonsoft.Json.Linq.JObject)resultarr[0];

                string skmcj = o["KMCJ"].ToString();

                string skgtcj = o["KGTCJ"].ToString();

                string szgtcj = o["ZGTCJ"].ToString();

                // The three totals always come first, so a caller with an empty list finds the
                // question lines starting at index 3.
                zgtstfs.Add("科目总成绩：" + skmcj +"分;");
                zgtstfs.Add("客观题成绩：" + skgtcj +"分;");
                zgtstfs.Add("主观题成绩：" + szgtcj +"分;");

                // zgtstbh and zgtstmc are read by the same index, so zgtstmc must have at least as
                // many entries as zgtstbh.
                for (int i = 0; i < zgtstbh.Count; i++)
                {
                    // getpyrw runs for every question, even when bxsyjy is off and its text is
                    // discarded, so zgtbz still collects remarks in both modes.
                    string pyrw = getpyrw(zgtstbh[i],bmh, skm);
                    string szgt = "ZGT_" + zgtstbh[i];
                    string szgtdf = "";
                    // A missing ZGT_ column makes ToString throw, and the catch leaves the score
                    // empty, giving a line such as "Name：分;".
                    try
                    {
                        szgtdf = o[szgt].ToString();
                    }
                    catch (Exception)
                    {
                    }
                    if (getpara.bxsyjy)
                    {
                        zgtstfs.Add(zgtstmc[i] + "：" + szgtdf + "分," + pyrw);
                    }
                    else
                    {
                        zgtstfs.Add(zgtstmc[i] + "：" + szgtdf + "分;");
                    }
                }
                // kgtzd always ends with exactly ikgtgs entries, KGTXX_1 upward, with missing
                // columns stored as empty strings. This keeps position i tied to objective item
                // i+1.
                kgtzd.Clear();
                for (int i = 0; i < ikgtgs; i++)
                {
                    string skgtxx = string.Format("KGTXX_{0}",i + 1);
                    string skgt = "";
                    try
                    {
                        skgt = o[skgtxx].ToString();
                    }
                    catch (Exception)
                    {
                    }
                    kgtzd.Add(skgt);
                }
            }
            return zgtstfs.Count;
        }
       /// <summary>
       /// Downloads each selected candidate's full-page scans and per-question images into a folder
       /// tree under the chosen directory.
       /// </summary>
       private void button7_Click(object sender, EventArgs e)
        {
            // With an empty grid, the user may choose to search the whole subject: the filter box
            // is cleared, button2's search is run and every row is selected. Answering No leaves
            // without doing anything.
            if (dataGridView1.Rows.Count == 0)
            {
                string str = string.Format("您没有检索选中要下载的记录，是否下载本科目所有的记录?");
                DialogResult xx = MessageBox.Show(this, str, "提示", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                if (xx == DialogResult.Yes)
                {
                    textBox2.Text = "";
                    button2_Click(null, null);
                    dataGridView1.SelectAll();
                }
                else
                {
                    return;
                }
            }

            // Both are called with the current subject before the downloads; the question loop
            // below reads zgtstqys.
            getzgtxx(getpara.scurkmdm);
            getzgtwz(getpara.scurkmdm);
            if (dataGridView1.SelectedRows.Count > 0)
            {
                string path2 = "";
                string mdir = "";
                FolderBrowserDialog fDialog = new FolderBrowserDialog();
                if (fDialog.ShowDialog() == DialogResult.OK)
                {
                    mdir = fDialog.SelectedPath;
                }
                else
                {
                    return;
                }

                // During the download, buttons 7 to 9 are disabled, button10 (stop) is enabled,
                // istopflag is cleared and ixsflag is set to 1. The end of the handler reverses
                // all of this.
                progressBar1.Maximum = dataGridView1.SelectedRows.Count;
                progressBar1.Minimum = 0;
                progressBar1.Value = 0;
                progressBar1.Step = 1;
                button7.Enabled = false;
                button8.Enabled = false;
                button9.Enabled = false;
                button10.Enabled = true;
                istopflag = 0;
                ixsflag = 1;
                foreach (DataGridViewRow dr in dataGridView1.SelectedRows)
                {
                    // The stop flag is checked only at the start of each row, so a click on
                    // button10 (seen through DoEvents) lets the current row finish before the loop
                    // ends.
                    if (istopflag == 1)
                    {
                        button7.Enabled = true;
                        button8.Enabled = true;
                        button9.Enabled = true;
                        button10.Enabled = false;
                        istopflag = 0;
                        break;
                    }
                    progressBar1.PerformStep();
                    Application.DoEvents();
                    // Grid column 0 is the id used in server file names, column 1 is used in the
                    // folder name, column 2 is appended to it and column 5 holds the class.
                    string sksh = dr.Cells[1].Value.ToString();
                    string sxs2 = dr.Cells[2].Value.ToString().Trim();
                    string sdyksh = dr.Cells[0].Value.ToString();
                    string stp = "True";
                    // The class text loses "班" and goes through Formsjsb.Deletezw. It is then
                    // parsed as an integer so that leading zeros drop, e.g. "03" becomes "3". Text
                    // that does not parse is kept as it is.
                    string sbj = dr.Cells[5].Value.ToString().Trim().Replace("班", "");
                    sbj = Formsjsb.Deletezw(sbj);
                    try
                    {
                        int ibj = Convert.ToInt32(sbj);
                        sbj = ibj.ToString(); 
                    }
                    catch
                    {
                    }
                    // stp is always True, so this case always runs.
                    switch (stp)
                    {
                        case "True":
                            // For example, mdir D:\out, sslid S, exam K, subject M, class 3,
                            // column 1 value 1001 and column 2 value N give
                            // D:\out\SK_M\M\3\1001_N\.
                            path2 = string.Format("{0}\\{1}{2}_{3}\\{3}\\{4}\\{5}_{6}\\", mdir, getpara.sslid,
                                getpara.scurksdm, getpara.scurkmdm, sbj, sksh, sxs2);
                            getpara.CheckFilePath(path2);
                            string dstveiw;
                            string smfile;
                            dstveiw = path2 + "\\ full-1.jpg";
                            smfile = string.Format("{0}\\{1}\\{2}\\{3}\\{4}_full_1.jpg", getpara.sslid, getpara.scurksdm,
                                getpara.scurkmdm, sdyksh, sdyksh);
                            // icurtxsl pages are fetched from
                            // txfwqdz/sslid\exam\subject\id\id_full_n.jpg and saved as full-n.jpg,
                            // with n counting from 1.
                            for (int i = 0; i < getpara.icurtxsl; i++)
                            {
                                dstveiw = string.Format("{0}\\full-{1}.jpg", path2,i + 1);
                                smfile = string.Format("{0}\\{1}\\{2}\\{3}\\{4}_full_{5}.jpg", getpara.sslid,
                                    getpara.scurksdm, getpara.scurkmdm, sdyksh, sdyksh, i + 1);
                                surl = string.Format("{0}/{1}", getpara.txfwqdz, smfile);
                                downloadfile(surl, dstveiw);
                            }
                            // Each zgtstqys entry is comma-separated with the question number at
                            // index 2; that number names both the server file and the saved file.
                            for (int i = 0; i < zgtstqys.Count; i++)
                            {
                                string stbh = zgtstqys[i].Split(',')[2];
                                dstveiw = string.Format("{0}\\{1}.jpg", path2, stbh);
                                smfile = string.Format("{0}\\{1}\\{2}\\{3}\\{4}_{5}.jpg", getpara.sslid, getpara.scurksdm,
                                    getpara.scurkmdm, sdyksh, sdyksh, stbh);
                                surl = string.Format("{0}/{1}", getpara.txfwqdz, smfile);
                                downloadfile(surl, dstveiw);
                            }
                            break;
                    }
                }
                // The completion message appears even when the loop was stopped early.
                MessageBox.Show("下载结束！");
                ixsflag = 0;
                button7.Enabled = true;
                button8.Enabled = true;
                button9.Enabled = true;
                button10.Enabled = false;
            }
        }

        private int  runupdatesqls(List<string> strSqls)
        {
            smysql = "";
            for (int i = 0; i < strSqls.Count; i++)
            {
                smysql = smysql + strSqls[i].ToString() + "@#$#@";
            }
            surl = string.Format("{0}/CloudMarking/webService_updates.do", getpara.strServerIp);
            spostString = string.Format("yhzh={0}&token={1}&sql={2}", getpara.strDbUser, getpara.stoken, smysql);
            if (getpara.bencryption)
            {
                smysql = getpara.DES(smysql, "CHANGEME");
                spostString = string.Format("yhzh={0}&token={1}&sql={2}&encryption=1", getpara.strDbUser, getpara.stoken, smysql);
            }
            bpostData = System.Text.Encoding.UTF8.GetBytes(spostString);
            webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
            bresponseData = webClient.UploadData(surl, "POST", bpostData);
            srcString = System.Text.Encoding.UTF8.GetString(bresponseData);
            jsonStr = srcString;
            JO = (Newtonsoft.Json.Linq.JObject)Newtonsoft.Json.JsonConvert.DeserializeObject(jsonStr);
            resultarr = (Newtonsoft.Json.Linq.JArray)JO["result"];
            sres = (string)JO["res"];
            smsg = (string)JO["msg"];
            if (sres != "True")
            {
                System.Windows.Forms.MessageBox.Show(smsg);
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Asks the server to generate archive pages for the selected rows, waits until all of them
        /// are done, then downloads the generated pages.
        /// </summary>
        private void button8_Click(object sender, EventArgs e)//下载试卷图片
        {
            if (dataGridView1.Rows.Count == 0)
            {
                string str = string.Format("您没有检索选中要下载的记录，是否下载本科目所有的记录?");
                DialogResult xx = MessageBox.Show(this, str, "提示", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                if (xx == DialogResult.Yes)
                {
                    textBox2.Text = "";
                    button2_Click(null, null);
                    dataGridView1.SelectAll();
                }
                else
                {
                    return;
                }
            }
            // iiscc counts the selected rows whose DZDABZ is below 2; str2 collects their column 1
            // values into an SQL list.
            int iiscc = 0;
            string str2 = "(";
            if (dataGridView1.SelectedRows.Count > 0)
            {
                foreach (DataGridViewRow dr in dataGridView1.SelectedRows)
                {
                    string bh = dr.Cells[1].Value.ToString();
                    // Each value is escaped and quoted, with a trailing comma, e.g.
                    // "('1001','1002'," before the closing step.
                    str2 = string.Format("{0}'{1}',", str2, sqlesc(bh));
                    string disflag = dr.Cells["DZDABZ"].Value.ToString();
                    if (Convert.ToInt32(disflag) < 2)
                    {
                        iiscc = iiscc + 1;
                    }
                }
            }
            else
            {
                return;
            }
            // The last comma is replaced by ')'. At least one row is selected at this point, so
            // the list is never empty.
            str2 = string.Format("{0})", str2.Substring(0, str2.Length-1));
            // When every selected row already has DZDABZ 2 or more, the user is asked whether to
            // regenerate; Yes forces the reset below.
            if (iiscc == 0)
            {
                string str = string.Format("您要下载的记录已经生成电子试卷，是否需要重新生成?");
                DialogResult xx = MessageBox.Show(this, str, "提示", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                if (xx == DialogResult.Yes)
                {
                    iiscc = 1;
                }
            }
            if (iiscc >= 1)
            {
                string s10 = "";
                List<string> _strSqls = new List<string>();

                _strSqls.Clear();
                // Resetting DZDABZ to 1 and clearing SMMAC for the listed rows comes before the
                // server command, so the poll below counts only rows that reach 2 again.
                s10 = string.Format("update {0}.t_{1}_{2}_kmcjb set DZDABZ = '1',SMMAC = NULL where  ksh in {3}",
                    getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, str2);
                _strSqls.Add(s10);
                int ires = runupdatesqls(_strSqls);
                

                // The command sent to the image server is EA,sslid,exam:subject, and ":0" is
                // appended before the final comma when checkBox2 is unchecked.
                string ssendcmd = string.Format("EA,{0},{1}:{2},", getpara.sslid, getpara.scurksdm, getpara.scurkmdm);
               
                if (!checkBox2.Checked)
                {
                    ssendcmd = string.Format("EA,{0},{1}:{2}:0,", getpara.sslid, getpara.scurksdm, getpara.scurkmdm);
                }
                bool bres = gvar.sendcmdtoserver(ssendcmd);
                if (!bres)
                {
                    MessageBox.Show("联接图像服务器失败！");
                }

            }
            // The poll runs even when no reset was sent. In that case it ends at the first pass if
            // every selected row already reports 2.
            progressBar1.Maximum = dataGridView1.SelectedRows.Count;
            progressBar1.Minimum = 0;
            progressBar1.Value = 0;
            progressBar1.Step = 1;
            istopflag = 0;

            FormTs2 frm2 = new FormTs2();
            frm2.stishi = "正在生成电子档案，请稍侯......";
            frm2.Show();
            // Polls with no pause between requests, counting the listed rows with DZDABZ 2. It
            // shows that count on the progress bar and stops when the count equals the selection
            // size, when the server reports failure, or when the stop flag is set.
            while (true)
            {
                Application.DoEvents();
                if (istopflag == 1)
                {
                    break;
                }
                smysql = string.Format("select count(*)  as JS from {0}.t_{1}_{2}_kmcjb where ksh in {3} and DZDABZ = '2'",
                    getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, str2);

                surl = string.Format("{0}/CloudMarking/webService_select.do", getpara.strServerIp);
                spostString = string.Format("yhzh={0}&token={1}&sql={2}", getpara.strDbUser, getpara.stoken, smysql);
                if (getpara.bencryption)
                {
                    smysql = getpara.DES(smysql, "CHANGEME");
                    spostString = string.Format("yhzh={0}&token={1}&sql={2}&encryption=1", getpara.strDbUser, getpara.stoken, smysql);
                }
                bpostData = System.Text.Encoding.UTF8.GetBytes(spostString);
                webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                bresponseData = webClient.UploadData(surl, "POST", bpostData);
                srcString = System.Text.Encoding.UTF8.GetString(bresponseData);
                jsonStr = srcString;
                JO = (Newtonsoft.Json.Linq.JObject)Newtonsoft.Json.JsonConvert.DeserializeObject(jsonStr);
                resultarr = (Newtonsoft.Json.Linq.JArray)JO["result"];
                sres = (string)JO["res"];
                smsg = (string)JO["msg"];
                if (sres != "True")
                {
                    MessageBox.Show(smsg);
                    break;
                }
                // count(*) always returns one row, so index 0 is present whenever res is True.
                Newtonsoft.Json.Linq.JObject o = (Newtonsoft.Json.Linq.JObject)resultarr[0];

                string sjs = o["JS"].ToString();

                int ijs = Convert.ToInt32(sjs);

                progressBar1.Value = ijs;
                Application.DoEvents();
                if (ijs == dataGridView1.SelectedRows.Count)
                {
                    break;
                }
            }
            frm2.Close();
            // A stop during polling ends the handler before the folder prompt and clears the flag
            // for the next run.
            if (istopflag == 1)
            {
                istopflag = 0;
                return;
            }
                if (dataGridView1.SelectedRows.Count > 0)
                {
                    string path2 = "";
                    // The D: default is replaced when the user picks a folder; Cancel returns
                    // instead.
                    string mdir = "D:";
                    FolderBrowserDialog fDialog = new FolderBrowserDialog();
                    if (fDialog.ShowDialog() == DialogResult.OK)
                    {
                        mdir = fDialog.SelectedPath;
                    }
                    else
                    {
                        return;
                    }

                    progressBar1.Maximum = dataGridView1.SelectedRows.Count;
                    progressBar1.Minimum = 0;
                    progressBar1.Value = 0;
                    progressBar1.Step = 1;
                    button7.Enabled = false;
                    button8.Enabled = false;
                    button9.Enabled = false;
                    button10.Enabled = true;
                    istopflag = 0;
                    ixsflag = 1;
                    foreach (DataGridViewRow dr in dataGridView1.SelectedRows)
                    {
                        if (istopflag == 1)
                        {
                            button7.Enabled = true;
                            button8.Enabled = true;
                            button9.Enabled = true;
                            button10.Enabled = false;
                            istopflag = 0;
                            break;
                        }
                        progressBar1.PerformStep();
                        Application.DoEvents();
                        string sxs2 = dr.Cells[2].Value.ToString();
                        string sksh = dr.Cells[1].Value.ToString();
                        string sdyksh = dr.Cells[0].Value.ToString();
                        string smc = dr.Cells["mc"].Value.ToString();
                        string stp = "True";

                        switch (stp)
                        {
                            case "True":
                                string sbj2 = dr.Cells[5].Value.ToString().Trim();
                                // With idrxzbz 0, all rows share mdir\sslid\exam\subject\, because
                                // the format uses only its first four arguments. With 1, each row
                                // gets a folder "第rank名_ksh_name\subject name\", built from the mc
                                // cell.
                                if (idrxzbz == 0)
                                {
                                    path2 = string.Format("{0}\\{1}\\{2}\\{3}\\", mdir, getpara.sslid, getpara.scurksdm,
                                     getpara.scurkmdm, sbj2);
                                }
                                else
                                {
                                    path2 = string.Format("{0}\\{1}\\{2}\\第{3}名_{4}_{5}\\{6}\\", mdir, getpara.sslid, getpara.scurksdm,
                                     smc, sksh, sxs2, getpara.scurkmmc);
                                }
                                getpara.CheckFilePath(path2);

                                // Generated pages come from dzda\sslid\exam\subject\ksh_n.jpg,
                                // keyed by column 1 rather than the column 0 id used for raw
                                // scans, and are saved as ksh_n.jpg.
                                for (int i = 0; i < getpara.icurtxsl; i++)
                                {
                                        string dstveiw = string.Format("{0}\\{1}_{2}.jpg", path2, sksh, i + 1);
                                        string smfile = string.Format("dzda\\{0}\\{1}\\{2}\\{3}_{4}.jpg", getpara.sslid, getpara.scurksdm,
                                            getpara.scurkmdm, sksh, i + 1);
                                        surl = string.Format("{0}/{1}", getpara.txfwqdz, smfile);
                                        downloadfile(surl, dstveiw);
                                }
                                break;

                        }
                    }
                    MessageBox.Show("下载结束！");
                    ixsflag = 0;
                    button7.Enabled = true;
                    button8.Enabled = true;
                    button9.Enabled = true;
                    button10.Enabled = false;
                }
        }

        /// <summary>
        /// Downloads raw page scans, either into one shared full folder or into one folder per
        /// candidate.
        /// </summary>
        private void button9_Click(object sender, EventArgs e)//下载原始图片
        {
            if (dataGridView1.Rows.Count == 0)
            {
                string str = string.Format("您没有检索选中要下载的记录，是否下载本科目所有的记录?");
                DialogResult xx = MessageBox.Show(this, str, "提示", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                if (xx == DialogResult.Yes)
                {
                    textBox2.Text = "";
                    button2_Click(null, null);
                    dataGridView1.SelectAll();
                }
                else
                {
                    return;
                }
            }
            if (dataGridView1.SelectedRows.Count > 0)
            {
                string path2 = "";
                string mdir = "";
                FolderBrowserDialog fDialog = new FolderBrowserDialog();
                if (fDialog.ShowDialog() == DialogResult.OK)
                {
                    path2 = fDialog.SelectedPath;
                    mdir = path2;
                }
                else
                {
                    return;
                }

                // In shared mode, the full folder is created once before the loop; in
                // per-candidate mode, the folder is built inside the loop for each row.
                if (idrxzbz == 0)
                {
                    path2 = string.Format("{0}\\{1}\\{2}\\{3}\\full\\", path2, getpara.sslid, getpara.scurksdm,
                                             getpara.scurkmdm);
                    getpara.CheckFilePath(path2);
                }

                progressBar1.Maximum = dataGridView1.SelectedRows.Count;
                progressBar1.Minimum = 0;
                progressBar1.Value = 0;
                progressBar1.Step = 1;
                button7.Enabled = false;
                button8.Enabled = false;
                button9.Enabled = false;
                button10.Enabled = true;
                istopflag = 0;
                ixsflag = 1;
                foreach (DataGridViewRow dr in dataGridView1.SelectedRows)
                {
                    if (istopflag == 1)
                    {
                        button7.Enabled = true;
                        button8.Enabled = true;
                        button9.Enabled = true;
                        button10.Enabled = false;
                        istopflag = 0;
                        break;
                    }
                    progressBar1.PerformStep();
                    Application.DoEvents();
                    string sxs2 = dr.Cells[2].Value.ToString();
                    string sksh = dr.Cells[1].Value.ToString();
                    string sdyksh = dr.Cells[0].Value.ToString();
                    string smc = dr.Cells["mc"].Value.ToString();
                    // The page count defaults to icurtxsl; when stydkt is "2", it becomes twice
                    // the row's sjzs value, e.g. 3 gives 6 pages.
                    int inum = getpara.icurtxsl;
                    if (getpara.stydkt == "2")
                    {
                        string ssjzs = dr.Cells["sjzs"].Value.ToString();
                        inum = Convert.ToInt32(ssjzs) * 2;
                    }

                    if (idrxzbz == 1)
                    {
                        path2 = string.Format("{0}\\{1}\\{2}\\第{3}名_{4}_{5}\\{6}\\", mdir, getpara.sslid, getpara.scurksdm,
                      smc, sksh, sxs2, getpara.scurkmmc);
                        getpara.CheckFilePath(path2);
                    }
                    string stp = "True";
                    switch (stp)
                    {
                        case "True":
                            string dstveiw = path2 + "\\ full-1.jpg";
                            string smfile = string.Format("{0}\\{1}\\{2}\\{3}\\{4}_full_1.jpg", getpara.sslid, getpara.scurksdm,
                                getpara.scurkmdm, sdyksh, sdyksh);
                            for (int i = 0; i < inum; i++)
                            {
                                // With checkBox1 checked, only the odd server pages 1, 3, 5 and so
                                // on are fetched, renumbered i/2+1 with two digits: i=0 gives 01,
                                // i=2 gives 02, i=4 gives 03. Otherwise every page is saved with
                                // its own number. In both cases the saved file name starts with
                                // the column 2 value.
                                if (checkBox1.Checked)
                                {
                                    if ((i + 1) % 2 != 0)
                                    {
                                        smfile = string.Format("{0}\\{1}\\{2}\\{3}\\{4}_full_{5}.jpg", getpara.sslid, getpara.scurksdm,
                                            getpara.scurkmdm, sdyksh, sdyksh, i + 1);
                                        surl = string.Format("{0}/{1}", getpara.txfwqdz, smfile);
                                        dstveiw = string.Format("{0}\\{2}_full_{1:D2}.jpg", path2, i / 2 + 1,sxs2);
                                        downloadfile(surl, dstveiw);
                                    }
                                }
                                else
                                {
                                    dstveiw = string.Format("{0}\\{2}_full_{1:D2}.jpg", path2,i + 1,sxs2);
                                    smfile = string.Format("{0}\\{1}\\{2}\\{3}\\{4}_full_{5}.jpg", getpara.sslid,
                                        getpara.scurksdm, getpara.scurkmdm, sdyksh, sdyksh, i + 1);
                                    surl = string.Format("{0}/{1}", getpara.txfwqdz, smfile);
                                    downloadfile(surl, dstveiw);
                                }
                            }
                            break;
                    }
                }
                // Unlike the other two handlers, this one ends without a completion message.
                ixsflag = 0;
                button7.Enabled = true;
                button8.Enabled = true;
                button9.Enabled = true;
                button10.Enabled = false;
            }
        }

        /// <summary>
        /// Only sets flags: the download loops and the archive poll read istopflag at their next
        /// check, and each clears it once it has stopped. istop2 is set as well.
        /// </summary>
        private void button10_Click(object sender, EventArgs e)
        {
            istopflag = 1;
            istop2 = 1;
        }

        private void button12_Click(object sender, EventArgs e)
        {
            WindowState = FormWindowState.Minimized;
        }

        private void button11_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Created on the first hover and reused afterwards, so repeated hovers do not create new
        /// tooltips.
        /// </summary>
        private ToolTip tipContent;

        private void button11_MouseEnter(object sender, EventArgs e)
        {
            if (tipContent == null) tipContent = new ToolTip();
            tipContent.ShowAlways = true; tipContent.IsBalloon = true;
            tipContent.SetToolTip(button11, "关闭");
        }
    }
}

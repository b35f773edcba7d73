/*
 * Checks exam scan images and related records for a scan form. The check handlers walk every zzdm
 * returned by getzzdmfromkmcjb, load that group's bmh list into shared fields, and look for each
 * expected image either on local disk under Listener.gdir or, when aloss.sfwqlx is "2", in OSS. A
 * grid row is added for each file that is absent, empty or fails a byte check. Other handlers
 * re-download full images into a chosen folder, export the grid, reset a flag column through SQL
 * and copy two controls into getpara. The handlers share surl, labtxt, the bmh and zzdm lists and
 * bscanning, so each loop must fill a list before indexing it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Data;
using System.Net.Sockets;
using System.IO;

#region

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

#endregion

namespace HTTPScan
{
    public partial class Formtxjc : Form
    {
        /// <summary>
        /// Checks the numbered full-page images. For each group and candidate it expects
        /// getpara.icurtxsl files named bmh_full_1.jpg up to bmh_full_N.jpg; for example, icurtxsl
        /// 2 with bmh 1001 expects 1001_full_1.jpg and 1001_full_2.jpg. Each missing file is listed
        /// with its page number, group name and zzdm.
        /// </summary>
        private void button18_Click(object sender, EventArgs e)
        {
            dataGridView1.Rows.Clear();

            // getzzdmfromkmcjb fills zzdm_kmcjb and returns its count, so the loop bound and the
            // list come from the same call.
            int icount = getzzdmfromkmcjb();

            // bscanning marks a scan in progress for the rest of the form while these loops run.
            bscanning = true;
            label1.Visible = true;
            for (int i = 0; i < icount; i++)
            {
                string szzdm = zzdm_kmcjb[i].ToString();
                // Refills the shared bmh_kmcjb list for this group; it must run before the inner
                // loop indexes bmh_kmcjb.
                int ibmhcount = getbmhfromkmcjb(szzdm);
                labtxt = string.Format("{0}/{1}:{2}", i + 1, icount, getzzmc(szzdm));
                label1.Text = labtxt;
                // DoEvents lets the label and progress bar repaint during the long synchronous
                // loop.
                Application.DoEvents();

                // The bar is reset for each group, so it shows progress within the current group
                // only; with zero candidates Maximum becomes 0 and no step is performed.
                progressBar1.Maximum = ibmhcount;
                progressBar1.Minimum = 0;
                progressBar1.Value = 0;
                progressBar1.Step = 1;

                string scurkmdm = getpara.scurkmdm;

                for (int j = 0; j < ibmhcount; j++)
                {
                    this.progressBar1.PerformStep();
                    string sbmh = bmh_kmcjb[j].ToString();
                    for (int k = 0; k < getpara.icurtxsl; k++)
                    {
                        // The local path uses backslashes; the OSS branch below rebuilds it with
                        // forward slashes before use.
                        string sstfile = string.Format("{0}\\{1}\\{2}\\{3}\\{4}_full_{5}.jpg", getpara.sslid,
                            getpara.scurksdm, scurkmdm, sbmh, sbmh, k + 1);

                        surl = string.Format("{0}\\{1}", Listener.gdir, sstfile); //本地路径
                        if (aloss.sfwqlx == "2")
                        {
                            sstfile = string.Format("{0}/{1}/{2}/{3}/{4}_full_{5}.jpg", getpara.sslid, getpara.scurksdm,
                                scurkmdm, sbmh, sbmh, k + 1);
                            surl = string.Format("{0}/{1}", aloss.ossprename, sstfile); //OSS路径
                            // The OSS client is created on first need and then kept in
                            // aloss.oclient for later checks and handlers.
                            if (aloss.oclient == null)
                            {
                                aloss.oclient = aloss.newossclientEx();
                            }
                            if (!aloss.ossfileExist(aloss.oclient, surl))
                            {
                                int icur = dataGridView1.Rows.Add();
                                dataGridView1.Rows[icur].Cells[0].Value = sbmh;
                                dataGridView1.Rows[icur].Cells[1].Value = (k + 1).ToString();
                                dataGridView1.Rows[icur].Cells[2].Value = getzzmc(szzdm);
                                dataGridView1.Rows[icur].Cells[3].Value = szzdm;
                            }
                        }
                        else
                        {
                            if (!File.Exists(surl))
                            {
                                int icur = dataGridView1.Rows.Add();
                                dataGridView1.Rows[icur].Cells[0].Value = sbmh;
                                dataGridView1.Rows[icur].Cells[1].Value = (k + 1).ToString();
                                dataGridView1.Rows[icur].Cells[2].Value = getzzmc(szzdm);
                                dataGridView1.Rows[icur].Cells[3].Value = szzdm;
                            }
                            else if(checkBox3.Checked)
                            {
                                // Only existing local files are byte-checked, and only when
                                // checkBox3 is ticked; OSS files are never read here.
                                byte[] fileBuffer = ReadAllBytes(surl);
                                string swlk = "";
                                // The length test guarantees that index 28 exists, so a 29-byte
                                // file passes. A null buffer or a shorter file leaves swlk empty,
                                // and that file is reported below.
                                if (fileBuffer != null && fileBuffer.Length > 28)
                                {
                                    byte[] wlk0 = new byte[3];
                                    wlk0[0] = fileBuffer[26];
                                    wlk0[1] = fileBuffer[27];
                                    wlk0[2] = fileBuffer[28];
                                    swlk = System.Text.Encoding.ASCII.GetString(wlk0);
                                }
                                // Bytes 26 to 28 must read exactly "wlk". Rows for a failed check
                                // fill only three cells, leaving the zzdm cell empty, and put the
                                // tamper message where the group name would go.
                                if (swlk != "wlk")
                                {
                                    int icur = dataGridView1.Rows.Add();
                                    dataGridView1.Rows[icur].Cells[0].Value = sbmh;
                                    dataGridView1.Rows[icur].Cells[1].Value = (k + 1).ToString();
                                    dataGridView1.Rows[icur].Cells[2].Value = "图像被篡改！";
                                }

                            }

                        }
                    }
                }
            }
            bscanning = false;
        }

        /// <summary>
        /// Checks the per-region images. After getzgtxx loads zgtstqys for the current subject,
        /// every candidate in every group is expected to have one file named bmh_stqdm.jpg for each
        /// zgtstqys entry. Absent files are listed with the stqdm in the second column.
        /// </summary>
        private void button19_Click(object sender, EventArgs e)
        {
            //读取准考证信息
            dataGridView1.Rows.Clear();
            int icount = getzzdmfromkmcjb();
            // getzgtxx must run before the loop because zgtstqys drives the inner loop.
            getzgtxx(getpara.scurkmdm);
            label1.Visible = true;
            bscanning = true;
            for (int i = 0; i < icount; i++)
            {
                string szzdm = zzdm_kmcjb[i].ToString();
                int ibmhcount = getbmhfromkmcjb(szzdm);
                labtxt = string.Format("{0}/{1}:{2}[{3}]", i + 1, icount, getzzmc(szzdm), ibmhcount);
                label1.Text = labtxt;
                Application.DoEvents();

                progressBar1.Maximum = ibmhcount;
                progressBar1.Minimum = 0;
                progressBar1.Value = 0;
                progressBar1.Step = 1;

                for (int j = 0; j < ibmhcount; j++)
                {
                    this.progressBar1.PerformStep();
                    string sbmh = bmh_kmcjb[j].ToString();
                    for (int k = 0; k < zgtstqys.Count; k++)
                    {
                        // Takes the third comma-separated field as the region code; each entry
                        // needs at least three fields, otherwise Split(',')[2] throws.
                        string stqdm = zgtstqys[k].ToString().Split(',')[2];
                        string sstfile = string.Format("{0}\\{1}\\{2}\\{3}\\{4}_{5}.jpg", getpara.sslid,
                            getpara.scurksdm, getpara.scurkmdm, sbmh, sbmh, stqdm);

                        if (aloss.sfwqlx == "2")
                        {
                            sstfile = string.Format("{0}/{1}/{2}/{3}/{4}_{5}.jpg", getpara.sslid, getpara.scurksdm,
                                getpara.scurkmdm, sbmh, sbmh, stqdm);
                            surl = string.Format("{0}/{1}", aloss.ossprename, sstfile); //OSS路径
                            if (aloss.oclient == null)
                            {
                                aloss.oclient = aloss.newossclientEx();
                            }
                            // When the file exists, only DoEvents runs, which keeps the UI
                            // responsive during long OSS runs.
                            if (aloss.ossfileExist(aloss.oclient, surl))
                            {
                                Application.DoEvents();
                            }
                            else
                            {
                                int icur = dataGridView1.Rows.Add();
                                dataGridView1.Rows[icur].Cells[0].Value = sbmh;
                                dataGridView1.Rows[icur].Cells[1].Value = stqdm;
                                dataGridView1.Rows[icur].Cells[2].Value = getzzmc(szzdm);
                                dataGridView1.Rows[icur].Cells[3].Value = szzdm;
                            }
                        }
                        else
                        {
                            // The local path joins Listener.gdir with '/', while sstfile itself
                            // still holds backslashes.
                            surl = string.Format("{0}/{1}", Listener.gdir, sstfile); //本地路径
                            if (!File.Exists(surl))
                            {
                                int icur = dataGridView1.Rows.Add();
                                dataGridView1.Rows[icur].Cells[0].Value = sbmh;
                                dataGridView1.Rows[icur].Cells[1].Value = stqdm;
                                dataGridView1.Rows[icur].Cells[2].Value = getzzmc(szzdm);
                                dataGridView1.Rows[icur].Cells[3].Value = szzdm;
                            }
                        }

                    }
                }
            }
            bscanning = false;
        }

        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // When getpara.ssllx is "2", the selection is ignored and getpara.xxindex keeps its
            // previous value.
            if (getpara.ssllx != "2")
            {
                getpara.xxindex = comboBox1.SelectedIndex;
            }
        }

        /// <summary>
        /// Loads, for one zzdm, the parallel lists bmh_pyrwb, stbh_pyrwb, xm_pyrwb and bj_pyrwb,
        /// where index i in each list belongs to the same result row. It returns their common
        /// count, or 0 after showing the server message when the reply is not successful.
        /// </summary>
        private int getbmhfrompyrwb(string szzdm) //从数据库获取报名号、试题编号、姓名和班级
        {
            // The lists are cleared first, so a failed call leaves them empty rather than holding
            // the previous group's rows.
            bmh_pyrwb.Clear();
            stbh_pyrwb.Clear();
            xm_pyrwb.Clear();
            bj_pyrwb.Clear();

            // Joins the pyrw and kmcjb tables of the current ksdm and kmdm on ksh. Single quotes
            // in szzdm are doubled so the literal stays closed, so a'b becomes a''b, and a null
            // szzdm becomes an empty string.
            smysql = string.Format(
                "select a.bmh,a.stbh,b.xm,b.bj from {0}.t_{1}_{2}_pyrw  as a,{0}.t_{1}_{2}_kmcjb as b where a.ksh = b.ksh and b.zzdm = '{3}'",
                getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, (szzdm ?? "").Replace("'", "''"));
            surl = string.Format("{0}/CloudMarking/webService_select.do", getpara.strServerIp);
            spostString = string.Format("yhzh={0}&token={1}&sql={2}", getpara.strDbUser, getpara.stoken, smysql);
            // With encryption on, the SQL is replaced by its DES form and the request gains
            // encryption=1; the other fields are sent unchanged.
            if (getpara.bencryption == true)
            {
                smysql = getpara.DES(smysql, "DESKEY00");
                spostString = string.Format("yhzh={0}&token={1}&sql={2}&encryption=1", getpara.strDbUser,
                    getpara.stoken, smysql); //加密
            }
            bpostData = Encoding.UTF8.GetBytes(spostString);

            webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");

            bresponseData = webClient.UploadData(surl, "POST", bpostData);

            srcString = Encoding.UTF8.GetString(bresponseData);
            jsonStr = srcString;

            JO = JsonConvert.DeserializeObject(jsonStr) as JObject;

            resultarr = (JArray)JO["result"];
            sres = (string)JO["res"];
            smsg = (string)JO["msg"];
            // res is compared with the string "True", so any other value, including a missing
            // field, counts as failure.
            if (sres != "True")
            {
                MessageBox.Show(smsg);
                return 0;
            }

            for (int i = 0; i < resultarr.Count; i++)
            {
                JObject jo1 = (JObject)resultarr[i];
                // Each row must carry bmh, stbh, xm and bj; a missing key makes ToString throw on
                // the null token.
                string sbmh = jo1["bmh"].ToString();
                bmh_pyrwb.Add(sbmh);
                string sstbh = jo1["stbh"].ToString();
                stbh_pyrwb.Add(sstbh);
                string sxm = jo1["xm"].ToString();
                xm_pyrwb.Add(sxm);
                string sbj = jo1["bj"].ToString();
                bj_pyrwb.Add(sbj);
            }
            return bmh_pyrwb.Count;
        }

        //已评卷任务文件完整性检查
        private void button20_Click(object sender, EventArgs e)
        {
            //读取准考证信息

            dataGridView1.Rows.Clear();
            // Checks the files behind marking tasks. For each group, getbmhfrompyrwb supplies the
            // task rows, and each row's stbh is looked up in zgtstbh. The comma-separated codes in
            // the matching zgtstqy entry name the local images szhz_code.jpg, which must exist and
            // be non-empty.
            int icount = getzzdmfromkmcjb();
            // getzgtxx fills zgtstbh and zgtstqy as parallel lists; index zgtstqyi must address
            // the same entry in both.
            getzgtxx(getpara.scurkmdm);
            label1.Visible = true;
            bscanning = true;
            for (int i = 0; i < icount; i++)
            {
                string szzdm = zzdm_kmcjb[i].ToString();
                int ibmhcount = getbmhfrompyrwb(szzdm);
                labtxt = string.Format("{0}/{1}:{2}", i + 1, icount, getzzmc(szzdm));
                label1.Text = labtxt;
                Application.DoEvents();

                progressBar1.Maximum = ibmhcount;
                progressBar1.Minimum = 0;
                progressBar1.Value = 0;
                progressBar1.Step = 1;

                for (int j = 0; j < ibmhcount; j++)
                {
                    this.progressBar1.PerformStep();
                    string szhz = bmh_pyrwb[j].ToString();
                    string sstbh = stbh_pyrwb[j].ToString();
                    int zgtstqyi = 0;

                    // Searches for the first zgtstbh equal to the row's stbh; a task whose stbh is
                    // not listed produces no check and no row.
                    for (zgtstqyi = 0; zgtstqyi < zgtstbh.Count; zgtstqyi++)
                    {
                        if (sstbh == zgtstbh[zgtstqyi].ToString())
                        {
                            // For example, a zgtstqy entry of "3,4" gives checks for szhz_3.jpg
                            // and szhz_4.jpg.
                            string[] stqys = zgtstqy[zgtstqyi].ToString().Split(',');
                            for (int zgtstqysi = 0; zgtstqysi < stqys.Count(); zgtstqysi++)
                            {
                                string sstfile = string.Format("{0}\\{1}\\{2}\\{3}\\{4}_{5}.jpg", getpara.sslid,
                                    getpara.scurksdm, getpara.scurkmdm, szhz, szhz, stqys[zgtstqysi].ToString());
                                surl = string.Format("{0}/{1}", Listener.gdir, sstfile); //本地路径

                                // Only local disk is checked here, whatever aloss.sfwqlx holds.
                                // Rows show the full path, szhz, the xm_pyrwb and bj_pyrwb values
                                // and a status text.
                                if (!File.Exists(surl))
                                {
                                    int icur = dataGridView1.Rows.Add();
                                    dataGridView1.Rows[icur].Cells[0].Value = surl;
                                    dataGridView1.Rows[icur].Cells[1].Value = szhz;
                                    dataGridView1.Rows[icur].Cells[2].Value = xm_pyrwb[j].ToString();
                                    dataGridView1.Rows[icur].Cells[3].Value = bj_pyrwb[j].ToString();
                                    dataGridView1.Rows[icur].Cells[4].Value = "不存在";
                                }
                                else
                                {
                                    FileInfo fi = null;
                                    // FileInfo.Length can throw if the file becomes unavailable
                                    // after the existence test. That case is listed with its own
                                    // status instead of stopping the scan.
                                    try
                                    {
                                        fi = new FileInfo(surl);
                                        if (fi.Length == 0)
                                        {
                                            int icur = dataGridView1.Rows.Add();
                                            dataGridView1.Rows[icur].Cells[0].Value = surl;
                                            dataGridView1.Rows[icur].Cells[1].Value = szhz;
                                            dataGridView1.Rows[icur].Cells[2].Value = xm_pyrwb[j].ToString();
                                            dataGridView1.Rows[icur].Cells[3].Value = bj_pyrwb[j].ToString();
                                            dataGridView1.Rows[icur].Cells[4].Value = "0字节";
                                        }
                                    }
                                    catch (Exception)
                                    {
                                        int icur = dataGridView1.Rows.Add();
                                        dataGridView1.Rows[icur].Cells[0].Value = surl;
                                        dataGridView1.Rows[icur].Cells[1].Value = szhz;
                                        dataGridView1.Rows[icur].Cells[2].Value = xm_pyrwb[j].ToString();
                                        dataGridView1.Rows[icur].Cells[3].Value = bj_pyrwb[j].ToString();
                                        dataGridView1.Rows[icur].Cells[4].Value = "获取文件信息失败";
                                    }
                                }
                            }
                            // The break stops after the first matching stbh, so later duplicates
                            // in zgtstbh are never used.
                            break;
                        }
                    }

                }
            }
            bscanning = false;
        }

        private void button21_Click(object sender, EventArgs e)
        {
            // Exports whatever rows the last check left in the grid.
            dgVprint1.ExportDGVToExcel2(dataGridView1);

        }

        private void checkBox2_CheckedChanged(object sender, EventArgs e)
        {
            // getpara.bxsyjy mirrors the checkbox state.
            if (checkBox2.Checked)
            {
                getpara.bxsyjy = true;
            }
            else
            {
                getpara.bxsyjy = false;
            }
        }

        //重下扫描文件
        private void button22_Click(object sender, EventArgs e)
        {
            //选择文件夹
            string stxFileLJ = "";
            string slocalFileLj = "";
            // Cancelling the folder dialog returns before anything is cleared or downloaded.
            FolderBrowserDialog folder = new FolderBrowserDialog();
            if (folder.ShowDialog() == DialogResult.OK)
            {
                stxFileLJ = folder.SelectedPath;
                slocalFileLj = stxFileLJ;
            }
            else
            {
                return;
            }


            dataGridView1.Rows.Clear();
            int icount = getzzdmfromkmcjb();
            bscanning = true;
            label1.Visible = true;
            for (int i = 0; i < icount; i++)
            {
                string szzdm = zzdm_kmcjb[i].ToString();
                int ibmhcount = getbmhfromkmcjb(szzdm);
                labtxt = string.Format("{0}/{1}:{2}", i + 1, icount, getzzmc(szzdm));
                label1.Text = labtxt;
                Application.DoEvents();

                progressBar1.Maximum = ibmhcount;
                progressBar1.Minimum = 0;
                progressBar1.Value = 0;
                progressBar1.Step = 1;

                string scurkmdm = getpara.scurkmdm;

                for (int j = 0; j < ibmhcount; j++)
                {
                    this.progressBar1.PerformStep();
                    string sbmh = bmh_kmcjb[j].ToString();
                    // Downloads the same getpara.icurtxsl full images that the full-image check
                    // expects, into the same relative layout under the chosen folder.
                    for (int k = 0; k < getpara.icurtxsl; k++)
                    {
                        string sstfile = string.Format("{0}\\{1}\\{2}\\{3}\\{4}_full_{5}.jpg", getpara.sslid,
                        getpara.scurksdm, scurkmdm, sbmh, sbmh, k + 1);

                        string slocalfile = string.Format("{0}\\{1}", slocalFileLj, sstfile); //本地路径

                        // Creates every parent folder of the target by calling checkNewTemp on
                        // growing prefixes, stopping before the last element, which is the file
                        // name. For example, C:\d\s\1001\1001_full_1.jpg yields C:\, C:\d\,
                        // C:\d\s\ and C:\d\s\1001\.
                        string[] strtemp = slocalfile.Split(new char[] { '\\' });
                        string curstrtemp = "";
                        for (int h = 0; h < strtemp.Length - 1; h++)
                        {
                            curstrtemp = "";
                            for (int g = 0; g < h + 1; g++)
                            {
                                curstrtemp = curstrtemp + strtemp[g] + "\\";
                            }
                            getpara.checkNewTemp(curstrtemp);
                        }
                        // The source URL is getpara.txfwqdz plus the same relative path, and
                        // downloadfile fetches each image one at a time.
                        surl = string.Format("{0}/{1}", getpara.txfwqdz, sstfile); //图像服务器
                        downloadfile(surl, slocalfile);
                    }
                }
            }
            bscanning = false;
        }

        private void button23_Click(object sender, EventArgs e)
        {
            List<string> sqlList = new List<string>();
            sqlList.Clear();
            // The statement has no WHERE clause, so DZDABZ becomes '0' for every row of the
            // current subject's kmcjb table.
            string sql1 = string.Format("update {0}.t_{1}_{2}_kmcjb set DZDABZ = '0' ", getpara.strDatabase,
                getpara.scurksdm, getpara.scurkmdm);

            sqlList.Add(sql1);
            // Passes the single statement to runupdatesqls as a one-item list.
            runupdatesqls(sqlList);
        }

    }
}

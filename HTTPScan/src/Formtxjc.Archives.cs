/*
 * Builds image archives from a marking database. It loads candidate records into dataGridView1,
 * either from a list file the user picks or for a whole subject, then renders each selected
 * candidate's page images with red totals, objective-answer marks and subjective-score
 * annotations, and saves them as JPEG files under Listener.gdir\dzda. button14_Click drives the
 * batch: for every subject in getpara.lcurkmdm it loads user, item and position data, fills the
 * grid with getks and passes it to scdzda, which works only on selected rows. Queries use the form
 * POST to /CloudMarking/webService_select.do and the JSON res, msg and result reply, sharing the
 * request fields and webClient. The remaining helpers collect zzdm and bmh values into zzdm_kmcjb
 * and bmh_kmcjb and return their counts.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Drawing.Imaging;
namespace HTTPScan
{
    public partial class Formtxjc : Form
    {
        /// <summary>
        /// Loads the candidates named in a chosen text file into dataGridView1, in file order. Each
        /// line is either one value or two tab-separated fields; with two, the first field is the
        /// lookup value and the second goes to the mc column. Lines with any other number of fields
        /// are used whole.
        /// </summary>
        private void button13_Click(object sender, EventArgs e)
        {
            List<string> kmcount = new List<string> { };
            kmcount.Clear();

            List<string> alzkh = new List<string> { };
            List<string> alzxm = new List<string> { };
            alzkh.Clear();
            alzxm.Clear();

            // skm collects the quoted values as ('a','b') for IN, and sksh holds the same list
            // without parentheses for FIELD.
            string skm = "(";
            string sksh = "";

            OpenFileDialog mInitImgDialog = new OpenFileDialog();
            mInitImgDialog.Multiselect = false;
            mInitImgDialog.Title = "请选择文件夹";
            mInitImgDialog.Filter = "文本文件(*.TXT)|*.TXT;";
            int j = 0;
            if (mInitImgDialog.ShowDialog() == DialogResult.OK)
            {
                string sfiles = mInitImgDialog.FileName.ToString();

                // The file is read with the system's default ANSI code page.
                System.IO.StreamReader file = new System.IO.StreamReader(sfiles, System.Text.Encoding.Default);
                string line = "";
                while ((line = file.ReadLine()) != null)
                {
                    string[] textArray = line.Split('\t');


                    // With two fields, alzxm[k] and alzkh[k] stay paired at the same index for the
                    // lookup below. For example, "K001\tA3" adds K001 to alzxm and A3 to alzkh,
                    // and K001 is queried.
                    if (textArray.Count() == 2)
                    {
                        line = textArray[0];
                        
                        alzkh.Add(textArray[1]);
                        alzxm.Add(textArray[0]);
                    }


                    // Empty lines are skipped, and each kept value is escaped before it is quoted.
                    if (line.Length > 0)
                    {
                        kmcount.Add(line.ToString());
                        string sline = sqlescape(line);

                        if (j == 0)
                        {
                            skm = skm + "'" + sline + "'";
                            sksh = sksh + "'" + sline + "'";
                            j++;
                        }
                        else
                        {
                            skm = skm + ",'" + sline + "'";
                            sksh = sksh + ",'" + sline + "'";
                            j++;
                        }
                    }
                }
                file.Close();
                if (j > 0)
                {
                    skm = skm + ")";
                }

            }
            else
            {
                return;
            }
            // A cancelled dialog, or a file without any non-empty line, returns before the grid is
            // touched.
            if (j == 0)
            {
                return;
            }

            // bscanning stays true while the grid is rebuilt, and idrxzbz becomes 1 only after
            // rows have loaded.
            bscanning = true;
            dataGridView1.Rows.Clear();
            idrxzbz = 0;

            // Rows match on either ksh or bmh. MySQL's FIELD sorts them by the position of their
            // ksh in the list, so a row found only through bmh gets position 0 and sorts first.
            smysql = string.Format("select * from {0}.t_{1}_{2}_kmcjb where smzt = '1'" +
                "and (ksh in {3} or bmh in {3}) ORDER BY FIELD(ksh,{4});  ",
                    getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, skm, sksh);

            surl = string.Format("{0}/CloudMarking/webService_select.do", getpara.strServerIp);
            spostString = string.Format("yhzh={0}&token={1}&sql={2}", getpara.strDbUser, getpara.stoken, smysql);

            if (getpara.bencryption == true)
            {
                smysql = getpara.DES(smysql, "CHANGEME");
                spostString = string.Format("yhzh={0}&token={1}&sql={2}&encryption=1", getpara.strDbUser, getpara.stoken, smysql);
            }

            bpostData = Encoding.UTF8.GetBytes(spostString);
            webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");

            bresponseData = webClient.UploadData(surl, "POST", bpostData); //得到返回字符流   
            srcString = Encoding.UTF8.GetString(bresponseData);//解码   

            jsonStr = srcString;
            JO = JsonConvert.DeserializeObject(jsonStr) as JObject;
            resultarr = (JArray)JO["result"];
            sres = (string)JO["res"];
            smsg = (string)JO["msg"];
            if (sres != "True")
            {

                MessageBox.Show(smsg);
            }
            else
            {
                // j, the line counter, is reused as the row index once the query has been sent.
                for (j = 0; j < resultarr.Count; j++)
                {
                    JObject result = (JObject)resultarr[j];
                    string sksh1 = result["KSH"].ToString();
                    string sxm = result["XM"].ToString();
                    string sbmh = result["BMH"].ToString();
                    string ssmzt = result["SMZT"].ToString();
                    string skc = result["KC"].ToString();
                    string szh = result["ZH"].ToString();
                    string sbj = result["BJ"].ToString();
                    string sdzd = result["DZDABZ"].ToString();
                    string ssmyh = result["SMYH"].ToString();

                    int rowid = dataGridView1.Rows.Add();
                    dataGridView1.Rows[rowid].Cells[0].Value = sbmh;
                    dataGridView1.Rows[rowid].Cells[1].Value = sksh1;
                    dataGridView1.Rows[rowid].Cells[2].Value = sxm;
                    dataGridView1.Rows[rowid].Cells[3].Value = skc;
                    dataGridView1.Rows[rowid].Cells[4].Value = szh;
                    dataGridView1.Rows[rowid].Cells[5].Value = sbj;
                    // rowid and j are equal here because the grid was cleared before the loop.
                    dataGridView1.Rows[j].Cells["mc"].Value = "";
                    dataGridView1.Rows[rowid].Cells["sjzs"].Value = "";
                    dataGridView1.Rows[rowid].Cells["DZDABZ"].Value = sdzd;
                    dataGridView1.Rows[rowid].Cells["smyh"].Value = ssmyh;

                    // SJZS is read only when getpara.stydkt is '2'; otherwise sjzs stays empty.
                    if (getpara.stydkt == "2")
                    {
                        dataGridView1.Rows[rowid].Cells["sjzs"].Value = result["SJZS"].ToString();
                    }
                }
                // When the number of two-field lines equals the row count, mc values are assigned
                // by position, relying on the FIELD order. For example, lines K1\tA and K2\tB with
                // two rows give A and B. Otherwise each row's ksh is looked up in alzxm, the first
                // match supplies mc, and unmatched rows keep an empty mc.
                if (alzkh.Count == dataGridView1.Rows.Count)
                {
                    for (j = 0; j < alzkh.Count; j++)
                    {
                        dataGridView1.Rows[j].Cells["mc"].Value = alzkh[j].ToString();
                    }
                }
                else
                {
                    for (j = 0; j < dataGridView1.Rows.Count; j++)
                    {
                        string ssh= dataGridView1.Rows[j].Cells[1].Value.ToString();
                        for (int k = 0; k < alzxm.Count; k++)
                        {
                            if (ssh == alzxm[k].ToString())
                            {
                                
                                dataGridView1.Rows[j].Cells["mc"].Value = alzkh[k].ToString();
                                break;
                            }
                        }
                    }
                }

            }

            bscanning = false;
            // Selecting all rows matters because scdzda works only on dataGridView1.SelectedRows.
            if (dataGridView1.Rows.Count > 0)
            {
                //初次加载时，默认选中第一行数据
                dataGridView1.Focus();
                DataGridViewRow row = dataGridView1.Rows[0];
                row.Selected = false;
                row.Selected = true;
                dataGridView1.SelectAll();
                idrxzbz = 1;
            }
        }

        /// <summary>
        /// Doubles backslashes and single quotes so a value fits inside a '...' SQL literal; for
        /// example, it's becomes it''s. Null is returned as null.
        /// </summary>
        private static string sqlescape(string s)
        {
            if (s == null)
            {
                return s;
            }
            return s.Replace("\\", "\\\\").Replace("'", "''");
        }


        /// <summary>
        /// Fills dataGridView1 with every kmcjb row with smzt = '1' for subject skm, which may
        /// differ from getpara.scurkmdm. It then selects all rows so scdzda processes them.
        /// </summary>
        private void getks(string skm)
        {
            bscanning = true;
            dataGridView1.Rows.Clear();

            // skm names the subject table directly; button14_Click passes codes from
            // getpara.lcurkmdm.
            smysql = string.Format("select * from {0}.t_{1}_{2}_kmcjb where smzt = '1'  ", getpara.strDatabase, getpara.scurksdm, skm);


            surl = string.Format("{0}/CloudMarking/webService_select.do", getpara.strServerIp);
            spostString = string.Format("yhzh={0}&token={1}&sql={2}", getpara.strDbUser, getpara.stoken, smysql);

            if (getpara.bencryption == true)
            {
                smysql = getpara.DES(smysql, "CHANGEME");
                spostString = string.Format("yhzh={0}&token={1}&sql={2}&encryption=1", getpara.strDbUser, getpara.stoken, smysql);
            }

            bpostData = Encoding.UTF8.GetBytes(spostString);
            webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");

            bresponseData = webClient.UploadData(surl, "POST", bpostData); //得到返回字符流   
            srcString = Encoding.UTF8.GetString(bresponseData);//解码   

            jsonStr = srcString;
            JO = JsonConvert.DeserializeObject(jsonStr) as JObject;
            resultarr = (JArray)JO["result"];
            sres = (string)JO["res"];
            smsg = (string)JO["msg"];
            if (sres != "True")
            {

                MessageBox.Show(smsg);
            }
            else
            {
                for (int j = 0; j < resultarr.Count; j++)
                {
                    JObject result = (JObject)resultarr[j];
                    string sksh = result["KSH"].ToString();
                    string sxm = result["XM"].ToString();
                    string sbmh = result["BMH"].ToString();
                    string ssmzt = result["SMZT"].ToString();
                    string skc = result["KC"].ToString();
                    string szh = result["ZH"].ToString();
                    string sbj = result["BJ"].ToString();

                    int rowid = dataGridView1.Rows.Add();
                    dataGridView1.Rows[rowid].Cells[0].Value = sbmh;
                    dataGridView1.Rows[rowid].Cells[1].Value = sksh;
                    dataGridView1.Rows[rowid].Cells[2].Value = sxm;
                    dataGridView1.Rows[rowid].Cells[3].Value = skc;
                    dataGridView1.Rows[rowid].Cells[4].Value = szh;
                    dataGridView1.Rows[rowid].Cells[5].Value = sbj;
                    dataGridView1.Rows[rowid].Cells["MC"].Value = "";
                    dataGridView1.Rows[rowid].Cells["sjzs"].Value = "";
                    if (getpara.stydkt == "2")
                    {
                        dataGridView1.Rows[rowid].Cells["sjzs"].Value = result["SJZS"].ToString();
                    }
                }

            }

            bscanning = false;
            dataGridView1.SelectAll();
        }

        /// <summary>
        /// For every selected row, renders pages 1 to zsl of the candidate's scan with marks and
        /// saves each page as ksh_page.jpg in Listener.gdir\dzda\sslid\scurksdm\skm. It uses
        /// ikgtgs, kgtwz, kgtbd, kgtzd, zgtstwz, zgtstwzs and zgtstbh as loaded beforehand for the
        /// same subject, and calls getzgtfs for each paper.
        /// </summary>
        private void scdzda(string skm)
        {
            if (dataGridView1.Rows.Count == 0)
            {
                return;
            }
            int zsl = gettxsl(skm);

            if (dataGridView1.SelectedRows.Count > 0)
            {
                string sdzda= "";
                string sFile = "";
                sdzda = Listener.gdir + "\\dzda";

                // While a run is in progress, button10 is the only one of buttons 7 to 10 left
                // enabled. istopflag is reset so a stop request from an earlier run doesn't end
                // this one.
                progressBar1.Maximum = dataGridView1.RowCount;
                progressBar1.Minimum = 0;
                progressBar1.Value = 0;
                progressBar1.Step = 1;
                button7.Enabled = false;
                button8.Enabled = false;
                button9.Enabled = false;
                button10.Enabled = true;
                istopflag = 0;
                ixsflag = 1;
                    int i = 0;
                    // Application.DoEvents below lets pending UI events run between rows, which is
                    // how istopflag can become 1 mid-run. The loop then restores the buttons and
                    // stops before the next row.
                    foreach (DataGridViewRow myrow in dataGridView1.SelectedRows)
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
                        i++;

                        // labtxt, set by button14_Click, is followed by the row position and the
                        // grid's row count.
                        label1.Text = string.Format("{0};{1}/{2}", labtxt, i, dataGridView1.RowCount);

                        progressBar1.PerformStep();
                        Application.DoEvents();
                        string stxt = myrow.Cells[2].Value.ToString();
                        string skh = myrow.Cells[1].Value.ToString();
                        string sbmh = myrow.Cells[0].Value.ToString();
                        string smc = myrow.Cells["mc"].Value.ToString();
                        string scj = "True";

                        if (scj != "True")
                        {
                            continue;
                        }
                        string sbj = myrow.Cells[5].Value.ToString().Trim();
                        sFile = string.Format(@"{0}\{1}\{2}\{3}\", sdzda, getpara.sslid, getpara.scurksdm, skm, sbj);
                        getpara.CheckFilePath(sFile);
                        // The per-paper lists are cleared so nothing from the previous candidate
                        // remains when getzgtfs(sbmh, skm) runs.
                        zgtbz.Clear();
                        zgtstfs.Clear();
                        getzgtfs(sbmh, skm);
                        // The try covers every page of a paper. A failure on any page, such as a
                        // missing list element or an unparsable number, silently skips that
                        // paper's remaining pages and moves to the next row.
                        try
                        {
                            for (int k = 0; k < zsl; k++)
                            {

                                string sfont = Path.Combine(Application.StartupPath, "tmpimg", "FontMark.jpg");
                                string jpgname = string.Format(@"{0}\{1}_{2}.jpg", sFile, skh, k + 1);
                                // Source pages are looked up under Listener.gdir as
                                // sslid\ksdm\skm\bmh\bmh_full_N.jpg, with N = k + 1. A missing
                                // page is skipped and produces no output.
                                string YSDMDZ = string.Format(@"{0}\{1}\{2}\{3}\{4}_full_{5}.jpg", getpara.sslid, getpara.scurksdm, skm, sbmh, sbmh, k + 1);
                                surl = string.Format(@"{0}\{1}", Listener.gdir, YSDMDZ);
                                if (File.Exists(surl))
                                {
                                    // The page is copied to tmpimg\FontMark.jpg and the Bitmap is
                                    // opened on the copy, because GDI+ keeps a lock on the file a
                                    // Bitmap is loaded from. The source stays unlocked, and
                                    // disposing img before the next page lets the copy be
                                    // overwritten.
                                    File.Copy(surl, sfont, true);
                                    // Cloning into 24 bpp RGB gives a non-indexed bitmap, which
                                    // Graphics.FromImage needs because it rejects indexed formats.
                                    using (Bitmap img = new Bitmap(sfont))
                                    using (var imageformat = img.Clone(new Rectangle(0, 0, img.Width, img.Height), System.Drawing.Imaging.PixelFormat.Format24bppRgb))
                                    {
                                    if (indexedPixelFormats.Contains(imageformat.PixelFormat))
                                    {
                                        Bitmap copyBitmap = new Bitmap(imageformat.Width, imageformat.Height);
                                        using (Graphics gr = Graphics.FromImage(copyBitmap))
                                        {
                                            gr.DrawImage(imageformat, 0, 0);
                                        }
                                    }

                                    // All drawing goes directly onto the 24 bpp clone that is
                                    // saved below.
                                    using (Graphics gn = Graphics.FromImage(imageformat))
                                    {

                                        gn.DrawImage(imageformat, 0, 0, imageformat.Width, imageformat.Height);

                                        using (Font font = new System.Drawing.Font("宋体", 24f))
                                        using (Brush FBrush = new SolidBrush(System.Drawing.Color.Red))
                                        {
                                        // Page 1 gets the score summary at y 40: zgtstfs[0] to [2]
                                        // joined, or only zgtstfs[0] when there are no objective
                                        // items. x is 400 when stydkt is '2' and 120 otherwise,
                                        // and zgtstfs must have at least three entries.
                                        if (k == 0)
                                        {
                                            if (getpara.stydkt == "2")
                                            {
                                                string sfs = zgtstfs[0].ToString() + zgtstfs[1].ToString() + zgtstfs[2].ToString();
                                                if (ikgtgs == 0)
                                                {
                                                    sfs = zgtstfs[0].ToString();
                                                }
                                                gn.DrawString(sfs, font, FBrush, 400, 40);
                                            }
                                            else
                                            {
                                                string sfs = zgtstfs[0].ToString() + zgtstfs[1].ToString() + zgtstfs[2].ToString();
                                                if (ikgtgs == 0)
                                                {
                                                    sfs = zgtstfs[0].ToString();
                                                }

                                                gn.DrawString(sfs, font, FBrush, 120, 40);
                                            }
                                        }

                                        //打印客观题答案
                                        for (int n = 0; n < ikgtgs; n++)
                                        {

                                            // Each kgtwz entry is comma-separated, with x in field
                                            // 1, y in field 2 and the page number in field 3; for
                                            // example, "q,350,620,1" draws on page 1 at (350,
                                            // 620). The mark is kgtbd[n], or a tick when it equals
                                            // kgtzd[n].
                                            string sgtwz = kgtwz[n];
                                            string[] array = sgtwz.Split(',');
                                            string sitem = array[3];
                                            int jl = System.Convert.ToInt32(array[1]);
                                            int jt = System.Convert.ToInt32(array[2]);

                                            string sgt = kgtbd[n];
                                            if (kgtbd[n] == kgtzd[n])
                                            {
                                                sgt = "√";
                                            }

                                            if (sitem == (k + 1).ToString())
                                            {
                                                gn.DrawString(sgt, font, FBrush, (float)jl, (float)jt);
                                            }
                                        }

                                        //打印主观题答案
                                        if (getpara.stydkt == "2")
                                        {
                                            // With stydkt '2', page 1 lists the zgtstfs entries
                                            // from index 3 in a column at x 400, starting at y 80
                                            // and stepping by 80.
                                            int jl = 400;
                                            int jt = 80;
                                            int jw = 0;
                                            int jh = 0;

                                            if (k == 0)
                                            {
                                                //打印主观题序列
                                                for (int m = 3; m < zgtstfs.Count; m++)
                                                {

                                                    string stxt1 = zgtstfs[m].ToString();

                                                    gn.DrawString(stxt1, font, FBrush, (float)jl, (float)jt);
                                                    jt = jt + 80;


                                                }
                                            }

                                            //打印主观题批注内容
                                            for (int m = 0; m < zgtbz.Count; m++)
                                            {
                                                // A zgtbz entry reads id,item,score,w%,h%. item
                                                // indexes zgtstwz, whose entry reads
                                                // page:left;top;right;bottom. The score is drawn at
                                                // left + (right - left) × w and top + (bottom - top)
                                                // × h, truncated to int; for example,
                                                // 100;200;500;400 with 30% and 50% gives (220, 300).
                                                string sbz = zgtbz[m];
                                                string[] arraybz = sbz.Split(',');
                                                string sitem = arraybz[1];
                                                int itemid = System.Convert.ToInt32(sitem);

                                                string sbh1 = zgtstwz[itemid].ToString().Split(':')[0];
                                                if (sbh1 == (k + 1).ToString())
                                                {
                                                    string sqzwz = zgtstwz[itemid].ToString();
                                                    string[] arrayqsz = sqzwz.Split(':');
                                                    string sbz1 = arrayqsz[1];

                                                    jl = System.Convert.ToInt32(sbz1.Split(';')[0]);
                                                    jt = System.Convert.ToInt32(sbz1.Split(';')[1]);
                                                    jw = System.Convert.ToInt32(sbz1.Split(';')[2]) - jl;
                                                    jh = System.Convert.ToInt32(sbz1.Split(';')[3]) - jt;
                                                    string szqz = arraybz[2];
                                                    // Replacing % with a space leaves trailing
                                                    // whitespace, which decimal.Parse accepts.
                                                    decimal dw1 = decimal.Parse(arraybz[3].Replace('%', ' ')) / 100;
                                                    decimal dh1 = decimal.Parse(arraybz[4].Replace('%', ' ')) / 100;
                                                    decimal djwz = jl + jw * dw1;
                                                    decimal djhz = jt + jh * dh1;
                                                    int ijwz = decimal.ToInt32(djwz);
                                                    int ijhz = decimal.ToInt32(djhz);
                                                    // When both offsets are zero, the text is moved 40
                                                    // pixels down from the region's top-left corner.
                                                    if (ijwz == jl && ijhz == jt)
                                                    {
                                                        ijhz = jt + 40;
                                                    }
                                                    Font font1 = new System.Drawing.Font("黑体", 40f);
                                                    // Scores containing - or + are drawn at size 24
                                                    // instead of 40.
                                                    if (szqz.Contains("-")|| szqz.Contains("+"))
                                                    {
                                                        font1.Dispose();
                                                        font1 = new System.Drawing.Font("黑体", 24f);
                                                    }
                                                    gn.DrawString(szqz, font1, FBrush, (float)ijwz, (float)ijhz);
                                                    font1.Dispose();

                                                }

                                            }
                                        }
                                        else
                                        {
                                            //打印主观题序列
                                            for (int m = 3; m < zgtstfs.Count; m++)
                                            {

                                                // In this branch, zgtstfs[m] from index 3 pairs with
                                                // zgtstbh[m - 3] and zgtstwz[m - 3]. Each entry is
                                                // drawn at the left and top of its region on the
                                                // page it names.
                                                string sbh = zgtstbh[m-3];
                                                string sqzwz = zgtstwz[m-3].ToString();
                                                string[] arrayqsz = sqzwz.Split(':');
                                                string sitem = arrayqsz[0];

                                                if (sitem == (k + 1).ToString())
                                                {
                                                    string sbz1 = arrayqsz[1];

                                                    int jl1 = System.Convert.ToInt32(sbz1.Split(';')[0]);
                                                    int jt1 = System.Convert.ToInt32(sbz1.Split(';')[1]);
                                                    int jw1 = System.Convert.ToInt32(sbz1.Split(';')[2]);
                                                    int jh1 = System.Convert.ToInt32(sbz1.Split(';')[3]);

                                                    string stxt1 = zgtstfs[m].ToString();

                                                    if (sitem == (k + 1).ToString())
                                                    {
                                                        gn.DrawString(stxt1, font, FBrush, (float)jl1, (float)jt1);
                                                    }
                                                }


                                            }

                                            //打印主观题批注内容
                                            for (int m = 0; m < zgtbz.Count; m++)
                                            {
                                                // Annotations are placed by matching id and item
                                                // against every zgtstwzs entry, which reads
                                                // id,item,field,page:left;top;right;bottom. Each
                                                // entry is parsed before the match test, so one
                                                // malformed entry ends the paper. Positions follow
                                                // the same percentage rule as above, with a
                                                // 100-point font, or 24 for scores containing - or
                                                // +.
                                                string sbz = zgtbz[m];
                                                string[] arraybz = sbz.Split(',');
                                                string sbh = arraybz[0];
                                                string sitem = arraybz[1];
                                                decimal dw1 = decimal.Parse(arraybz[3].Replace('%', ' ')) / 100;
                                                decimal dh1 = decimal.Parse(arraybz[4].Replace('%', ' ')) / 100;

                                                string szqz = arraybz[2];

                                                for (int m1 = 0; m1 < zgtstwzs.Count; m1++)
                                                {
                                                    string sbh1 = zgtstwzs[m1].ToString().Split(',')[0];
                                                    string sitem1 = zgtstwzs[m1].ToString().Split(',')[1];
                                                    string sim1 = zgtstwzs[m1].ToString().Split(',')[2];

                                                    string sqzwz = zgtstwzs[m1].ToString().Split(',')[3];
                                                    string[] arrayqsz = sqzwz.Split(':');
                                                    string sitem2 = arrayqsz[0];

                                                    string[] arraylry = arrayqsz[1].Split(';');
                                                    int jl = System.Convert.ToInt32(arraylry[0]);
                                                    int jt = System.Convert.ToInt32(arraylry[1]);
                                                    int jw = System.Convert.ToInt32(arraylry[2]) - jl;
                                                    int jh = System.Convert.ToInt32(arraylry[3]) - jt;

                                                    if (sbh == sbh1 && sitem == sitem1)
                                                    {
                                                        if (sitem2 == (k + 1).ToString())
                                                        {

                                                            decimal djwz = jl + jw * dw1;
                                                            decimal djhz = jt + jh * dh1;
                                                            int ijwz = decimal.ToInt32(djwz);
                                                            int ijhz = decimal.ToInt32(djhz);

                                                            if (ijwz == jl && ijhz == jt)
                                                            {
                                                                ijhz = jt + 40;
                                                            }
                                                            Font font1 = new System.Drawing.Font("黑体", 100f);
                                                            if (szqz.Contains("-") || szqz.Contains("+"))
                                                            {
                                                                font1.Dispose();
                                                                font1 = new System.Drawing.Font("黑体", 24f);
                                                            }
                                                            gn.DrawString(szqz, font1, FBrush, (float)ijwz, (float)ijhz);
                                                            font1.Dispose();
                                                        }
                                                    }
                                                }


                                            }
                                        }
                                        }
                                    }
                                    // The marked page is saved as JPEG. On Windows the separator
                                    // replacement changes nothing.
                                    imageformat.Save(jpgname.Replace('\\', Path.DirectorySeparatorChar), ImageFormat.Jpeg);
                                    }
                                }


                            }
                        }
                        catch
                        {

                        }

                    }
                // Reached after all selected rows are done or after a stop; the buttons return to
                // their idle state.
                ixsflag = 0;
                button7.Enabled = true;
                button8.Enabled = true;
                button9.Enabled = true;
                button10.Enabled = false;

            }
        }


        /// <summary>
        /// Runs scdzda for each subject in getpara.lcurkmdm, with label1 showing progress as
        /// i/count:name. Nothing runs when Listener.gdir is empty, and button2 is disabled for the
        /// run.
        /// </summary>
        private void button14_Click(object sender, EventArgs e)
        {
            if (Listener.gdir == "")
            {
                return;
            }
            button2.Enabled = false;

            try
            {
                for(int i = 0; i < getpara.lcurkmdm.Count; i++)
                {
                    // A failure in one subject is caught here and the next subject starts.
                    try
                    {

                        string scurkmdm = getpara.lcurkmdm[i].ToString();
                        string scurkmmc = getpara.lcurkmmc[i].ToString();
                        labtxt = string.Format("{0}/{1}:{2}", i + 1, getpara.lcurkmdm.Count, scurkmmc);
                        label1.Text = labtxt;
                        iusergs = getyhxx();
                        // The loaders run in this order because getks fills and selects the grid,
                        // and scdzda then reads it together with the user, item and position data
                        // loaded just before. scdzda uses ikgtgs when drawing objective marks.
                        izgtgs = getzgtxx(scurkmdm);
                        ikgtgs = getkgtxx(scurkmdm);
                        getzgtwz(scurkmdm);
                        getzgtwzs(scurkmdm);
                        getks(scurkmdm);
                        scdzda(scurkmdm);
                        // When istop2 is 1, the run ends after the current subject and the flag is
                        // reset.
                        if (istop2 == 1)
                        {
                            istop2 = 0;
                            break;
                        }
                    }
                    catch
                    {

                    }

                }
            }
            catch
            {

            }

           
           

            
        }


        /// <summary>
        /// Fills zzdm_kmcjb and returns its count. With comboBox1 on 全部, it fetches every distinct
        /// zzdm of scanned rows (smzt = '1') in the current subject. Otherwise it takes the text
        /// before the first underscore of the box; for example, 0101_Name gives 0101. On a failed
        /// reply the list stays empty and 0 is returned.
        /// </summary>
        private int getzzdmfromkmcjb()
        {
            zzdm_kmcjb.Clear();
            string szzdm = comboBox1.Text;
            if (szzdm == "全部")
            {
                smysql = string.Format("select distinct(zzdm) from {0}.t_{1}_{2}_kmcjb where smzt = '1'  ", getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm);


                surl = string.Format("{0}/CloudMarking/webService_select.do", getpara.strServerIp);
                spostString = string.Format("yhzh={0}&token={1}&sql={2}", getpara.strDbUser, getpara.stoken, smysql);

                if (getpara.bencryption == true)
                {
                    smysql = getpara.DES(smysql, "CHANGEME");
                    spostString = string.Format("yhzh={0}&token={1}&sql={2}&encryption=1", getpara.strDbUser, getpara.stoken, smysql);
                }

                bpostData = Encoding.UTF8.GetBytes(spostString);
                webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");

                bresponseData = webClient.UploadData(surl, "POST", bpostData); //得到返回字符流   
                srcString = Encoding.UTF8.GetString(bresponseData);//解码   

                jsonStr = srcString;
                JO = JsonConvert.DeserializeObject(jsonStr) as JObject;
                resultarr = (JArray)JO["result"];
                sres = (string)JO["res"];
                smsg = (string)JO["msg"];
                if (sres != "True")
                {

                    MessageBox.Show(smsg);
                }
                else
                {
                    for (int j = 0; j < resultarr.Count; j++)
                    {
                        JObject result = (JObject)resultarr[j];
                        string szzdm1 = result["zzdm"].ToString();

                        zzdm_kmcjb.Add(szzdm1);
                    }

                }
            }
            else
            {
                try
                {
                    szzdm = szzdm.Split('_')[0];
                    zzdm_kmcjb.Add(szzdm);
                }
                catch
                {

                }
            }
            return zzdm_kmcjb.Count;
        }

        /// <summary>
        /// Replaces bmh_kmcjb with the bmh of every scanned row whose zzdm equals szzdm and returns
        /// the count. The list is empty after a failed reply.
        /// </summary>
        private int getbmhfromkmcjb(string szzdm)
        {
            bmh_kmcjb.Clear();
            smysql = string.Format("select bmh from {0}.t_{1}_{2}_kmcjb where smzt = '1' and zzdm = '{3}'  ", getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, sqlescape(szzdm));


            surl = string.Format("{0}/CloudMarking/webService_select.do", getpara.strServerIp);
            spostString = string.Format("yhzh={0}&token={1}&sql={2}", getpara.strDbUser, getpara.stoken, smysql);

            if (getpara.bencryption == true)
            {
                smysql = getpara.DES(smysql, "CHANGEME");
                spostString = string.Format("yhzh={0}&token={1}&sql={2}&encryption=1", getpara.strDbUser, getpara.stoken, smysql);
            }

            bpostData = Encoding.UTF8.GetBytes(spostString);
            webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");

            bresponseData = webClient.UploadData(surl, "POST", bpostData); //得到返回字符流   
            srcString = Encoding.UTF8.GetString(bresponseData);//解码   

            jsonStr = srcString;
            JO = JsonConvert.DeserializeObject(jsonStr) as JObject;
            resultarr = (JArray)JO["result"];
            sres = (string)JO["res"];
            smsg = (string)JO["msg"];
            if (sres != "True")
            {

                MessageBox.Show(smsg);
            }
            else
            {
                for (int j = 0; j < resultarr.Count; j++)
                {
                    JObject result = (JObject)resultarr[j];
                    string szzdm1 = result["bmh"].ToString();

                    bmh_kmcjb.Add(szzdm1);
                }

            }
            return bmh_kmcjb.Count;
        }

        /// <summary>
        /// Replaces bmh_kmcjb with up to icount scanned rows with DZDABZ = '0', each stored as
        /// "bmh,ksh". It shares the list with getbmhfromkmcjb, so calling either one discards the
        /// other's results.
        /// </summary>
        private int getbmhkshfromkmcjb(int icount)
        {
            bmh_kmcjb.Clear();
            // icount is an int, so it goes into LIMIT as plain digits, and 0 yields no rows.
            smysql = string.Format("select bmh ,ksh from {0}.t_{1}_{2}_kmcjb where smzt = '1' and DZDABZ = '0' limit {3}  ", getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm,icount);


            surl = string.Format("{0}/CloudMarking/webService_select.do", getpara.strServerIp);
            spostString = string.Format("yhzh={0}&token={1}&sql={2}", getpara.strDbUser, getpara.stoken, smysql);

            if (getpara.bencryption == true)
            {
                smysql = getpara.DES(smysql, "CHANGEME");
                spostString = string.Format("yhzh={0}&token={1}&sql={2}&encryption=1", getpara.strDbUser, getpara.stoken, smysql);
            }

            bpostData = Encoding.UTF8.GetBytes(spostString);
            webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");

            bresponseData = webClient.UploadData(surl, "POST", bpostData); //得到返回字符流   
            srcString = Encoding.UTF8.GetString(bresponseData);//解码   

            jsonStr = srcString;
            JO = JsonConvert.DeserializeObject(jsonStr) as JObject;
            resultarr = (JArray)JO["result"];
            sres = (string)JO["res"];
            smsg = (string)JO["msg"];
            if (sres != "True")
            {

                MessageBox.Show(smsg);
            }
            else
            {
                for (int j = 0; j < resultarr.Count; j++)
                {
                    JObject result = (JObject)resultarr[j];
                    string szzdm1 = string.Format("{0},{1}", result["bmh"].ToString(), result["ksh"].ToString());

                    bmh_kmcjb.Add(szzdm1);
                }

            }
            return bmh_kmcjb.Count;
        }


        /// <summary>
        /// 读取文件
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public byte[] ReadAllBytes(string fileName)
        {
            // The buffer is sized to the file length and filled by a single Read call. The stream
            // is closed before the buffer is returned.
            byte[] buffer = null;
            using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                buffer = new byte[fs.Length];
                fs.Read(buffer, 0, (int)fs.Length);
            }
            return buffer;
        }

    }
}

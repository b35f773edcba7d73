/*
 * Builds SQL queries from the current exam and subject codes, posts them to the server's select
 * web service, and lists the returned candidate records in dataGridView2; it also downloads page
 * images for selected rows and uploads scanned images and format files to the image server.
 * button18_Click is the entry point for the listings, choosing one from the text of comboBox2. The
 * listing methods share form fields (smysql, surl, spostString, JO, resultarr, sres, smsg) and
 * leave them holding the last request and response. The upload methods queue entries in
 * gvar.filepaths, open the image server link and poll until that queue is empty or a time limit
 * passes. btjflag is set false while an action runs and, in most handlers, set back to true
 * afterwards.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Windows.Forms;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;

namespace HTTPScan
{
    public partial class Formsjsb : Form
    {
        /// <summary>
        /// Lists records whose scan row has csbz '0', narrowed by the organisation chosen in
        /// comboBox1. When bsbksh is false, only bmh is queried, so every other grid column stays
        /// empty. Entry 0 of comboBox1 means no single organisation; any other entry selects one
        /// code.
        /// </summary>
        private void wsc()
        {

            dataGridView2.Rows.Clear();

            dataGridView2.Rows.Clear();
            if (this.comboBox1.SelectedIndex == 0)
            {
                if (getpara.bsbksh)
                {
                    // A user with no organisation code of their own is limited to the codes in
                    // zzdmofxq. FormMain2.szzdmofxq is placed right after "in", so it must already
                    // be a bracketed, quoted list.
                    if (getpara.scuruserzzdm == "" && getpara.zzdmofxq.Count > 0)
                    {
                        smysql = string.Format("select a.ksh,a.bmh,a.xm ,a.kc,a.zh,a.zzdm,a.bj,b.smyh from {0}.t_{1}_{2}_kmcjb a, {0}.t_{1}_{2}_smb b where a.bmh = b.bmh and b.csbz = '0' and b.sbbz <'3' and a.zzdm in {3} ", getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, FormMain2.szzdmofxq);
                    }
                    else
                    {
                        smysql = string.Format("select a.ksh,a.bmh,a.xm ,a.kc,a.zh,a.zzdm,a.bj,b.smyh from {0}.t_{1}_{2}_kmcjb a, {0}.t_{1}_{2}_smb b where a.bmh = b.bmh and b.csbz = '0' and b.sbbz <'3' ", getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm);

                    }
                }
                else
                {

                    smysql = string.Format("select bmh from {0}.t_{1}_{2}_smb where csbz = '0' ", getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm);
                }
            }
            else
            {
                // comboBox1 entry 0 is reserved for "all", so the code list is indexed one lower;
                // for example, SelectedIndex 3 picks zzdm[2].
                string selectzzdm = getpara.zzdm[this.comboBox1.SelectedIndex - 1];
                if (getpara.scuruserzzdm == "" && getpara.zzdmofxq.Count > 0)
                {
                    // The same one-lower offset applies when the user's choices come from zzdmofxq
                    // instead of zzdm.
                    selectzzdm = getpara.zzdmofxq[this.comboBox1.SelectedIndex - 1];
                }
                if (getpara.bsbksh)
                {
                    smysql = string.Format("select a.ksh,a.bmh,a.xm ,a.kc,a.zh,a.zzdm,a.bj,b.smyh from {0}.t_{1}_{2}_kmcjb a, {0}.t_{1}_{2}_smb b where a.bmh = b.bmh and b.csbz = '0' and b.sbbz <'3'  and a.zzdm = '{3}' ", getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, selectzzdm);
                }
                else
                {
                    smysql = string.Format("select bmh from {0}.t_{1}_{2}_smb where csbz = '0' ", getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm);

                }
            }
            // The query text travels in the sql field of a form-encoded body, together with the
            // account name and token.
            surl = string.Format("{0}/CloudMarking/webService_select.do", getpara.strServerIp);
            spostString = string.Format("yhzh={0}&token={1}&sql={2}", getpara.strDbUser, getpara.stoken, smysql);


            //为了保证查询语句密文传输，这里加密后由服务器解密，加密解密密钥，两端应相同
            if (getpara.bencryption)
            {
                smysql = getpara.DES(smysql, "<deskey>");
                // The body is rebuilt so that the encrypted query replaces the plain one placed in
                // it above, and encryption=1 tells the server to decrypt it.
                spostString = string.Format("yhzh={0}&token={1}&sql={2}&encryption=1", getpara.strDbUser, getpara.stoken, smysql);
            }

            bpostData = Encoding.UTF8.GetBytes(spostString);

            webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
            // UploadData blocks until the server answers. Network errors are not caught here, so
            // they are raised to the caller.
            bresponseData = webClient.UploadData(surl, "POST", bpostData);

            //解码web服务器返回的二进制数据码为可进行识别的文本字符串
            srcString = Encoding.UTF8.GetString(bresponseData);
            jsonStr = srcString;

            //反序例化流并中取相应的数据项
            JO = JsonConvert.DeserializeObject(jsonStr) as JObject;
            // The reply must be a JSON object with a "result" array and "res" and "msg" strings. A
            // reply that is not an object leaves JO null, and the next lines would then throw.
            resultarr = (JArray)JO["result"];
            sres = (string)JO["res"];
            smsg = (string)JO["msg"];

            // The comparison is exact and case-sensitive. On any other value, the message is shown
            // and the grid stays empty, since it was cleared at the start.
            if (sres != "True")
            {
                MessageBox.Show(smsg);
                return;
            }

            for (int i = 0; i < resultarr.Count; i++)
            {
                JObject JOsj = (JObject)resultarr[i];
                // Every result object must carry bmh. The other keys are read only when bsbksh is
                // set, which matches the columns the query selected; a missing key makes ToString
                // throw.
                string sbmh = JOsj["bmh"].ToString();

                string ksh = "";
                string xm = "";
                string kc = "";
                string zh = "";
                string zzdm = "";
                string bj = "";
                string zzmc = "";
                string smyh = "";
                if (getpara.bsbksh)
                {
                    ksh = JOsj["ksh"].ToString();
                    xm = JOsj["xm"].ToString();
                    kc = JOsj["kc"].ToString();
                    zh = JOsj["zh"].ToString();
                    zzdm = JOsj["zzdm"].ToString();
                    zzmc = getzzmc(zzdm);
                    bj = JOsj["bj"].ToString();
                    smyh = JOsj["smyh"].ToString();
                }
                // sqflag is never given another value, so column 3 is always false in this
                // listing. The student-answer download skips rows whose column 3 is not true.
                string sqflag = "";
                int index = dataGridView2.Rows.Add();
                dataGridView2.Rows[index].Cells[0].Value = ksh;
                dataGridView2.Rows[index].Cells[1].Value = xm;
                dataGridView2.Rows[index].Cells[2].Value = sbmh;
                if (sqflag == "1")
                {
                    dataGridView2.Rows[index].Cells[3].Value = true;
                }
                else
                {
                    dataGridView2.Rows[index].Cells[3].Value = false;
                }
                dataGridView2.Rows[index].Cells[4].Value = zzmc;
                dataGridView2.Rows[index].Cells[5].Value = bj;
                dataGridView2.Rows[index].Cells[6].Value = kc;
                dataGridView2.Rows[index].Cells[7].Value = zh;
                // Column 8 is always left blank in this listing; column 9 holds smyh from the scan
                // table.
                string kssjstr = "";
                dataGridView2.Rows[index].Cells[8].Value = kssjstr;
                dataGridView2.Rows[index].Cells[9].Value = smyh;
            }


        }

        /// <summary>
        /// Lists records whose scan row has sbbz '2', joined with the score table and narrowed to
        /// zzdmofxq for users without their own code. The dispatcher calls this only when bsbksh is
        /// set, so the detail fields below are filled.
        /// </summary>
        private void wfsb_1()
        {

            dataGridView2.Rows.Clear();
            if (getpara.scuruserzzdm == "" && getpara.zzdmofxq.Count > 0)
            {
                smysql = string.Format("select a.ksh,a.bmh,a.xm ,a.kc,a.zh,a.zzdm,a.smzt,a.bj from {0}.t_{1}_{2}_kmcjb a, {0}.t_{1}_{2}_smb b where a.bmh = b.bmh and b.sbbz ='2' and a.zzdm in {3} ", getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, FormMain2.szzdmofxq);
            }
            else
            {
                smysql = string.Format("select a.ksh,a.bmh,a.xm ,a.kc,a.zh,a.zzdm,a.smzt,a.bj from {0}.t_{1}_{2}_kmcjb a, {0}.t_{1}_{2}_smb b where a.bmh = b.bmh and b.sbbz ='2' ", getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm);
            }
            surl = string.Format("{0}/CloudMarking/webService_select.do", getpara.strServerIp);
            spostString = string.Format("yhzh={0}&token={1}&sql={2}", getpara.strDbUser, getpara.stoken, smysql);


            //为了保证查询语句密文传输，这里加密后由服务器解密，加密解密密钥，两端应相同
            if (getpara.bencryption)
            {
                smysql = getpara.DES(smysql, "<deskey>");
                spostString = string.Format("yhzh={0}&token={1}&sql={2}&encryption=1", getpara.strDbUser, getpara.stoken, smysql);
            }

            bpostData = Encoding.UTF8.GetBytes(spostString);

            webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
            bresponseData = webClient.UploadData(surl, "POST", bpostData);

            //解码web服务器返回的二进制数据码为可进行识别的文本字符串
            srcString = Encoding.UTF8.GetString(bresponseData);
            jsonStr = srcString;

            //反序例化流并中取相应的数据项
            JO = JsonConvert.DeserializeObject(jsonStr) as JObject;
            resultarr = (JArray)JO["result"];
            sres = (string)JO["res"];
            smsg = (string)JO["msg"];

            if (sres != "True")
            {
                MessageBox.Show(smsg);
                return;
            }


            for (int i = 0; i < resultarr.Count; i++)
            {
                JObject JOsj = (JObject)resultarr[i];
                string sbmh = JOsj["bmh"].ToString();

                string ksh = "";
                string xm = "";
                string kc = "";
                string zh = "";
                string zzdm = "";
                string bj = "";
                string zzmc = "";
                string smzt = "";
                if (getpara.bsbksh)
                {
                    ksh = JOsj["ksh"].ToString();
                    xm = JOsj["xm"].ToString();
                    kc = JOsj["kc"].ToString();
                    zh = JOsj["zh"].ToString();
                    zzdm = JOsj["zzdm"].ToString();
                    zzmc = getzzmc(zzdm);
                    bj = JOsj["bj"].ToString();
                    smzt = JOsj["smzt"].ToString();
                }
                int index = dataGridView2.Rows.Add();
                dataGridView2.Rows[index].Cells[0].Value = ksh;

                dataGridView2.Rows[index].Cells[1].Value = xm;
                dataGridView2.Rows[index].Cells[2].Value = sbmh;
                // Column 3 is checked when smzt is "1". That checkbox is what makes the
                // student-answer download include the row.
                if (smzt == "1")
                {
                    dataGridView2.Rows[index].Cells[3].Value = true;
                }
                else
                {
                    dataGridView2.Rows[index].Cells[3].Value = false;
                }
                dataGridView2.Rows[index].Cells[4].Value = zzmc;
                dataGridView2.Rows[index].Cells[5].Value = bj;
                dataGridView2.Rows[index].Cells[6].Value = kc;
                dataGridView2.Rows[index].Cells[7].Value = zh;
                // Column 8 is always blank here, and column 9 is not set.
                string sqflag = "";
                dataGridView2.Rows[index].Cells[8].Value = sqflag;
            }

        }
        /// <summary>
        /// Clears both result grids, shows dataGridView2 and runs the listing that matches
        /// comboBox2's text, returning after the first match. Any text that matches none of the
        /// listed options falls through to sykscx.
        /// </summary>
        private void button18_Click(object sender, EventArgs e)
        {
            btjflag = false;
            dataGridView2.Rows.Clear();
            dataGridView3.Rows.Clear();
            dataGridView3.Visible = false;
            dataGridView2.Visible = true;
            if (this.comboBox2.Text == "已扫")
            {
                this.button7_Click(null, null);
                return;
            }
            if (comboBox2.Text == "未扫")
            {
                this.button6_Click(null, null);
                return;
            }
            if (this.comboBox2.Text == "未识别")
            {
                this.button13_Click(null, null);
                return;
            }

            if (this.comboBox2.Text == "OMR必检")
            {
                this.omrbj();
                if (dataGridView2.RowCount > 0)
                {
                    return;
                }
                return;
            }
            if (this.comboBox2.Text == "未切分")
            {
                this.wqf();
                return;
            }

            if (this.comboBox2.Text == "未上传")
            {
                this.wsc();
                return;
            }

            if (this.comboBox2.Text == "无法识别")
            {
                if (getpara.bsbksh)
                {
                    this.wfsb_1();
                    return;
                }
                this.button8_Click(null, null);
                return;
            }

            if (this.comboBox2.Text == "OMR修改")
            {
                this.omrxg();
                return;
            }

            // This listing fills dataGridView3, so the two grids swap visibility before pysj runs.
            if (this.comboBox2.Text == "评阅数据")
            {
                dataGridView2.Visible = false;
                dataGridView3.Visible = true;
                this.pysj();
                return;
            }

            // The voided-record and OMR_H listings fill dataGridView1 instead, so the pending SQL
            // list and that grid are cleared first. ierrshowflag is set to 4 only for the voided
            // list.
            if (this.comboBox2.Text == "已作废")
            {
                btjflag = false;
                pstrSqls.Clear();
                dataGridView1.Rows.Clear();
                getyzf();
                getpara.ierrshowflag = 4;

                int x = dataGridView1.Rows.Count;

                return;
            }

            if (this.comboBox2.Text == "OMR_H拒识")
            {
                btjflag = false;
                pstrSqls.Clear();
                dataGridView1.Rows.Clear();
                omr_h_js();
                int x = dataGridView1.Rows.Count;

                return;
            }

            sykscx();


        }

        private void timer1_Tick(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Asks for confirmation and then for the FormVermm login. Only if that login succeeds is
        /// the REG command with the trailing code 7 sent to the image server. btjflag is set back
        /// to true whatever the answers were.
        /// </summary>
        private void button19_Click(object sender, EventArgs e)
        {
            btjflag = false;
            DialogResult result = MessageBox.Show(this, "您确定要重新对应考生号吗?重新对应考生号将清除原来所有的工作!", "提示", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
            if (result == DialogResult.Yes)
            {
                FormVermm fm = new FormVermm();
                fm.StartPosition = FormStartPosition.CenterParent;
                fm.ShowDialog();
                if (fm.bLogin)
                {
                    // The command is comma-separated: the verb, then sslid, exam code, subject
                    // code and a final code. The re-recognise menu sends the same verb with 0.
                    string sucmdstr = string.Format("REG,{0},{1},{2},7", getpara.sslid, getpara.scurksdm, getpara.scurkmdm);
                    bool bresult = gvar.sendcmdtoserver(sucmdstr);
                    if (!bresult)
                    {
                        MessageBox.Show("联接图像服务器失败！");
                    }


                }
            }
            btjflag = true;
        }
        /// <summary>
        /// Loads records with getwdyjl2 into dataGridView1 and steps through them in order. For
        /// each row it clears pstrSqls, shows the row through ErrKeyImgShow and runs updateres. The
        /// loop stops early when issqx becomes 1, and resets it to 0 so the next run starts fresh.
        /// </summary>
        private void button20_Click(object sender, EventArgs e)
        {
            btjflag = false;
            pstrSqls.Clear();
            dataGridView1.Rows.Clear();
            this.getwdyjl2();
            getpara.ierrshowflag = 1;
            for (int i = 0; i < dataGridView1.Rows.Count; i++)
            {
                pstrSqls.Clear();
                ErrKeyImgShow(i);
                updateres();
                if (issqx == 1)
                {
                    issqx = 0;
                    break;
                }
            }
            btjflag = true;
        }
        /// <summary>
        /// For each selected row of dataGridView1, downloads getpara.icurtxsl full-page images into
        /// the chosen folder. The files are named from bmh (cell 0) and the page number.
        /// </summary>
        private void 下载图像ToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            if (dataGridView1.Rows.Count == 0)
            {
                return;
            }
            if (dataGridView1.SelectedRows.Count > 0)
            {
                string spath;
                FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
                if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
                {
                    spath = folderBrowserDialog.SelectedPath;
                }
                else
                {
                    return;
                }
                foreach (DataGridViewRow dr in dataGridView1.SelectedRows)
                {
                    dr.Cells[1].Value.ToString();
                    string sbmh = dr.Cells[0].Value.ToString();
                    string ds;
                    ds = "True";
                    if (ds != "True")
                    {
                        continue;
                    }
                    int icout = getpara.icurtxsl;
                    string lpath = "";
                    string serverpath = "";
                    for (int k = 0; k < icout; k++)
                    {
                        // The argument order swaps the placeholders: for bmh 1001 and k = 1, the
                        // local file is "<folder>\1001_full_2.jpg".
                        lpath = string.Format("{0}\\{2}_full_{1}.jpg", spath, k + 1, sbmh);
                        // The server path uses backslashes and is appended to txfwqdz after a "/".
                        // For example, page 2 of bmh 1001 is requested as
                        // "<txfwqdz>/<sslid>\<ksdm>\<kmdm>\1001\1001_full_2.jpg".
                        serverpath = string.Format("{0}\\{1}\\{2}\\{3}\\{4}_full_{5}.jpg", getpara.sslid, getpara.scurksdm, getpara.scurkmdm, sbmh, sbmh, k + 1);
                        surl = string.Format("{0}/{1}", getpara.txfwqdz, serverpath);
                        downloadfile(surl, lpath);
                    }
                }
                MessageBox.Show("下载结束！");
            }
        }

        /// <summary>
        /// After confirmation and the FormVermm login, resets sbbz and dybz to '0' for the selected
        /// rows of dataGridView1. It then sends the REG command with code 0. Nothing runs unless at
        /// least one row is selected, which the list-building below needs.
        /// </summary>
        private void 重新识别ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            btjflag = false;
            string stishi = string.Format("您确定要重新识别选中的异常考生号的记录吗?", this.comboBox1.Text);
            string sqlstr = "";
            List<string> ssqls = new List<string>();
            ssqls.Clear();
            DialogResult result = MessageBox.Show(this, stishi, "提示", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
            if (result == DialogResult.Yes)
            {
                FormVermm fm = new FormVermm();
                fm.StartPosition = FormStartPosition.CenterParent;
                fm.ShowDialog();
                if (fm.bLogin && dataGridView1.SelectedRows.Count > 0)
                {
                    string sbmhs = "(";
                    foreach (DataGridViewRow dr in dataGridView1.SelectedRows)
                    {
                        string sbmh = dr.Cells[0].Value.ToString();
                        // Each bmh is quoted, with any single quote doubled, and followed by a
                        // comma. Rows A and B give "('A','B',", and the Substring below drops the
                        // last comma to make "('A','B')".
                        sbmhs = string.Format("{0}'{1}',", sbmhs, sbmh.Replace("'", "''"));
                    }
                    sbmhs = string.Format("{0})", sbmhs.Substring(0, sbmhs.Length - 1));
                    sqlstr = string.Format("update {0}.t_{1}_{2}_smb set sbbz = '0',dybz = '0' where  bmh in {3} ", getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, sbmhs);
                    ssqls.Add(sqlstr);
                    runupdatesqls(ssqls);
                    string sucmdstr = string.Format("REG,{0},{1},{2},0", getpara.sslid, getpara.scurksdm, getpara.scurkmdm);
                    bool bresult = gvar.sendcmdtoserver(sucmdstr);
                    if (!bresult)
                    {
                        MessageBox.Show("联接图像服务器失败！");
                    }
                }
            }
            btjflag = true;
        }

        /// <summary>
        /// 去除汉字
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
         public static String Deletezw(String str)
        {
            // The input is returned unchanged unless it holds a character in the range U+4E00 to
            // U+9FA5. In that case the text is rebuilt from only the characters outside that
            // range, so "高一3" becomes "3". A null str makes Regex.IsMatch throw.
            String jstr = str;
            if (System.Text.RegularExpressions.Regex.IsMatch(str, @"[\u4e00-\u9fa5]"))
            {
                jstr = string.Empty;
                char[] stringChar = str.ToCharArray();
                for (int i = 0; i < stringChar.Length; i++)
                {
                    if (stringChar[i] < 0x4E00 || stringChar[i] > 0x9fa5)
                        jstr += stringChar[i];
                }
            }
            return jstr;

        }

         /// <summary>
         /// For each selected row of dataGridView2 whose column 3 is checked, saves that
         /// candidate's full pages and the images named in zgtstqys into a folder per class and
         /// candidate. getzgtxx and getzgtwz run before zgtstqys is read, even when no row is
         /// selected.
         /// </summary>
         private void 下载学生作答ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (dataGridView2.Rows.Count == 0)
            {
                return;
            }
            getzgtxx();
            getzgtwz();
            if (dataGridView2.SelectedRows.Count > 0)
            {
                string sfilepath = "";
                string spath = "";
                FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
                if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
                {
                    spath = folderBrowserDialog.SelectedPath;
                }
                else
                {
                    return;
                }
                // The bar advances once per selected row, including rows that are skipped.
                // DoEvents lets it repaint during the blocking downloads.
                progressBar1.Maximum = dataGridView2.SelectedRows.Count;
                progressBar1.Minimum = 0;
                progressBar1.Value = 0;
                progressBar1.Step = 1;

                foreach (DataGridViewRow dr in dataGridView2.SelectedRows)
                {
                    progressBar1.PerformStep();
                    Application.DoEvents();
                    string sksh = dr.Cells[0].Value.ToString();
                    string sxm = dr.Cells[1].Value.ToString().Trim();
                    string sbmh = dr.Cells[2].Value.ToString();
                    string sbz = dr.Cells[3].Value.ToString();
                    // The class text is cleaned for use as a folder name. "班" and the other
                    // characters in Deletezw's range are removed, and numeric text is parsed to
                    // drop leading zeros, so "03班" becomes "3". Text that does not parse stays as
                    // it is, because the conversion error is caught and ignored.
                    string sbj = dr.Cells[5].Value.ToString().Trim().Replace("班","");
                    sbj = Deletezw(sbj);
                    try
                    {
                        int iv = Convert.ToInt32(sbj);
                        sbj=iv.ToString();
                    }
                    catch { }

                    if (sbz != "True")
                    {
                        continue;
                    }
                    // The folder is <chosen>\<sslid><ksdm>_<kmdm>\<kmdm>\<class>\<ksh>_<xm>\, with
                    // the subject code used twice. CheckFilePath is called on it before any
                    // download.
                    sfilepath = string.Format("{0}\\{1}{2}_{3}\\{3}\\{4}\\{5}_{6}\\", spath, getpara.sslid, getpara.scurksdm, getpara.scurkmdm, sbj,sksh,sxm);
                    getpara.CheckFilePath(sfilepath);

                    string lpath = sfilepath + "\\ full-1.jpg";
                    string serverpath = string.Format("{0}\\{1}\\{2}\\{3}\\{4}_full_1.jpg", getpara.sslid, getpara.scurksdm, getpara.scurkmdm, sbmh, sbmh);
                    int icout = getpara.icurtxsl;

                    for (int k = 0; k < icout; k++)
                    {

                        // Pages are saved locally as full-1.jpg, full-2.jpg and so on, up to
                        // icurtxsl, while the server side keeps the <bmh>_full_<n>.jpg naming.
                        lpath = string.Format("{0}\\full-{1}.jpg", sfilepath, k + 1);
                        serverpath = string.Format("{0}\\{1}\\{2}\\{3}\\{4}_full_{5}.jpg", getpara.sslid, getpara.scurksdm, getpara.scurkmdm, sbmh, sbmh, k + 1);
                        surl = string.Format("{0}/{1}", getpara.txfwqdz, serverpath);
                        downloadfile(surl, lpath);
                    }
                    for (int k = 0; k < zgtstqys.Count; k++)
                    {
                        // Each zgtstqys entry becomes both the local file name and the suffix of
                        // the server file <bmh>_<entry>.jpg.
                        lpath = string.Format("{0}\\{1}.jpg", sfilepath, zgtstqys[k].ToString());
                        serverpath = string.Format("{0}\\{1}\\{2}\\{3}\\{4}_{5}.jpg", getpara.sslid, getpara.scurksdm, getpara.scurkmdm, sbmh, sbmh, zgtstqys[k].ToString());
                        surl = string.Format("{0}/{1}", getpara.txfwqdz, serverpath);
                        downloadfile(surl, lpath);
                    }

                }
                MessageBox.Show("下载结束！");
            }
        }

         /// <summary>
         /// Loads a format file through LoadDll and writes each page image of its first sub id
         /// under the local scan path. It uploads those images, then copies and uploads the format
         /// file itself. It returns false only when ReadSubFile fails; connection failures and
         /// timeouts are reported through message boxes. sbdgsname is cleared first and set to the
         /// copied file's path only when that last upload queue empties in time.
         /// </summary>
         private bool sendbuffile(string ssubfile)
         {
             sbdgsname = "";
             int igs = FormMain.getgsxx();
             LoadDll.InitDll();
             int lret = LoadDll.ReadSubFile(ssubfile);
             if (lret < 0)
             {
                 MessageBox.Show("加载格式文件失败");
                 return false;
             }


             // An empty scan path is filled from getdriverinfo and saved to the SCAN section of
             // the INI file, so later calls reuse it.
             if (getpara.ScanFilePath == "")
             {
                 getpara.ScanFilePath = getpara.getdriverinfo();
                 getpara.WriteIni("SCAN", "ScanFilePath", getpara.ScanFilePath);
             }
             int i = 0;
             int pageid = 0;
             int subid = 0;
             // When getgsxx returns a positive value, the page files and the copied format file
             // all use this 32-hex-digit GUID as their base name. Otherwise the pages are named
             // "sample".
             string ds = Guid.NewGuid().ToString("N");
             string spdstr = "";
             string sfilepath = "";
             int ipgsl = 0;
             string sxs = "";
             string sfilepath2 = string.Format("{0}\\{1}\\{2}\\{3}\\", getpara.ScanFilePath, getpara.sslid, getpara.scurksdm, getpara.scurkmdm);

             if ((subid = LoadDll.GetNextSubId(0)) > 0)
             {
                 // Page ids are fetched by a rising index until GetNextPageId returns zero or
                 // less. ipgsl counts every page id, even one whose image read returns nothing.
                 while ((pageid = LoadDll.GetNextPageId((byte)subid, i)) > 0)
                 {
                     // The shared image buffer is zeroed before each page is read into it, and
                     // Save_File writes only the lret bytes returned.
                     LoadDll.memset(LoadDll.ImgBuf, 0, LoadDll.ImgBuf.Length);
                     lret = LoadDll.GetImgByPageId((byte)pageid, LoadDll.ImgBuf);
                     if (lret > 0)
                     {
                         if (igs > 0)
                         {
                             sxs = ds;
                         }
                         else
                         {
                             sxs = sxs = "sample";
                         }
                         sfilepath = getpara.GetFilePath(sfilepath2, sxs, pageid);
                         // An existing file is deleted first. If the delete fails, the error is
                         // ignored and Save_File is still called on the same path.
                         if (System.IO.File.Exists(sfilepath))
                         {
                             try
                             {
                                 System.IO.File.Delete(sfilepath);
                             }
                             catch
                             { }
                         }
                         LoadDll.Save_File(sfilepath, LoadDll.ImgBuf, lret);
                         spdstr = string.Format("{0} {1} {2} {3}", getpara.sslid, getpara.scurksdm, getpara.scurkmdm, sfilepath);
                         gvar.filepaths.Add(spdstr);
                     }
                     ipgsl++;
                     i++;
                 }
             }
             if (gvar.filepaths.Count > 0)
             {
                 FormTs2 fm = new FormTs2();
                 fm = new FormTs2();
                 fm.stishi = "正在上传图像，请稍侯......";
                 fm.Show();


                 // After the SCANGS command succeeds, a single byte 1 is written on the shared
                 // stream and gvar.ReceiveMsg starts on a new thread. The wait loop below never
                 // removes queue entries itself.
                 string spdStr = string.Format("SCANGS,{0},{1},{2},3", getpara.sslid, getpara.scurksdm, getpara.scurkmdm);
                 bool bresult = gvar.sendcmdtoserver(spdStr);
                 int iss = 0;
                 if (!bresult)
                 {
                     MessageBox.Show("联接图像服务器失败,请检查网络或服务器配置");
                     iss = -1;
                 }
                 else
                 {
                     gvar._nws = gvar.netstream;
                     gvar._cmdBuff[0] = 1;
                     gvar.senddata(gvar._cmdBuff, 1);
                     gvar._receiveThread = new Thread(new ThreadStart(gvar.ReceiveMsg));
                     gvar._receiveThread.Start();
                 }
                 if (iss == 0)
                 {
                     // The loop polls every 100 ms and gives up once iss passes 500, about 50
                     // seconds. A timeout therefore leaves iss at 501, and a failed connection
                     // leaves it at -1.
                     while (true)
                     {
                         if (gvar.filepaths.Count == 0)
                         {
                             break;
                         }
                         if (iss > 500)
                         {
                             MessageBox.Show("网络上传速度过慢，请检查");
                             break;
                         }
                         System.Threading.Thread.Sleep(100);
                         System.Windows.Forms.Application.DoEvents();
                         iss++;
                     }
                 }
                 fm.Close();
                 // The table updates run only after an upload that finished in time, and only when
                 // getgsxx returned 0. Four pages give TXSL 4 and TXZS 2; because of integer
                 // division, three pages give TXZS 1.
                 if (iss >= 0 && iss <= 500 && igs == 0)
                 {
                     spdstr = string.Format("update {0}.t_{1}_gsdyxxb  set TXSL = {3},TXZS = {4} where KMDM = '{2}'", getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, ipgsl, ipgsl / 2);
                     List<string> ssqls = new List<string>();
                     ssqls.Clear();
                     ssqls.Add(spdstr);
                     // A "sample" row is inserted into the scan table with sbbz '3'. If it already
                     // exists, only sbbz is set back to '3'.
                     spdstr = string.Format(@"insert {0}.t_{1}_{2}_smb (bmh,page_1,page_2,smyh,sbksh,dybz,sbbz) values ('{3}','{4}','{5}','{6}','{7}','0','3') ON DUPLICATE KEY UPDATE sbbz = '3'", getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, "sample", "", "", getpara.strDbUser, "sample");
                     ssqls.Add(spdstr);
                     FormMain.executesqls(ssqls);
                 }
             }
             // The queue is emptied here whatever the image upload's outcome, so only the format
             // file is queued for the second upload.
             gvar.filepaths.Clear();
             string ddstr = "";
             if (igs == 0)
             {
                 // With getgsxx at 0, the format file is copied into tmpimg under the application
                 // folder as <ksdm>_<kmdm>.sub. Otherwise it is copied next to the page images,
                 // under the GUID name. Copy overwrites an existing file.
                 ddstr = string.Format("{0}\\tmpimg\\{1}_{2}.sub", Application.StartupPath, getpara.scurksdm, getpara.scurkmdm);
             }
             else
             {
                 ddstr = getpara.GetFilePath(sfilepath2, ds, 0);
             }
             System.IO.File.Copy(ssubfile, ddstr, true);
             getpara.subfile = ddstr;
             spdstr = string.Format("{0} {1} {2} {3}", getpara.sslid, getpara.scurksdm, getpara.scurkmdm, ddstr);
             gvar.filepaths.Add(spdstr);
             if (gvar.filepaths.Count > 0)
             {
                 FormTs2 fm = new FormTs2();
                 fm = new FormTs2();
                 fm.stishi = "正在上传格式，请稍侯......";
                 fm.Show();


                 string spdStr = string.Format("SCANGS,{0},{1},{2},3", getpara.sslid, getpara.scurksdm, getpara.scurkmdm);
                 bool bresult = gvar.sendcmdtoserver(spdStr);
                 int iss = 0;
                 if (!bresult)
                 {
                     MessageBox.Show("联接图像服务器失败,请检查网络或服务器配置");
                     iss = -1;
                 }
                 else
                 {
                     gvar._nws = gvar.netstream;
                     gvar._cmdBuff[0] = 1;
                     gvar.senddata(gvar._cmdBuff, 1);
                     gvar._receiveThread = new Thread(new ThreadStart(gvar.ReceiveMsg));
                     gvar._receiveThread.Start();
                 }
                 if (iss == 0)
                 {
                     while (true)
                     {
                         if (gvar.filepaths.Count == 0)
                         {
                             sbdgsname = ddstr;
                             break;
                         }
                         if (iss > 500)
                         {
                             MessageBox.Show("网络上传速度过慢，请检查");
                             break;
                         }
                         Thread.Sleep(100);
                         Application.DoEvents();
                         iss++;
                     }
                 }
                 fm.Close();
             }
             return true;
         }

         /// <summary>
         /// Queues one file, given as a full path, and uploads it with the same SCANGS command,
         /// one-byte start signal and 100 ms polling used by sendbuffile. The result is always
         /// true; connection failure and timeout are reported only through message boxes.
         /// </summary>
         private bool sendfile2sample(string sfile)
         {
             string ds;
             ds = string.Format("{0} {1} {2} {3}", getpara.sslid, getpara.scurksdm, getpara.scurkmdm, sfile);
             gvar.filepaths.Add(ds);
             if (gvar.filepaths.Count > 0)
             {
                 FormTs2 fm = new FormTs2();
                 fm = new FormTs2();
                 fm.stishi = "正在上传格式，请稍侯......";
                 fm.Show();
                 string spdStr = string.Format("SCANGS,{0},{1},{2},3", getpara.sslid, getpara.scurksdm, getpara.scurkmdm);
                 bool bresult = gvar.sendcmdtoserver(spdStr);
                 int iss = 0;
                 if (!bresult)
                 {
                     MessageBox.Show("联接图像服务器失败,请检查网络或服务器配置");
                     iss = -1;
                 }
                 else
                 {
                     gvar._nws = gvar.netstream;
                     gvar._cmdBuff[0] = 1;
                     gvar.senddata(gvar._cmdBuff, 1);
                     gvar._receiveThread = new Thread(new ThreadStart(gvar.ReceiveMsg));
                     gvar._receiveThread.Start();
                 }
                 if (iss == 0)
                 {
                     // The wait ends when gvar.filepaths is empty or after 501 polls, about 50
                     // seconds. Any entries still queued after a timeout are left in place.
                     while (true)
                     {
                         if (gvar.filepaths.Count == 0)
                         {
                             break;
                         }
                         if (iss > 500)
                         {
                             MessageBox.Show("网络上传速度过慢，请检查");
                             break;
                         }
                         Thread.Sleep(100);
                         Application.DoEvents();
                         iss++;
                     }
                 }
                 fm.Close();
             }
             return true;
         }
    }

}

/*
 * Event handlers and helpers that let an operator look up scanned answer-sheet records, reset or
 * clear their recognition state, and load subjective-question data, all by sending SQL or plain
 * parameters to the CloudMarking web service. Each request runs the same steps. It builds an SQL
 * string and a form-encoded body, optionally encrypts the SQL, posts it with the shared webClient,
 * then parses a JSON object whose "res" must equal the string "True" and whose "result" array
 * holds rows. The request fields (smysql, surl, spostString, bpostData, bresponseData, JO,
 * resultarr, sres, smsg) are shared by the whole form, so every call overwrites the values left by
 * the previous one. getzgtxx must run before getzgtwz and getzgtfs, because those two read the
 * lists it fills.
 */
namespace HTTPScan
{
    #region using 已导入的服务脚本库

    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Drawing;
    using System.Linq;
    using System.Text;
    using System.Windows.Forms;
    using System.Runtime.InteropServices;

    #endregion

    /// <summary>
    /// Class Formsjsb.
    /// </summary>
    public partial class Formsjsb : Form
    {
        #region 私有方法

        /// <summary>
        /// Handles the Click event of the button12 control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void button12_Click(object sender, EventArgs e)
        {
            // Lowered for the duration of this lookup; the flag is shared by the form and is also
            // reset to false, and later back to true, by the rescan and re-recognition handlers.
            btjflag = false;
            // An empty or whitespace-only room number stops here before the grid is cleared, so
            // the rows from the previous lookup stay visible.
            string kc = textBox2.Text.ToString().Trim();
            if (kc == "")
            {
                MessageBox.Show("请输入考场号");
                return;
            }
            // The grid is cleared before the request, so a failed request leaves it empty rather
            // than showing stale rows.
            dataGridView2.Rows.Clear();

            //更新试卷列表
            smysql = string.Format("select * from {0}.t_{1}_{2}_kmcjb where kc = '{3}' ",
                getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, kc.Replace("\\", "\\\\").Replace("'", "''"));

            // The service address is the configured server prefix followed by the CloudMarking
            // select endpoint; the same URL is used by every read in this file.
            surl = string.Format("{0}/CloudMarking/webService_select.do", getpara.strServerIp);

            spostString = string.Format("yhzh={0}&token={1}&sql={2}", getpara.strDbUser, getpara.stoken, smysql);

            // With encryption on, only the SQL text is encrypted, using getpara.DES with the fixed
            // key shown. The body is then rebuilt with encryption=1, replacing the plain body
            // formed just above.
            if (getpara.bencryption)
            {
                smysql = getpara.DES(smysql, "CHANGEME");
                spostString = string.Format("yhzh={0}&token={1}&sql={2}&encryption=1", getpara.strDbUser, getpara.stoken, smysql);
            }

            // The body is sent as UTF-8 bytes with a form-urlencoded content type; the response
            // bytes are decoded as UTF-8 as well.
            bpostData = Encoding.UTF8.GetBytes(spostString);
            webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");

            bresponseData = webClient.UploadData(surl, "POST", bpostData);
            srcString = System.Text.Encoding.UTF8.GetString(bresponseData);

            jsonStr = srcString;

            // The result array is read before the status check, so a reply whose "res" is not
            // "True" still passes through these lines first.
            JO = Newtonsoft.Json.JsonConvert.DeserializeObject(jsonStr) as Newtonsoft.Json.Linq.JObject;
            resultarr = (Newtonsoft.Json.Linq.JArray)JO["result"];

            sres = (string)JO["res"];
            smsg = (string)JO["msg"];

            // The comparison is an exact string match, so any "res" value other than "True",
            // including null or "true", counts as failure and shows the server message.
            if (sres != "True")
            {
                MessageBox.Show(smsg);
                return;
            }

            // Each result row becomes one grid row with eight positional columns: 0 exam number, 1
            // XM, 2 BMH, 3 a checkbox, 4 the name resolved from ZZDM, 5 BJ, 6 KC, 7 ZH.
            for (int i = 0; i < resultarr.Count; i++)
            {
                Newtonsoft.Json.Linq.JObject jo2 = (Newtonsoft.Json.Linq.JObject)resultarr[i];

                // Each field is read with indexer plus ToString, so a row missing any of these
                // keys throws instead of leaving the cell blank.
                string ksh = jo2["KSH"].ToString();
                string xm = jo2["XM"].ToString();
                string bmh = jo2["BMH"].ToString();
                string smzt = jo2["SMZT"].ToString();

                int newgrid = dataGridView2.Rows.Add();
                dataGridView2.Rows[newgrid].Cells[0].Value = ksh;
                dataGridView2.Rows[newgrid].Cells[1].Value = xm;
                dataGridView2.Rows[newgrid].Cells[2].Value = bmh;
                // Only an SMZT of exactly "1" ticks the checkbox. For example, "2" or "0" both
                // show unticked.
                if (smzt == "1")
                {
                    dataGridView2.Rows[newgrid].Cells[3].Value = true;
                }
                else
                {
                    dataGridView2.Rows[newgrid].Cells[3].Value = false;
                }

                string zzdm = jo2["ZZDM"].ToString();
                string bj = jo2["BJ"].ToString();
                // Column 4 shows the name that getzzmc returns for the row's ZZDM code, not the
                // raw code itself.
                string sbj = getzzmc(zzdm);

                dataGridView2.Rows[newgrid].Cells[4].Value = sbj;
                dataGridView2.Rows[newgrid].Cells[5].Value = bj;

                string _kc = jo2["KC"].ToString();
                string _zh = jo2["ZH"].ToString();
                dataGridView2.Rows[newgrid].Cells[6].Value = _kc;
                dataGridView2.Rows[newgrid].Cells[7].Value = _zh;

            }

           
        }

        /// <summary>
        /// Handles the Click event of the button13 control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void button13_Click(object sender, EventArgs e)
        {
            // Unlike button12, this lookup takes no room number. It lists every record whose smzt
            // is '2', optionally narrowed by the group chosen in comboBox1.
            dataGridView2.Rows.Clear();

            //更新试卷列表
            if (comboBox1.SelectedIndex == 0)
            {
                // Index 0 means every group. If the current user has no own group code and a group
                // list exists, the query is still restricted to the codes in FormMain2.szzdmofxq,
                // which is inserted verbatim after "in".
                if (getpara.scuruserzzdm == "" && getpara.zzdmofxq.Count > 0)
                {
                    smysql = string.Format("select * from {0}.t_{1}_{2}_kmcjb where smzt = '2' and zzdm in {3} ",
                        getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, FormMain2.szzdmofxq);
                }
                else
                    smysql = string.Format("select * from {0}.t_{1}_{2}_kmcjb where smzt = '2' ",
                         getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm);
            }
            else
            {
                // comboBox1 entries after the first map one-to-one onto the group arrays. For
                // example, SelectedIndex 3 reads element 2, taken from zzdmofxq for a user without
                // an own group code and from zzdm otherwise.
                string zzdm = getpara.zzdm[comboBox1.SelectedIndex - 1];
                if (getpara.scuruserzzdm == "" && getpara.zzdmofxq.Count > 0)
                {
                    zzdm = getpara.zzdmofxq[comboBox1.SelectedIndex - 1];
                }
                smysql = string.Format("select * from {0}.t_{1}_{2}_kmcjb where smzt = '2' and zzdm = '{3}' ",
                    getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, zzdm);
            }
            surl = string.Format("{0}/CloudMarking/webService_select.do", getpara.strServerIp);

            spostString = string.Format("yhzh={0}&token={1}&sql={2}", getpara.strDbUser, getpara.stoken, smysql);

            if (getpara.bencryption)
            {
                smysql = getpara.DES(smysql, "CHANGEME");
                spostString = string.Format("yhzh={0}&token={1}&sql={2}&encryption=1", getpara.strDbUser, getpara.stoken, smysql);
            }

            bpostData = Encoding.UTF8.GetBytes(spostString);
            webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");

            bresponseData = webClient.UploadData(surl, "POST", bpostData);
            srcString = System.Text.Encoding.UTF8.GetString(bresponseData);

            jsonStr = srcString;

            JO = Newtonsoft.Json.JsonConvert.DeserializeObject(jsonStr) as Newtonsoft.Json.Linq.JObject;
            resultarr = (Newtonsoft.Json.Linq.JArray)JO["result"];

            sres = (string)JO["res"];
            smsg = (string)JO["msg"];


            if (sres != "True")
            {
                MessageBox.Show(smsg);
                return;
            }
         
            for (int i = 0; i < resultarr.Count; i++)
            {
                Newtonsoft.Json.Linq.JObject jo2 = (Newtonsoft.Json.Linq.JObject)resultarr[i];

                string ksh = jo2["KSH"].ToString();
                string xm = jo2["XM"].ToString();
                string bmh = jo2["BMH"].ToString();
                string smzt = jo2["SMZT"].ToString();

                int newgrid = dataGridView2.Rows.Add();
                dataGridView2.Rows[newgrid].Cells[0].Value = ksh;
                dataGridView2.Rows[newgrid].Cells[1].Value = xm;
                dataGridView2.Rows[newgrid].Cells[2].Value = bmh;

                // Because the query only returns smzt '2', the checkbox in column 3 normally ends
                // up unticked for every row here.
                if (smzt == "1")
                {
                    dataGridView2.Rows[newgrid].Cells[3].Value = true;
                }
                else
                {
                    dataGridView2.Rows[newgrid].Cells[3].Value = false;
                }

                string zzdm = jo2["ZZDM"].ToString();
                string bj = jo2["BJ"].ToString();
                string sbj = getzzmc(zzdm);

                dataGridView2.Rows[newgrid].Cells[4].Value = sbj;
                dataGridView2.Rows[newgrid].Cells[5].Value = bj;

                string _kc = jo2["KC"].ToString();
                string _zh = jo2["ZH"].ToString();
                dataGridView2.Rows[newgrid].Cells[6].Value = _kc;
                dataGridView2.Rows[newgrid].Cells[7].Value = _zh;

                string smyh = jo2["SMYH"].ToString();
                // Unlike button12, this handler also fills the column named smyh1 with the SMYH
                // field, addressed by name rather than by position.
                dataGridView2.Rows[newgrid].Cells["smyh1"].Value = smyh;
            }
        }


        /// <summary>
        /// Handles the Click event of the 强制阅卷ToolStripMenuItem control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void 强制阅卷ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Nothing is sent when the grid holds no rows at all.
            if (dataGridView2.Rows.Count == 0)
            {
                return;
            }
            string smysql = "";
            List<string> strSqls = new List<string>();
            strSqls.Clear();

            // One UPDATE is queued per selected row, keyed by the exam number in column 0. With
            // rows selected but none of them still in state '2', the queued statements change
            // nothing because of the smzt = '2' guard.
            if (dataGridView2.SelectedRows.Count > 0)
            {
                string sks = "";
                foreach (DataGridViewRow dgviewrow in dataGridView2.SelectedRows)
                {
                    sks = dgviewrow.Cells[0].Value.ToString();
                    string sbj = dgviewrow.Cells[2].Value.ToString();

                    smysql = string.Format("update {0}.t_{1}_{2}_kmcjb set smzt = '1' where ksh = '{3}' and smzt = '2' ",
                        getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, sks.Replace("\\", "\\\\").Replace("'", "''"));

                    strSqls.Add(smysql);
                }
            }

          
            // With no row selected the list is empty, and runupdatesqls still posts a request
            // whose sql value is empty.
            runupdatesqls(strSqls);
        }

        /// <summary>
        /// Runs the updatesqls.
        /// </summary>
        /// <param name="strSqls">The string SQLS.</param>
        /// <returns>System.Int32.</returns>
        private int runupdatesqls(List<string> strSqls)
        {
            // All statements are joined into one string, with the separator appended after every
            // statement, the last one included. For example, statements A and B give
            // "A@#$#@B@#$#@".
            smysql = "";
            for (int i = 0; i < strSqls.Count; i++)
            {
                smysql = smysql + strSqls[i].ToString() + "@#$#@";
            }

            // Batched writes go to the updates endpoint rather than the select endpoint, as a
            // single request for the whole list.
            surl = string.Format("{0}/CloudMarking/webService_updates.do", getpara.strServerIp);

            spostString = string.Format("yhzh={0}&token={1}&sql={2}", getpara.strDbUser, getpara.stoken, smysql);

            // The encryption step covers the whole joined batch, separators included.
            if (getpara.bencryption)
            {
                smysql = getpara.DES(smysql, "CHANGEME");
                spostString = string.Format("yhzh={0}&token={1}&sql={2}&encryption=1", getpara.strDbUser, getpara.stoken, smysql);
            }

            bpostData = Encoding.UTF8.GetBytes(spostString);
            webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");

            bresponseData = webClient.UploadData(surl, "POST", bpostData);
            srcString = System.Text.Encoding.UTF8.GetString(bresponseData);

            jsonStr = srcString;

            JO = Newtonsoft.Json.JsonConvert.DeserializeObject(jsonStr) as Newtonsoft.Json.Linq.JObject;
            resultarr = (Newtonsoft.Json.Linq.JArray)JO["result"];

            sres = (string)JO["res"];
            smsg = (string)JO["msg"];

            // Returns -1 after showing the server message and 0 on success. In this file only
            // button17 checks the value.
            if (sres != "True")
            {
                MessageBox.Show(smsg);
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// bakpyrwb
        /// </summary>
        /// <param name="sks">The SKS.</param>
        /// <returns></returns>
        private int bakpyrwb(string sks)
        {
            // Unlike the SQL helpers, this call sends the exam code, subject code and the given
            // value as bmh directly, with no SQL and no encryption step.
            surl = string.Format("{0}/CloudMarking/webService_bakpyrw.do", getpara.strServerIp);

            spostString = string.Format("yhzh={0}&token={1}&ksdm={2}&kmdm={3}&bmh={4}",
                getpara.strDbUser, getpara.stoken, getpara.scurksdm, getpara.scurkmdm, sks);

            bpostData = Encoding.UTF8.GetBytes(spostString);
            webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");

            bresponseData = webClient.UploadData(surl, "POST", bpostData);
            srcString = System.Text.Encoding.UTF8.GetString(bresponseData);

            jsonStr = srcString;

            JO = Newtonsoft.Json.JsonConvert.DeserializeObject(jsonStr) as Newtonsoft.Json.Linq.JObject;
            resultarr = (Newtonsoft.Json.Linq.JArray)JO["result"];

            sres = (string)JO["res"];
            smsg = (string)JO["msg"];

            // On failure the server message is shown and -1 is returned; 0 means the service
            // answered "True".
            if (sres != "True")
            {
                MessageBox.Show(smsg);
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// 删除下发任务
        /// </summary>
        /// <param name="sks">The SKS.</param>
        /// <returns></returns>
        private int delpyrwbt(string sks)
        {
            // Same request shape as bakpyrwb, but sent to the delPyrw endpoint.
            surl = string.Format("{0}/CloudMarking/webService_delPyrw.do", getpara.strServerIp);

            spostString = string.Format("yhzh={0}&token={1}&ksdm={2}&kmdm={3}&bmh={4}",
                getpara.strDbUser, getpara.stoken, getpara.scurksdm, getpara.scurkmdm, sks);

            bpostData = Encoding.UTF8.GetBytes(spostString);
            webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");

            bresponseData = webClient.UploadData(surl, "POST", bpostData);
            srcString = System.Text.Encoding.UTF8.GetString(bresponseData);

            jsonStr = srcString;

            JO = Newtonsoft.Json.JsonConvert.DeserializeObject(jsonStr) as Newtonsoft.Json.Linq.JObject;
            resultarr = (Newtonsoft.Json.Linq.JArray)JO["result"];

            sres = (string)JO["res"];
            smsg = (string)JO["msg"];

            // Failure is reported only through the -1 return; no message box is shown, so callers
            // must check the value.
            if (sres != "True")
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// 客观题必检识别
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void button14_Click(object sender, EventArgs e)
        {
            // btjflag stays false while the dialogs and requests run and is set back to true at
            // the end, whether or not the user confirms.
            btjflag = false;
            string s1 = string.Format("您确定要重新识别[Omr][{0}]的记录吗?重新识别将清除原来所有的工作!", comboBox1.Text);
            // The confirmation text depends on the mode selected in comboBox2; that same text
            // comparison decides below which records are reset.
            if (comboBox2.Text == "客观题必检")
            {
                s1 = string.Format("您确定要重新识别[Omr][{0}][客观题必检]的记录吗?\r\n若确定答题卡版式不同，调整格式后可以进行此操作!", comboBox1.Text);
            }

            System.Windows.Forms.DialogResult dr = System.Windows.Forms.MessageBox.Show(this, s1, "提示", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Warning);

            if (dr == System.Windows.Forms.DialogResult.Yes)//如果点击“确定”按钮
            {
                // The reset goes ahead only if the FormVermm dialog reports bLogin as true after
                // it closes; cancelling it ends the handler with no change.
                FormVermm f = new FormVermm();
                f.StartPosition = FormStartPosition.CenterParent;
                f.ShowDialog();
                if (f.bLogin == true)
                {
                    string smysql = "";
                    List<string> strSqls = new List<string>();
                    strSqls.Clear();
                    string curzz = "";
                    // curzz becomes a predicate tail that is appended after "zzdm". For example,
                    // it becomes "= '03'" for a chosen group, "in " plus the group list for a
                    // restricted user with index 0, or empty for everything.
                    if (comboBox1.SelectedIndex > 0)
                    {
                        // The group is chosen with the same rule as button13: zzdmofxq is used
                        // when the user has no own group code and the list is non-empty, otherwise
                        // zzdm, each offset by one.
                        curzz = getpara.scuruserzzdm == "" && getpara.zzdmofxq.Count > 0 ? getpara.zzdmofxq[comboBox1.SelectedIndex - 1] : getpara.zzdm[comboBox1.SelectedIndex - 1];
                        curzz = "= '" + curzz + "'";
                    }
                    else if (getpara.scuruserzzdm == "" && getpara.zzdmofxq.Count > 0)
                    {
                        curzz = "in " + FormMain2.szzdmofxq;
                    }
                    // An empty curzz means no group filter, so both statements below act on the
                    // whole subject table.
                    if (curzz == "")
                    {
                        if (comboBox2.Text == "客观题必检")
                        {
                            // Records in state '1' go back to state '2', and their absence, OMR
                            // and OCR check fields are cleared. In this mode only records with
                            // omrzjbz above '0' are included.
                            smysql = string.Format("update {0}.t_{1}_{2}_kmcjb set smzt = '2',QKZJR=null,QKZJSJ=null,OMRZJBZ='0',OMRZJR=null,OMRZJSJ=null,OCR='',OCRKXD='',OCRZJR=null,OCRZJSJ=null,OCRCJR=null,OCRCJSJ=null,OCRCJBZ='0',OCRZJBZ='0',QKBZ ='0',QKZJR=null,QKZJSJ=null where smzt = '1' and omrzjbz > '0' ",
                                getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm);
                        }
                        else
                        {
                            smysql = string.Format("update {0}.t_{1}_{2}_kmcjb set smzt = '2',QKZJR=null,QKZJSJ=null,OMRZJBZ='0',OMRZJR=null,OMRZJSJ=null,OCR='',OCRKXD='',OCRZJR=null,OCRZJSJ=null,OCRCJR=null,OCRCJSJ=null,OCRCJBZ='0',OCRZJBZ='0',QKBZ ='0',QKZJR=null,QKZJSJ=null where smzt = '1'",
                                getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm);
                        }
                        strSqls.Add(smysql);

                        // Scan rows are joined to records by bmh, and their sbbz is reset to '0'
                        // wherever it is below '3', so rows already at '3' keep that value.
                        smysql = string.Format("update {0}.t_{1}_{2}_kmcjb p,{0}.t_{1}_{2}_smb pp set pp.sbbz = '0' where pp.sbbz <'3' and p.bmh = pp.bmh",
                             getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm);
                        strSqls.Add(smysql);
                    }
                    else if (comboBox2.Text == "客观题必检")
                    {
                        smysql = string.Format("update {0}.t_{1}_{2}_kmcjb set smzt = '2',QKZJR=null,QKZJSJ=null,OMRZJBZ='0',OMRZJR=null,OMRZJSJ=null,OCR='',OCRKXD='',OCRZJR=null,OCRZJSJ=null,OCRCJR=null,OCRCJSJ=null,OCRCJBZ='0',OCRZJBZ='0',QKBZ ='0',QKZJR=null,QKZJSJ=null where smzt = '1' and omrzjbz > '0' and zzdm {3}",
                          getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, curzz);
                        strSqls.Add(smysql);

                        smysql = string.Format("update {0}.t_{1}_{2}_kmcjb p,{0}.t_{1}_{2}_smb pp set pp.sbbz = '0' where pp.sbbz <'3' and p.bmh = pp.bmh and  p.zzdm {3}",
                           getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, curzz);
                        strSqls.Add(smysql);

                    }
                    else
                    {
                        smysql = string.Format("update {0}.t_{1}_{2}_kmcjb set smzt = '2',QKZJR=null,QKZJSJ=null,OMRZJBZ='0',OMRZJR=null,OMRZJSJ=null,OCR='',OCRKXD='',OCRZJR=null,OCRZJSJ=null,OCRCJR=null,OCRCJSJ=null,OCRCJBZ='0',OCRZJBZ='0',QKBZ ='0',QKZJR=null,QKZJSJ=null where smzt = '1' and zzdm {3}",
                          getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, curzz);
                        strSqls.Add(smysql);

                        smysql = string.Format("update {0}.t_{1}_{2}_kmcjb p,{0}.t_{1}_{2}_smb pp set pp.sbbz = '0' where pp.sbbz <'3' and p.bmh = pp.bmh and  p.zzdm {3}",
                           getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, curzz);
                        strSqls.Add(smysql);
                    }

                    // The result of the batch is not checked here; the notice below is sent even
                    // when runupdatesqls reported failure.
                    runupdatesqls(strSqls);

                    //重置
                    string cmdstrsend = string.Format("REG,{0},{1},{2},5", getpara.sslid, getpara.scurksdm, getpara.scurkmdm);

                    bool bsendok = gvar.sendcmdtoserver(cmdstrsend);
                    if (!bsendok)
                    {
                        MessageBox.Show("联接图像服务器失败！");
                    }
                }
            }


            // Runs on every path through the handler, including when the user answers No.
            btjflag = true;
        }

        /// <summary>
        /// 重新识别
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void button15_Click(object sender, EventArgs e)
        {
            // Unlike button14, this handler changes no database rows. After confirmation and a
            // successful FormLogin it only sends the REG command with code 5.
            System.Windows.Forms.DialogResult dr = System.Windows.Forms.MessageBox.Show(this, "您确定要重新识别吗?重新识别将清除原来所有的工作!", "提示", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Warning);

            if (dr == System.Windows.Forms.DialogResult.Yes)//如果点击“确定”按钮
            {
                FormLogin f = new FormLogin();
                f.StartPosition = FormStartPosition.CenterParent;
                f.ShowDialog();
                if (f.bLogin == true)
                {
                    //重置
                    string cmdstrsend = string.Format("REG,{0},{1},{2},5", getpara.sslid, getpara.scurksdm, getpara.scurkmdm);

                    bool bsendok = gvar.sendcmdtoserver(cmdstrsend);
                    if (!bsendok)
                    {
                        MessageBox.Show("联接图像服务器失败！");
                    }
                }

            }

        }

        /// <summary>
        /// Handles the Click event of the button16 control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void button16_Click(object sender, EventArgs e)
        {
            // Reads the first sample image, sample_full_1.jpg, from the tmpimg folder under the
            // startup path. Backslashes are swapped for the platform's directory separator.
            string s1 = string.Format("sample_full_{0}.jpg", 1);
            string spng = (System.Windows.Forms.Application.StartupPath + "\\tmpimg\\" + s1).Replace('\\', System.IO.Path.DirectorySeparatorChar);
            // A second Bitmap is built from the loaded image, so drawing and saving work on a copy
            // and the file opened from disk is not modified.
            using (Bitmap im = new Bitmap(spng))
            using (Bitmap bmp = new Bitmap(im))
            {
                if (indexedPixelFormats.Contains(bmp.PixelFormat))
                {
                    using (Bitmap bmp2 = new Bitmap(bmp.Width, bmp.Height))
                    using (Graphics gp = Graphics.FromImage(bmp2))
                        gp.DrawImage(bmp, 0, 0);
                }
                // Red text in a 20-point font is drawn at position (100, 20) on the copy, which is
                // then saved as FontMark.jpg in the same folder. An existing file of that name is
                // overwritten.
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    g.DrawImage(bmp, 0, 0, bmp.Width, bmp.Height);

                    using (System.Drawing.Font font = new Font("宋体", 20))
                    {
                        using (Brush brush = new SolidBrush(Color.Red))
                        {
                            string titleString = "我的地盘我做主";
                            g.DrawString(titleString, font, brush, 100, 20);
                        }
                    }
                }

                string simagefile1 = (System.Windows.Forms.Application.StartupPath + "\\tmpimg\\FontMark.jpg").Replace('\\', System.IO.Path.DirectorySeparatorChar);
                bmp.Save(simagefile1, System.Drawing.Imaging.ImageFormat.Jpeg);
            }


        }

        /// <summary>
        /// Handles the Click event of the button17 control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void button17_Click(object sender, EventArgs e)
        {
            // Same confirmation, password dialog and btjflag handling as button14, but records go
            // back to state '0' and their scan rows are marked with sbbz '3'.
            btjflag = false;

            System.Windows.Forms.DialogResult dr = System.Windows.Forms.MessageBox.Show(this, "您确定要清除重扫["+comboBox1.Text+":"+comboBox2.Text+"]的记录吗?清除重扫将清除原来所有的工作!", "提示", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Warning);

            if (dr == System.Windows.Forms.DialogResult.Yes)//如果点击“确定”按钮
            {
                FormVermm f2 = new FormVermm();
                f2.StartPosition = FormStartPosition.CenterParent;
                f2.ShowDialog();
                if (f2.bLogin == true)
                {
                    string smysql = "";
                    List<string> strSqls = new List<string>();
                    strSqls.Clear();
                    // curzz is built exactly as in button14: empty for no filter, "= 'code'" for a
                    // chosen group, or "in " plus the group list.
                    string curzz = "";
                    if (comboBox1.SelectedIndex > 0)
                    {
                        curzz = getpara.scuruserzzdm == "" && getpara.zzdmofxq.Count > 0 ? getpara.zzdmofxq[comboBox1.SelectedIndex - 1] : getpara.zzdm[comboBox1.SelectedIndex - 1];
                        curzz = "= '" + curzz + "'";
                    }
                    else if (getpara.scuruserzzdm == "" && getpara.zzdmofxq.Count > 0)
                    {
                        curzz = "in " + FormMain2.szzdmofxq;
                    }
                    if (curzz == "")
                    {
                        // Without a group filter this UPDATE has no WHERE clause, so every record
                        // of the subject is reset to state '0' with its check fields cleared. QKBZ
                        // is left untouched, unlike in button14.
                        smysql = string.Format("update {0}.t_{1}_{2}_kmcjb set smzt = '0',QKZJR=null,QKZJSJ=null,OMRZJBZ='0',OMRZJR=null,OMRZJSJ=null,OCR='',OCRKXD='',OCRZJR=null,OCRZJSJ=null,OCRCJR=null,OCRCJSJ=null,OCRCJBZ='0',OCRZJBZ='0' ",
                                getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm);
                        strSqls.Add(smysql);


                        // Every scan row of the subject below sbbz '3' is set to '3'.
                        smysql = string.Format("update {0}.t_{1}_{2}_smb set sbbz = '3' where sbbz <'3' ",
                                getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm);
                        strSqls.Add(smysql);
                    }
                    else
                    {
                        smysql = string.Format("update {0}.t_{1}_{2}_kmcjb set smzt = '0',QKZJR=null,QKZJSJ=null,OMRZJBZ='0',OMRZJR=null,OMRZJSJ=null,OCR='',OCRKXD='',OCRZJR=null,OCRZJSJ=null,OCRCJR=null,OCRCJSJ=null,OCRCJBZ='0',OCRZJBZ='0' where zzdm {3}",
                           getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, curzz);
                        strSqls.Add(smysql);

                        smysql = string.Format("update {0}.t_{1}_{2}_kmcjb p,{0}.t_{1}_{2}_smb pp set pp.sbbz = '3' where pp.sbbz <'3' and p.bmh = pp.bmh and  p.zzdm {3}",
                           getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, curzz);
                        strSqls.Add(smysql);
                    }


                    // From here on curzz is rewritten as a full condition on the record alias p.
                    // For example, "= '03'" becomes " and p.zzdm = '03'", while an empty value
                    // stays empty.
                    if (curzz != "")
                    {
                        curzz = " and p.zzdm " + curzz;
                    }
                    // For these two comboBox2 options the default statements are thrown away and
                    // replaced by narrower ones.
                    if (comboBox2.Text == "未识别")
                    {
                        strSqls.Clear();
                        // In the first option, only records still in state '2' are affected: their
                        // scan rows get sbbz '3' and the records go back to '0'.
                        smysql = string.Format("update {0}.t_{1}_{2}_kmcjb p,{0}.t_{1}_{2}_smb pp set pp.sbbz = '3' where pp.sbbz <'3' and p.bmh = pp.bmh and  p.smzt = '2'{3}",
                             getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, curzz);
                        strSqls.Add(smysql);

                        smysql = string.Format("update {0}.t_{1}_{2}_kmcjb p set smzt = '0',QKZJR=null,QKZJSJ=null,OMRZJBZ='0',OMRZJR=null,OMRZJSJ=null,OCR='',OCRKXD='',OCRZJR=null,OCRZJSJ=null,OCRCJR=null,OCRCJSJ=null,OCRCJBZ='0',OCRZJBZ='0' where smzt = '2'{3}",
                                 getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, curzz);
                        strSqls.Add(smysql);
                    }
                    else if (comboBox2.Text == "未上传")
                    {
                        strSqls.Clear();
                        // In the second option, a single joined UPDATE resets the record and marks
                        // the scan row in one go, and only where the scan row's csbz is '0'.
                        smysql = string.Format("update {0}.t_{1}_{2}_kmcjb p,{0}.t_{1}_{2}_smb pp set p.smzt = '0',pp.sbbz = '3' where pp.sbbz <'3' and p.bmh = pp.bmh and  pp.csbz = '0'{3}",
                             getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, curzz);
                        strSqls.Add(smysql);
                    }

                    // A negative return means the service did not answer "True". In that case the
                    // server message has already been shown before this failure notice.
                    if (runupdatesqls(strSqls) < 0)
                    {
                        MessageBox.Show("清除失败!");
                    }
                    else
                    {
                        MessageBox.Show("清除完成!");
                    }
                }
            }

            btjflag = true;

        }

        #region 主观题条目处理

        /// <summary>
        /// Gets the zgtxx.
        /// </summary>
        /// <returns>System.Int32.</returns>
        private int getzgtxx()
        {
            // All four lists are cleared first, so on failure they stay empty while the method
            // still returns the size of the parsed result array.
            zgtstbh.Clear();
            zgtstmc.Clear();
            zgtstqy.Clear();
            zgtstqys.Clear();

            // CAST(STBH AS SIGNED) sorts question numbers numerically, so "10" follows "9" instead
            // of coming after "1".
            smysql = string.Format("select * from {0}.t_{1}_zgtxxb where kmdm = '{2}'order by CAST(STBH AS SIGNED) ",
                getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm);

            surl = string.Format("{0}/CloudMarking/webService_select.do", getpara.strServerIp);

            spostString = string.Format("yhzh={0}&token={1}&sql={2}", getpara.strDbUser, getpara.stoken, smysql);

            if (getpara.bencryption)
            {
                smysql = getpara.DES(smysql, "CHANGEME");
                spostString = string.Format("yhzh={0}&token={1}&sql={2}&encryption=1", getpara.strDbUser, getpara.stoken, smysql);
            }

            bpostData = Encoding.UTF8.GetBytes(spostString);
            webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");

            bresponseData = webClient.UploadData(surl, "POST", bpostData);
            srcString = System.Text.Encoding.UTF8.GetString(bresponseData);

            jsonStr = srcString;

            JO = Newtonsoft.Json.JsonConvert.DeserializeObject(jsonStr) as Newtonsoft.Json.Linq.JObject;
            resultarr = (Newtonsoft.Json.Linq.JArray)JO["result"];

            sres = (string)JO["res"];
            smsg = (string)JO["msg"];

            if (sres != "True")
            {
                MessageBox.Show(smsg);
            }
            else
            {
                for (int i = 0; i < resultarr.Count; i++)
                {
                    Newtonsoft.Json.Linq.JObject jo2 = (Newtonsoft.Json.Linq.JObject)resultarr[i];
                    zgtstbh.Add(jo2["STBH"].ToString());
                    zgtstmc.Add(jo2["STMC"].ToString());
                    // TXQY is a comma-separated list of area ids. zgtstqy keeps only the first id
                    // of each question, while zgtstqys keeps all of them. For example, "3,4" adds
                    // "3" to the first list and both "3" and "4" to the second.
                    string sq = jo2["TXQY"].ToString().Split(',')[0];
                    zgtstqy.Add(sq);

                    string[] s1 = jo2["TXQY"].ToString().Split(',');
                    // Because every id is appended, zgtstqys can be longer than the question
                    // lists, and its entries do not line up with zgtstbh by index.
                    for (int j = 0; j < s1.Count(); j++)
                    {
                        zgtstqys.Add(s1[j]);
                    }
                }
            }

            return resultarr.Count;
        }

        /// <summary>
        /// Gets the zgtwz.
        /// </summary>
        /// <returns>System.Int32.</returns>
        private int getzgtwz()
        {
            // Reads zgtstqy as filled by getzgtxx and sends one select request per area id, so the
            // number of requests grows with the number of questions.
            zgtstwz.Clear();

            for (int i = 0; i < zgtstqy.Count; i++)
            {
                string sqyid = zgtstqy[i].ToString();

                // The area id is escaped the same way as the room number in button12 before being
                // placed in the quoted literal.
                smysql = string.Format("select * from {0}.t_{1}_txqyxxb where kmdm = '{2}' and qyid = '{3}' ",
                    getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, sqyid.Replace("\\", "\\\\").Replace("'", "''"));

                surl = string.Format("{0}/CloudMarking/webService_select.do", getpara.strServerIp);

                spostString = string.Format("yhzh={0}&token={1}&sql={2}", getpara.strDbUser, getpara.stoken, smysql);

                if (getpara.bencryption)
                {
                    smysql = getpara.DES(smysql, "CHANGEME");
                    spostString = string.Format("yhzh={0}&token={1}&sql={2}&encryption=1", getpara.strDbUser, getpara.stoken, smysql);
                }

                bpostData = Encoding.UTF8.GetBytes(spostString);
                webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");

                bresponseData = webClient.UploadData(surl, "POST", bpostData);
                srcString = System.Text.Encoding.UTF8.GetString(bresponseData);

                jsonStr = srcString;

                JO = Newtonsoft.Json.JsonConvert.DeserializeObject(jsonStr) as Newtonsoft.Json.Linq.JObject;
                resultarr = (Newtonsoft.Json.Linq.JArray)JO["result"];

                sres = (string)JO["res"];
                smsg = (string)JO["msg"];

                // On failure no position is added, so zgtstwz lines up index by index with zgtstqy
                // only when every request succeeds.
                if (sres != "True")
                {
                    MessageBox.Show(smsg);
                }
                else
                {
                    // Only the QYWZ field of the first returned row is kept. Indexing element 0
                    // assumes the area id exists in the table.
                    Newtonsoft.Json.Linq.JObject jo2 = (Newtonsoft.Json.Linq.JObject)resultarr[0];
                    zgtstwz.Add(jo2["QYWZ"].ToString());
                }
            }

            // The return value is the number of area ids requested, not the number of positions
            // added.
            return zgtstqy.Count;
        }

        /// <summary>
        /// Gets the zgtfs.
        /// </summary>
        /// <param name="bmh">The BMH.</param>
        /// <returns>System.Int32.</returns>
        private int getzgtfs(string bmh)
        {
            zgtstfs.Clear();
            // A null bmh is passed through unescaped, and string.Format renders null as an empty
            // string, so the query then matches bmh = ''.
            smysql = string.Format("select * from {0}.t_{1}_{2}_kmcjb where bmh = '{3}'",
                getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, bmh == null ? bmh : bmh.Replace("\\", "\\\\").Replace("'", "''"));
           

            surl = string.Format("{0}/CloudMarking/webService_select.do", getpara.strServerIp);

            spostString = string.Format("yhzh={0}&token={1}&sql={2}", getpara.strDbUser, getpara.stoken, smysql);

            if (getpara.bencryption)
            {
                smysql = getpara.DES(smysql, "CHANGEME");
                spostString = string.Format("yhzh={0}&token={1}&sql={2}&encryption=1", getpara.strDbUser, getpara.stoken, smysql);
            }

            bpostData = Encoding.UTF8.GetBytes(spostString);
            webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");

            bresponseData = webClient.UploadData(surl, "POST", bpostData);
            srcString = System.Text.Encoding.UTF8.GetString(bresponseData);

            jsonStr = srcString;

            JO = Newtonsoft.Json.JsonConvert.DeserializeObject(jsonStr) as Newtonsoft.Json.Linq.JObject;
            resultarr = (Newtonsoft.Json.Linq.JArray)JO["result"];

            sres = (string)JO["res"];
            smsg = (string)JO["msg"];

            if (sres != "True")
            {
                MessageBox.Show(smsg);
            }
            else
            {
                // Only the first matching record is used. The list starts with three summary
                // lines: subject total, objective score and subjective score.
                Newtonsoft.Json.Linq.JObject jo2 = (Newtonsoft.Json.Linq.JObject)resultarr[0];
                zgtstfs.Add("科目总成绩：" + jo2["KMCJ"].ToString()+";");
                zgtstfs.Add("客观题成绩：" + jo2["KGTCJ"].ToString() + ";");
                zgtstfs.Add("主观题成绩：" + jo2["ZGTCJ"].ToString() + ";");
                // Relies on zgtstbh and zgtstmc from getzgtxx being the same length and in the
                // same order. Each question's score is read from the column "ZGT_" plus its
                // number, for example "ZGT_5" for STBH 5.
                for (int i = 0; i < zgtstbh.Count; i++)
                {
                    string s1 = "ZGT_" + zgtstbh[i].ToString();
                    string s2 = "";
                    // A missing column makes the indexer return null, and the exception from
                    // ToString is caught, so that question is listed with an empty score instead
                    // of stopping the loop.
                    try
                    {
                        s2 = jo2[s1].ToString();
                    }
                    catch (Exception)
                    {                       
                    }
                    zgtstfs.Add(zgtstmc[i].ToString() + "：" + s2);
                }
            }
            // On success the count is 3 plus the number of questions; on failure the list stays
            // empty and 0 is returned.
            return zgtstfs.Count;
        }

        #endregion
        #endregion
    }
}

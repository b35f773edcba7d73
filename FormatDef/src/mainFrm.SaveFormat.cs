/*
 * Saves the current subject's answer-sheet format. It writes the .sub file under tmpimg and sends
 * it to the image store chosen by aloss.sfwqlx: a socket server, OSS, or an HTTP upload service.
 * It then reloads the objective-question rows into dataGridView1 and builds one batch of SQL
 * statements, whose content depends on getpara.slzxms and getpara.sqyyhms, and runs it through
 * runsqls. Only after that batch succeeds does it record the saving user and time and the
 * serialized format. On the socket path it then waits until filepaths is emptied. Form fields such
 * as filepaths, iwait, ipkgtsl2, bbd and the kgt_/zgt_/jsq_xmlsqls lists carry state between these
 * steps.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using System.Net.Sockets;
using HTTPScan;

namespace FormatDef
{
    public partial class mainFrm : Form
    {
        //保存格式文件到数据库,上传图像到服务器
        private void 保存格式文件SToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // When NOMAX_def is "1", the whole save goes to the save-and-upload handler, called
            // with null sender and args, and none of the steps below run.
            if (getpara.NOMAX_def == "1")
            {
                保存并上传格式ToolStripMenuItem_Click(null, null);
                return;
            }
            // In XML-verification mode saving is refused outright, and the user is told to leave
            // format definition and reload the format first.
            if (getpara.byzxml)
            {
                MessageBox.Show("验证XML方式下不能保存格式，请退出格式定义重新加载格式再保存！");
                return;
            }
            // CheckPreDefine as written always returns true, so this guard never stops the save;
            // at most it shows warnings.
            if (!CheckPreDefine(1))
            {
                return;
            }
            // The file name joins exam code and subject code, e.g. scurksdm "1001" and scurkmdm
            // "05" give "1001_05.sub" in the tmpimg folder under the startup path.
            string src = string.Format("{0}_{1}.sub", getpara.scurksdm, getpara.scurkmdm);
            src = Application.StartupPath + "\\tmpimg\\" + src;
            LoadDll.SaveSubFile(src);

            // Each filepaths entry is "sslid ksdm kmdm path" separated by spaces. The upload loops
            // split on spaces and rejoin token 3 onward, so a path containing spaces survives,
            // e.g. "7 1001 05 C:\My App\tmpimg\1001_05.sub" yields "C:\My App\tmpimg\1001_05.sub".
            string sfmt = "{0} {1} {2} {3}";
            string mystring = string.Format(sfmt, getpara.sslid, getpara.scurksdm, getpara.scurkmdm, src);
            filepaths.Clear();
            filepaths.Add(mystring);
            // iwait is both the wait counter and a failure flag. -1 marks a failed server
            // connection, which later skips the wait loop and suppresses the success message.
            iwait = 0;
            gvar.GetIni(0);
            // Type "1" sends a SCANGS command over the socket connection held by gvar; the final
            // argument 3 is part of that command.
            if (aloss.sfwqlx == "1")//本地服务器
            {
                string scmdstr = string.Format("SCANGS,{0},{1},{2},3", getpara.sslid, getpara.scurksdm, getpara.scurkmdm);
                bool bjs = gvar.sendcmdtoserver(scmdstr);
                if (!bjs)
                {
                    MessageBox.Show("联接图像服务器失败,请检查网络或服务器配置");
                    iwait = -1;
                }
                else
                {
                    // The stream opened by sendcmdtoserver is reused. A single byte with value 1
                    // is sent, then ReceiveMsg runs on its own thread; the wait loop near the end
                    // of this method depends on that thread emptying filepaths.
                    _nws = gvar.netstream;
                    _cmdBuff[0] = 1;
                    senddata(_cmdBuff, 1);
                    //启动接收线程，接收服务器数据
                    _receiveThread = new Thread(new ThreadStart(this.ReceiveMsg));
                    _receiveThread.Start();
                }
            }
            else if (aloss.sfwqlx == "2")//oss
            {
                // The OSS client is created on first use and kept on aloss, so later saves reuse
                // it.
                if (aloss.oclient == null)
                {
                    aloss.oclient = aloss.newossclient();
                }
                for (int i = 0; i < filepaths.Count; i++)
                {
                    string pathsample = filepaths[i];
                    string[] ss = pathsample.Split(' ');
                    pathsample = "";
                    int j;
                    for (j = 3; j < ss.Length - 1; j++)
                    {
                        pathsample += ss[j] + " ";
                    }
                    pathsample += ss[j];
                    string src_fil = pathsample;
                    string[] sp = pathsample.Split('\\');
                    string file_name = sp[sp.Length - 1];
                    // Object key example: with ossprename "p", the entry above becomes
                    // "p/7/1001/05/sample/1001_05.sub".
                    string formatstring = "{0}/{1}/{2}/{3}/sample/{4}";
                    string sobj = string.Format(formatstring, aloss.ossprename, ss[0], ss[1], ss[2], file_name);
                    // A missing file or a failed upload is only logged; the loop continues and the
                    // REG command below is still sent.
                    if (System.IO.File.Exists(pathsample))
                    {
                        bool bupload = aloss.ossputfile(aloss.oclient, sobj, src_fil);
                        if (!bupload)
                        {
                            gvar.writelog(pathsample + "oss上传失败");
                        }
                    }
                    else
                    {
                        gvar.writelog(pathsample + "文件不存在");
                    }
                }
                // After the uploads, a REG command ending in 6 is sent to the server; if it cannot
                // be sent, iwait becomes -1 and no success message is shown later.
                string scmdstr = string.Format("REG,{0},{1},{2},6", getpara.sslid, getpara.scurksdm, getpara.scurkmdm);
                bool bjs = gvar.sendcmdtoserver(scmdstr);
                if (!bjs)
                {
                    MessageBox.Show("联接图像服务器失败,请检查网络或服务器配置");
                    iwait = -1;
                }
            }
            else if (aloss.sfwqlx == "3")//faststorage
            {
                // Type "3" posts each file as JSON to the gvar.gip:gvar.gport endpoint. Unlike the
                // OSS key, this key has no ossprename prefix, e.g. "7/1001/05/sample/1001_05.sub".
                for (int i = 0; i < filepaths.Count; i++)
                {
                    string pathsample = filepaths[i];
                    string[] ss = pathsample.Split(' ');
                    pathsample = "";
                    int j;
                    for (j = 3; j < ss.Length - 1; j++)
                    {
                        pathsample += ss[j] + " ";
                    }
                    pathsample += ss[j];

                    string[] sp = pathsample.Split('\\');
                    string file_name = sp[sp.Length - 1];
                    string formatstring = "{0}/{1}/{2}/sample/{3}";
                    string sobj = string.Format(formatstring, ss[0], ss[1], ss[2], file_name);

                    // The whole file is read into memory; Json.NET writes this byte array into the
                    // request body as a base64 string under "localFile".
                    byte[] bytes = System.IO.File.ReadAllBytes(pathsample);

                    // A fresh token is requested for every file uploaded.
                    string stoken = getFSToken();
                    Dictionary<string, Object> dic = new Dictionary<string, Object>(); //创建字典  
                    dic.Add("token", stoken);
                    dic.Add("objectName", sobj);
                    dic.Add("localFile", bytes);
                    string dicStr = JsonConvert.SerializeObject(dic);//调用JsonConver()序列化方法
                    byte[] bpostData = Encoding.UTF8.GetBytes(dicStr);//转成字节数组

                    string sobjname = string.Format("http://{0}:{1}/api/cm/upload/smtx/put_object", gvar.gip, gvar.gport);

                    // A response whose "code" is not "0", or any exception, only shows a message
                    // naming the file; the remaining files are still uploaded and the save goes
                    // on.
                    try
                    {
                        WebClient wc = new WebClient();
                        wc.Headers.Add("Content-Type", "application/json");
                        bresponseData = wc.UploadData(sobjname, "POST", bpostData);
                        srcString = Encoding.UTF8.GetString(bresponseData);
                        jsonStr = srcString;
                        JO = JsonConvert.DeserializeObject(jsonStr) as JObject;
                        sres = (string)JO["code"];
                        if (sres != "0")
                        {
                            MessageBox.Show(pathsample + "fastserver上传失败:" + sres);
                        }
                    }
                    catch (Exception)
                    {
                        MessageBox.Show(pathsample + "fastserver上传失败:catch");
                    }
                }
            }
            // checksubfile runs after the upload has already happened; if it fails, the handler
            // stops before any database work.
            if (!checksubfile(src))
            {
                return;
            }

            // For an https server URL the process-wide ServicePointManager protocol set is widened
            // before the webClient calls below. This affects every later web request in the
            // process.
            if (getpara.strServerIp.Contains("https:"))
            {
                System.Net.ServicePointManager.SecurityProtocol =
                    SecurityProtocolType.Ssl3 | SecurityProtocolType.Tls |
                    SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            }

            // Both fields are reset before the grid is refilled. ipkgtsl2 ends as the number of
            // objective rows loaded, and bbd becomes true if any row has a non-empty standard
            // answer.
            ipkgtsl2 = 0;
            bbd = false;
            dataGridView1.Rows.Clear();
            //客观题信息
            dataGridView1.ColumnHeadersDefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            dataGridView1.RowsDefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;

            // The CAST gives numeric order, so KGTBH "10" comes after "9". The reconciliation
            // loops below pair grid row i with KGTBH i+1 and kgt_sel[i], which relies on this
            // order and on numbering starting at 1.
            smysql = string.Format("select * from {0}.t_{1}_kgtxxb where kmdm = '{2}' ORDER BY CAST(KGTBH AS SIGNED)", 
                getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm);
            surl = string.Format("{0}/CloudMarking/webService_select.do", getpara.strServerIp);
            // The SQL text is encrypted with getpara.DES before posting, and encryption=1 in the
            // form body marks it as encrypted.
            smysql = getpara.DES(smysql, "YOUR_KEY");
            spostString = string.Format("yhzh={0}&token={1}&sql={2}&encryption=1", getpara.strDbUser, getpara.stoken, smysql);
            bpostData = Encoding.UTF8.GetBytes(spostString);
            webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
            bresponseData = webClient.UploadData(surl, "POST", bpostData);
            srcString = Encoding.UTF8.GetString(bresponseData);
            jsonStr = srcString;
            JO = JsonConvert.DeserializeObject(jsonStr) as JObject;
            resultarr = (JArray)JO["result"];
            sres = (string)JO["res"];
            smsg = (string)JO["msg"];
            // The service returns res as the string "True" on success. Otherwise its msg is shown,
            // the grid stays empty and ipkgtsl2 stays 0, which the branches below treat as "no
            // objective questions defined".
            if (sres != "True")
            {
                MessageBox.Show(smsg);
            }
            else
            {
                for (int i = 0; i < resultarr.Count; i++)
                {
                    JObject jo = (JObject)resultarr[i];
                    int irowcount = dataGridView1.Rows.Add();
                    dataGridView1.Rows[irowcount].Cells[0].Value = jo["DTTH"].ToString();
                    dataGridView1.Rows[irowcount].Cells[1].Value = jo["KGTBH"].ToString();
                    string sxzlx = jo["XZLX"].ToString();
                    // XZLX "0", "1" and "2" map to single-choice, multiple-choice and optional
                    // labels; any other value leaves the type cell unset. The reconciliation loops
                    // compare against the first two labels.
                    if (sxzlx == "0")
                    {
                        dataGridView1.Rows[irowcount].Cells[2].Value = "单选";
                    }
                    else if (sxzlx == "1")
                    {
                        dataGridView1.Rows[irowcount].Cells[2].Value = "多选";
                    }
                    else if (sxzlx == "2")
                    {
                        dataGridView1.Rows[irowcount].Cells[2].Value = "选做";
                    }
                    dataGridView1.Rows[irowcount].Cells[3].Value = jo["BZDA"].ToString();
                    dataGridView1.Rows[irowcount].Cells[4].Value = jo["MFFS"].ToString();
                    dataGridView1.Rows[irowcount].Cells[5].Value = jo["BFF"].ToString();
                    dataGridView1.Rows[irowcount].Cells[6].Value = jo["KFFS"].ToString();
                    string sbzda = jo["BZDA"].ToString();
                    if (sbzda != "")
                    {
                        bbd = true;
                    }
                    ipkgtsl2++;
                }
                // Number, index and type columns are locked; answer and score columns stay
                // editable in the grid.
                dataGridView1.Columns[0].ReadOnly = true;
                dataGridView1.Columns[1].ReadOnly = true;
                dataGridView1.Columns[2].ReadOnly = true;
            }

            // izgts counts already-defined subjective questions; a zero count lets the XML
            // subjective statements be added in several branches below.
            int izgts = getzgtcnt();
            string sql_text = "";
            getgstx();
            // Answer-sheet info is loaded into DefDll only when a sheet QR code was found by
            // getgstx and a lookup by it returns a positive value.
            if (sDTKEWM != "" && getdtkysbyewm(sDTKEWM,0) > 0)
            {
                DefDll.readdtkxx(getpara.sdtkxx);
            }
            List<string> sqls = new List<string>();
            sqls.Clear();
            // The statements produced from the .sub file are kept only in the default branch and
            // in mode "3" when the counts mismatch; the other branches clear them. sqlsforsubgsdy
            // is stored separately into the gsdy column after the main batch.
            sqls = ReadSubFormat(src);
            string sqlsforsubgsdy = ReadSubFormatForJson.ReadSubFormat(src);

            // slzxms picks how existing rows are reconciled with the XML-derived lists:
            // kgt_xmlsqls for objective questions, zgt_xmlsqls for subjective ones, and kgt_sel
            // for each question's choice type.
            if (getpara.slzxms == "3")
            {
                // Mode "3" only corrects choice types, and only when grid rows, XML statements and
                // kgt_sel all have the same count. Example: grid row 4 shows multiple-choice and
                // kgt_sel[3] is "0", so KGTBH '4' is updated to XZLX '0'. Rows that already agree
                // produce no statement.
                if (ipkgtsl2 == kgt_xmlsqls.Count && kgt_xmlsqls.Count == kgt_sel.Count)
                {
                    sqls.Clear();
                    for (int i = 0; i < ipkgtsl2; i++)
                    {
                        string ssql = "";
                        if (kgt_sel[i] == "0" && dataGridView1.Rows[i].Cells[2].Value.ToString() != "单选")
                        {
                            ssql = string.Format("update {0}.t_{1}_kgtxxb set XZLX = '0'  where KMDM = '{2}' and KGTBH = '{3}'"
                            ,getpara.strDatabase,getpara.scurksdm, getpara.scurkmdm, (i + 1).ToString());
                            sqls.Add(ssql);
                        }

                        if (kgt_sel[i] == "1" && dataGridView1.Rows[i].Cells[2].Value.ToString() != "多选")
                        {
                            ssql = string.Format("update {0}.t_{1}_kgtxxb  set XZLX = '1' where KMDM = '{2}' and KGTBH = '{3}'"
                            ,getpara.strDatabase,getpara.scurksdm, getpara.scurkmdm, (i + 1).ToString());
                            sqls.Add(ssql);
                        }
                    }

                }
                else
                {
                    // On any count mismatch a message is shown but sqls is not cleared, so the
                    // statements read from the .sub file still run.
                    if (ipkgtsl2 != kgt_xmlsqls.Count)
                    {
                        MessageBox.Show("已定义格式与XML格式客观题数目不一致，请核对后重新定义");
                    }
                    else if (kgt_xmlsqls.Count != kgt_sel.Count)
                    {
                        MessageBox.Show("已定义格式与XML格式客观题数目不一致，请核对后重新定义");
                    }
                    else
                    {
                        MessageBox.Show("已定义格式与XML格式客观题数据不一致，请核对后重新定义");
                    }
                }
            }
            else if (getpara.slzxms == "2")
            {
                // Mode "2": with no objective rows, all XML objective statements are inserted.
                // With a matching count, only types are corrected. With a differing count, the
                // user is asked whether to overwrite.
                sqls.Clear();
                if (ipkgtsl2 == 0)
                {
                    for (int i = 0; i < kgt_xmlsqls.Count; i++)
                    {
                        sqls.Add(kgt_xmlsqls[i]);
                    }
                }
                else if (ipkgtsl2 == kgt_xmlsqls.Count)
                {
                    if (kgt_sel.Count == ipkgtsl2)
                    {
                        sqls.Clear();
                        for (int i = 0; i < ipkgtsl2; i++)
                        {
                            string ssql = "";
                            if (kgt_sel[i] == "0" && dataGridView1.Rows[i].Cells[2].Value.ToString() != "单选")
                            {
                                ssql = string.Format("update {0}.t_{1}_kgtxxb set XZLX = '0'  where KMDM = '{2}' and KGTBH = '{3}'"
                                , getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, (i + 1).ToString());
                                sqls.Add(ssql);
                            }

                            if (kgt_sel[i] == "1" && dataGridView1.Rows[i].Cells[2].Value.ToString() != "多选")
                            {
                                ssql = string.Format("update {0}.t_{1}_kgtxxb  set XZLX = '1' where KMDM = '{2}' and KGTBH = '{3}'"
                                , getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, (i + 1).ToString());
                                sqls.Add(ssql);
                            }
                        }

                    }
                    else
                    {
                        // If kgt_sel has a different count, only a message is shown and no
                        // objective statements are queued.
                        MessageBox.Show("格式定义客观题数量与XML模板中数量不一致，请检查！");
                    }
                }
                else
                {
                    string sline = string.Format("已经设置了客观题，但是原来设置的与现在设置的个数不相等\r\n,请问是否覆盖重新设置？");
                    DialogResult dr = MessageBox.Show(this, sline, "提示", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                    // Answering Yes deletes the subject's objective rows at once, outside the main
                    // batch, and then queues the XML inserts. Answering No leaves no objective
                    // statements.
                    if (dr == DialogResult.Yes)
                    {
                        //先删除原来记录
                        List<string> sqlstmp = new List<string>();
                        sqlstmp.Clear();
                        string ssql = string.Format("delete from {0}.t_{1}_kgtxxb  where KMDM = '{2}'"
                            , getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm);
                        sqlstmp.Add(ssql);
                        int ret = runsqls(sqlstmp);
                        if (ret < 0)
                        {
                            MessageBox.Show("清除格式失败!", "信息提示");
                        }
                        //再加入新纪录
                        sqls.Clear();
                        for (int i = 0; i < kgt_xmlsqls.Count; i++)
                        {
                            sqls.Add(kgt_xmlsqls[i]);
                        }
                    }
                    else
                    {
                        sqls.Clear();
                    }
                }

                // Whatever izgts is, mode "2" queues the same steps: delete the subject's
                // subjective and region rows, then add every XML subjective statement.
                if (izgts == 0)
                {
                    sql_text = string.Format("delete from {0}.t_{1}_zgtxxb  where KMDM = '{2}'"
                    , getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm);
                    sqls.Add(sql_text);

                    sql_text = string.Format("delete from {0}.t_{1}_txqyxxb  where KMDM = '{2}'"
                    , getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm);

                    sqls.Add(sql_text);

                    for (int i = 0; i < zgt_xmlsqls.Count; i++)
                    {
                        sqls.Add(zgt_xmlsqls[i]);
                    }
                }
                else
                {
                    sql_text = string.Format("delete from {0}.t_{1}_zgtxxb  where KMDM = '{2}'"
                    , getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm);
                    sqls.Add(sql_text);
                    sql_text = string.Format("delete from {0}.t_{1}_txqyxxb  where KMDM = '{2}'"
                    , getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm);

                    sqls.Add(sql_text);
                    for (int i = 0; i < zgt_xmlsqls.Count; i++)
                    {
                        sqls.Add(zgt_xmlsqls[i]);
                    }
                }
            }
            else if (getpara.slzxms == "4" || getpara.slzxms == "5")
            {
                // Modes "4" and "5" only fill gaps. XML objective inserts are queued only when no
                // objective rows exist, and subjective rows are replaced only when none are
                // defined.
                sqls.Clear();
                if (ipkgtsl2 == 0)
                {
                    for (int i = 0; i < kgt_xmlsqls.Count; i++)
                    {
                        sqls.Add(kgt_xmlsqls[i]);
                    }
                }
                if (izgts == 0)
                {
                    sql_text = string.Format("delete from {0}.t_{1}_zgtxxb  where KMDM = '{2}'"
                    , getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm);
                    sqls.Add(sql_text);

                    sql_text = string.Format("delete from {0}.t_{1}_txqyxxb  where KMDM = '{2}'"
                    , getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm);
                    sqls.Add(sql_text);


                    for (int i = 0; i < zgt_xmlsqls.Count; i++)
                    {
                        sqls.Add(zgt_xmlsqls[i]);
                    }

                }
            }
            else
            {
                // In the default mode the .sub statements are kept. If objective rows exist and
                // their count differs from kgt_sel, Yes deletes them at once and No discards the
                // entire batch. With no rows, the delete runs unconditionally.
                if (ipkgtsl2 > 0)
                {
                    if (ipkgtsl2 != kgt_sel.Count)
                    {
                        string sline = string.Format("已经设置了客观题，但是原来设置的与现在设置的个数不相等\r\n,请问是否覆盖重新设置？");
                        DialogResult dr = MessageBox.Show(this, sline, "提示", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                        if (dr == DialogResult.Yes)
                        {
                            //先删除原来记录
                            List<string> sqlstmp = new List<string>();
                            sqlstmp.Clear();
                            string ssql = string.Format("delete from {0}.t_{1}_kgtxxb  where KMDM = '{2}'"
                                , getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm);
                            sqlstmp.Add(ssql);
                            int ret = runsqls(sqlstmp);
                            if (ret < 0)
                            {
                                MessageBox.Show("清除格式失败!", "信息提示");
                            }
                        }
                        else
                        {
                            sqls.Clear();
                        }
                    }
                }
                else
                {
                    //先删除原来记录
                    List<string> sqlstmp = new List<string>();
                    sqlstmp.Clear();
                    string ssql = string.Format("delete from {0}.t_{1}_kgtxxb  where KMDM = '{2}'"
                        , getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm);
                    sqlstmp.Add(ssql);
                    int ret = runsqls(sqlstmp);
                    if (ret < 0)
                    {
                        MessageBox.Show("清除格式失败!", "信息提示");
                    }
                }
                // sqyyhms "1" rebuilds subjective questions and regions from SelManage after
                // deleting the existing ones.
                if (getpara.sqyyhms == "1")//试卷
                {
                    sql_text = string.Format("delete from {0}.t_{1}_zgtxxb  where KMDM = '{2}'"
                    , getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm);
                    sqls.Add(sql_text);

                    sql_text = string.Format("delete from {0}.t_{1}_txqyxxb  where KMDM = '{2}'"
                    , getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm);
                    sqls.Add(sql_text);

                    int stbh = 0;
                    string sdfdmc = "";
                    double score = 0;
                    string sfzqyids;
                    for (int i = 0; i < SelManage.Length; i++)
                    {
                        // Each top-level block (non-zero id, non-empty text, kzqy 0) becomes one
                        // question, numbered by stbh from 1. Child blocks with kzqy 1 whose kzqyId
                        // equals the parent's SelBlockId are appended to TXQY, e.g. parent "A"
                        // with children "B" and "C" gives "A,B,C". DFDSL is fixed at "1", and the
                        // name and score are reused for DFDMC and DFDFS.
                        if (SelManage[i].SelBlockId != 0 && SelManage[i].SelText != "" && SelManage[i].kzqy == 0)
                        {
                            stbh++;
                            sdfdmc = SelManage[i].SelText;
                            score = SelManage[i].score;
                            sfzqyids = sdfdmc;
                            for (int j = 0; j < SelManage.Length; j++)
                            {
                                if (SelManage[i].SelBlockId == SelManage[j].kzqyId
                                    && SelManage[j].SelText != "" && SelManage[j].kzqy == 1)
                                {
                                    sfzqyids += "," + SelManage[j].SelText;
                                }
                            }
                            sql_text = string.Format("insert {0}.t_{1}_zgtxxb (KMDM,STBH,STMC,STMF,TXQY,DFDSL,DFDMC,DFDFS) values ('{2}','{3}','{4}',{5},'{6}','{7}','{4}','{5}')"
                            , getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, stbh.ToString(), sdfdmc, score.ToString(),
                                sfzqyids, "1");
                            sqls.Add(sql_text);
                        }
                        // Every named block, parent or child, gets its own region row with the
                        // block text as QYID and name, and the fixed position "1:0;0;0;0".
                        if (SelManage[i].SelBlockId != 0 && SelManage[i].SelText != "")
                        {
                            sdfdmc = SelManage[i].SelText;
                            sql_text = string.Format("insert {0}.t_{1}_txqyxxb (KMDM,QYID,QYMC,QYWZ) values ('{2}',{3},'{3}','{4}')"
                            , getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, sdfdmc, "1:0;0;0;0");
                            sqls.Add(sql_text);
                        }
                    }
                    string sjsqids = "";
                    // Ids for the jsq statements start at 201: three statements give "201,202,203"
                    // once the trailing comma is cut, and that list is stored in JSQWZ.
                    for (int i = 0; i < jsq_xmlsqls.Count; i++)
                    {
                        sqls.Add(jsq_xmlsqls[i]);
                        sjsqids = string.Format("{0}{1},", sjsqids, (i + 201).ToString());
                    }
                    if (sjsqids.Length > 0)
                    {
                        sjsqids = sjsqids.Substring(0, sjsqids.Length - 1);
                        sql_text = string.Format("update {0}.t_{1}_gsdyxxb set JSQWZ = '{3}' where KMDM = '{2}'"
                            , getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, sjsqids);
                        sqls.Add(sql_text);
                    }
                }
                else
                {
                    // sqyyhms "2" appends the XML subjective and jsq statements without deleting
                    // existing subjective rows first.
                    if (getpara.sqyyhms == "2")//小题
                    {
                        for (int i = 0; i < zgt_xmlsqls.Count; i++)
                        {
                            sqls.Add(zgt_xmlsqls[i]);
                        }
                        string sjsqids = "";
                        for (int i = 0; i < jsq_xmlsqls.Count; i++)
                        {
                            sqls.Add(jsq_xmlsqls[i]);
                            sjsqids = string.Format("{0}{1},", sjsqids, (i + 201).ToString());
                        }
                        if (sjsqids.Length > 0)
                        {
                            sjsqids = sjsqids.Substring(0, sjsqids.Length - 1);
                            sql_text = string.Format("update {0}.t_{1}_gsdyxxb set JSQWZ = '{3}' where KMDM = '{2}'"
                                , getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, sjsqids);
                            sqls.Add(sql_text);
                        }
                    }
                    else
                    {
                        // In any other sqyyhms mode, when both OMR score count and subjective
                        // count are positive, the existing subjective and region rows are deleted
                        // at once and nothing is inserted here.
                        if (iOmrScorecnt > 0 && izgts > 0)
                        {
                            //先删除原来记录
                            List<string> sqlstmp = new List<string>();
                            sqlstmp.Clear();
                            string ssql = string.Format("delete from {0}.t_{1}_zgtxxb  where KMDM = '{2}'"
                                , getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm);
                            sqlstmp.Add(ssql);
                            ssql = string.Format("delete from {0}.t_{1}_txqyxxb  where KMDM = '{2}'"
                            , getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm);
                            sqlstmp.Add(ssql);
                            int ret = runsqls(sqlstmp);
                            if (ret < 0)
                            {
                                MessageBox.Show("清除格式失败!", "信息提示");
                            }
                        }
                    }
                }
            }
            // The ysqftsx column is written only in sqyyhms mode "2" and only for a positive
            // count.
            if (ysqftsl > 0 && getpara.sqyyhms == "2")
            {
                string ssql = string.Format("update {0}.t_{1}_gsdyxxb set ysqftsx = {2} where kmdm = '{3}'"
                    , getpara.strDatabase, getpara.scurksdm, ysqftsl, getpara.scurkmdm);
                sqls.Add(ssql);

            }

            // OMR positions and objective info are written together, and only when OMR position
            // data exists.
            if (somrzbxx != "")
            {
                string ssql = string.Format("update {0}.t_{1}_gsdyxxb set omrwz = '{2}',kgtxx = '{3}' where kmdm = '{4}'"
                    , getpara.strDatabase, getpara.scurksdm, somrzbxx, skgtxx, getpara.scurkmdm);
                sqls.Add(ssql);
            }
            if (skgtxtwz != "")
            {
                string ssql = string.Format("update {0}.t_{1}_gsdyxxb set kgtxtwz = '{2}' where kmdm = '{3}'"
                    , getpara.strDatabase, getpara.scurksdm, skgtxtwz, getpara.scurkmdm);
                sqls.Add(ssql);
            }
            // An empty sjlx is written as an explicit NULL; that format string takes ssjlx as an
            // argument but never uses it.
            if (ssjlx != "")
            {
                string ssql = string.Format("update {0}.t_{1}_gsdyxxb set sjlx = '{2}' where kmdm = '{3}'"
                    , getpara.strDatabase, getpara.scurksdm, ssjlx, getpara.scurkmdm);
                sqls.Add(ssql);
            }
            else
            {
                string ssql = string.Format("update {0}.t_{1}_gsdyxxb set sjlx = NULL where kmdm = '{3}'"
                    , getpara.strDatabase, getpara.scurksdm, ssjlx, getpara.scurkmdm);
                sqls.Add(ssql);
            }
            if (gvar.skmewm != "")
            {
                string ssql = string.Format("update {0}.t_{1}_gsdyxxb set DTKEWM = '{2}' where kmdm = '{3}'"
                    , getpara.strDatabase, getpara.scurksdm, gvar.skmewm, getpara.scurkmdm);
                sqls.Add(ssql);
            }
            // Regardless of mode, when no objective rows were loaded and the sheet QR code is set,
            // the XML objective statements are appended here.
            if (ipkgtsl2 == 0 && getpara.sdtkewm != "")
            {
                for (int i = 0; i < kgt_xmlsqls.Count; i++)
                {
                    sqls.Add(kgt_xmlsqls[i]);
                }
            }
            // XML subjective statements are appended when none are defined, a sheet QR code is set
            // and the sheet type is "1".
            if (izgts == 0 && getpara.sdtkewm != "" && getpara.sdtklx == "1")
            {
                for (int i = 0; i < zgt_xmlsqls.Count; i++)
                {
                    sqls.Add(zgt_xmlsqls[i]);
                }
            }
            // runsqls signals failure with a negative result; then the handler stops before the
            // stamp, the gsdy update and the upload wait. Uploads and any immediate deletes done
            // above are not undone.
            int iw = runsqls(sqls);
            if (iw < 0)
            {
                MessageBox.Show("保存数据库失败，请清除格式后重新保存!", "信息提示");
                return;
            }
            // sendJxxxForYdb is reached only after the main batch has succeeded.
            sendJxxxForYdb();



            sqls.Clear();
            string ssql1 = "";
            // The user and time stamp runs as its own batch, and its result is not checked.
            ssql1 = string.Format("update {0}.t_{1}_gsdyxxb set GSDYYH  = '{2}', GSDYSJ = NOW() where kmdm = '{3}'"
                    , getpara.strDatabase, getpara.scurksdm, getpara.strDbUser, getpara.scurkmdm);
            sqls.Add(ssql1);
            iw = runsqls(sqls);

            sqls.Clear();
            if (sqlsforsubgsdy != "")
            {
                ssql1 = string.Format("update {0}.t_{1}_gsdyxxb set gsdy = '{2}' where kmdm = '{3}'"
                , getpara.strDatabase, getpara.scurksdm, sqlsforsubgsdy, getpara.scurkmdm);
                sqls.Add(ssql1);
            }
            // runsqlsforgsdy is called even when the list is empty, which happens when the
            // serialized format is an empty string.
            iw = runsqlsforgsdy(sqls);
            //wait upload sample
            if (aloss.sfwqlx == "1" && iwait == 0)
            {
                // Polls every 100 ms, pumping the UI with DoEvents, until filepaths is emptied.
                // After 300 polls (about 30 seconds plus event time) it warns and leaves iwait at
                // 301.
                while (true)
                {
                    if (filepaths.Count == 0)
                    {
                        break;
                    }
                    if (iwait > 300)
                    {
                        MessageBox.Show("网络上传速度过慢，请检查");
                        break;
                    }
                    System.Threading.Thread.Sleep(100);
                    System.Windows.Forms.Application.DoEvents();
                    iwait++;
                }
            }
            // The success message needs iwait between 0 and 300. The OSS and HTTP paths leave it
            // at 0, a failed connection sets -1, and a timeout sets 301.
            if (iwait <= 300 && iwait >= 0)
            {

                MessageBox.Show("保存格式文件成功!", "信息提示");
            }
            if (ipkgtsl2 > 0)
            {
                // When objective rows exist and the stored objective position or info differs from
                // the newly built values, the user is told to run recognition again.
                if (skgtxtwz != sDKGTXTWZ || sDKGTXX != skgtxx )
                {
                    MessageBox.Show("选择题信息有变化，请重新识别!", "信息提示");
                }
            }
            // bsave is set whenever the main batch succeeded, even if the upload timed out or the
            // connection failed.
            bsave = true;
        }

        //告诉sf程序，格式保存结束
        public static bool SendMessageString(string smsg)
        {
            // Finds the target by its exact window title; when no such window exists, nothing is
            // sent and false is returned.
            int hWnd = FindWindow(null, "扫描格式模板");            
            if (hWnd == 0)
            {
                return false;
            }
            // cbData is the string's length in the system default code page plus one byte for a
            // terminator. dwData 100 tells the receiver what kind of message this is, and
            // SendMessage waits until the receiver has handled it.
            byte[] sarr = System.Text.Encoding.Default.GetBytes(smsg);
            int len = sarr.Length;
            COPYDATASTRUCT cds;
            cds.dwData = (IntPtr)100;
            cds.lpData = smsg;
            cds.cbData = len + 1;
            SendMessage(hWnd, WM_COPYDATA, 0, ref cds);

            return true;
        }

        //判断是否定义缺考信息
        private bool CheckPreDefine(byte Subid)
        {
            //判断是否定义缺考信息
            if (LoadDll.bDefQK(Subid) < 1 && getpara.NOMAX_def == "1")
            {
                MessageBox.Show("未定义缺考信息!", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            //判断是否定义违纪信息
            if (LoadDll.bDefWj(Subid) < 1 && getpara.NOMAX_def == "1")
            {
                MessageBox.Show("未定义违纪信息!", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            // Both checks only warn, and only when NOMAX_def is "1". The result is always true, so
            // callers never stop on it.
            return true;
        }

        /// <summary>
        /// Shows the current new format's subject code and name joined by an underscore.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            MessageBox.Show(newFormat.kmdm + "_" + newFormat.kmmc);
        }

        //打开格式文件
        private void 打开格式文件FToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string sfilepath;
            
            // Cancelling the dialog returns without change; otherwise the chosen path is handed to
            // opensubfile.
            if (openFileDialog1.ShowDialog()== System.Windows.Forms.DialogResult.OK)
            {
                sfilepath = openFileDialog1.FileName;
            }
            else
            {
                return;
            }
            opensubfile(sfilepath);
        }
    }
}

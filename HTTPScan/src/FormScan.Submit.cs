/*
 * Handles the submit button for a scan session. It first runs a series of gates that can each stop
 * with a message: login state, the dongle check, each row's status flag, the subject flag and
 * confirmation of unscanned records. It then walks the scanned rows and builds two lists: SQL
 * statements for the server, and image-path lines grouped into blocks that each start with a
 * "wjline" marker. The blocks are written to numbered temp files, read back and compared with the
 * in-memory list, and every image path is checked on disk. The SQL is then posted to the server's
 * update web service, and only when the server returns "True" are the lists published, a
 * background thread started and the grids reset.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Net;
using System.IO;
using System.Threading;
using System.Data.SqlClient;
using System.Data.Odbc;
using System.Runtime.InteropServices;
using System.Media;
using System.Runtime;
using System.Drawing.Imaging;
using static System.Net.WebRequestMethods;
using System.Security.Cryptography.X509Certificates;
using System.CodeDom.Compiler;
using System.Drawing.Text;

namespace HTTPScan
{
    public partial class FormScan : Form
    {
        /// <summary>
        /// Works on the shared getpara settings and on form fields (webClient, smysql, surl, JO and
        /// others). getpara.bclring is set to true while the upload runs and is cleared at the end
        /// along with setting bmain2tjflag.
        /// </summary>
        private void button3_Click(object sender, EventArgs e)
        {
            // While byddl is set, the session is treated as logged in elsewhere and nothing is
            // submitted.
            if (getpara.byddl)
            {
                MessageBox.Show("此用户异地登录，请重新登录！");
                return;
            }

            // The result is used only by the DCM5 school-code comparison further down.
            string ssysno = checksysno(getpara.sysno);
            if (getpara.bcheckdog)
            {
                // Machine types 1, 3 and 4, and the listed serials, skip the dongle check.
                // Clearing bcheckdog makes later clicks skip this whole block.
                if (getpara.imathinetype == 3 || getpara.imathinetype == 4 || getpara.imathinetype == 1
                    || getpara.sysno == "DCM1-AAAA-BBBB-CCCC-DDDD" || getpara.sysno == "DCM1-ESSC-ZE4L-UJSD-TVWS"
                    || getpara.sysno == "DCM1-VAL8-F6P9-TYWY-537Z"|| getpara.sysno == "DCM5-1047-124W-9T4A-VX35")
                {
                    getpara.bcheckdog = false;
                }
                else
                {
                    // CheckDog_et199 must return exactly 1 for the dongle to count as present.
                    if (getpara.CheckDog_et199() != 1)
                    {
                        MessageBox.Show("加密狗检测错误，请确定计算机是否插入正确的软件加密狗！");
                    }
                    else
                    {
                        // A negative result from checkdogsno means the dongle serial does not
                        // match, and submission stops.
                        if (checkdogsno(getpara.sysno) < 0)
                        {
                            MessageBox.Show("加密狗序列号错误，请确定计算机是否插入正确的软件加密狗！");
                            return;
                        }
                        // Substring(0, 4) needs sysno to be at least four characters long. For
                        // DCM5 serials, a five-character skhqz must equal the checksysno result.
                        // Any other length of skhqz passes.
                        if (getpara.sysno.Substring(0, 4) == "DCM5")
                        {
                            if (getpara.skhqz.Length == 5 && getpara.skhqz != ssysno)
                            {
                                MessageBox.Show("学校代码与实例不符合");
                                return;
                            }
                        }
                    }
                }
            }

            // With nothing scanned, the list counter is reset and the method returns before any
            // progress form or file is created.
            if (dataGridView1.Rows.Count == 0)
            {
             
                getpara.iscanlistcnt = 0;

                return;
            }
            // Every row must be settled before submitting. In exam-number mode (bsbksh) the status
            // must be "9" or "8"; otherwise only "9" is accepted. The first row that fails aborts
            // the submit.
            if (getpara.bsbksh)
            {
                for (int i = 0; i < dataGridView1.RowCount; i++)
                {
                    string ss = dataGridView1.Rows[i].Cells["sbbz"].Value.ToString();
                    if (ss != "9" && ss != "8")
                    {
                        MessageBox.Show("请处理完毕扫描表中的异常再提交！");
                        return;
                    }
                }
            }
            else
            {
                for (int i = 0; i < dataGridView1.RowCount; i++)
                {
                    string ss = dataGridView1.Rows[i].Cells["sbbz"].Value.ToString();
                    if (ss != "9")
                    {
                        MessageBox.Show("请处理完毕扫描表中的异常再提交！");
                        return;
                    }
                }
            }

            // Extra checks that apply only in exam-number mode: the page check, the subject flags,
            // and the list of unscanned candidates.
            if (getpara.bsbksh)
            {
                int icnt = 0;
                // checkmpage(true) returning false stops submission; any message it shows is its
                // own.
                if (!checkmpage(true))
                {
                    return;
                }
                icnt = 0;

                string sbkkc = "科目不正确：";
                // Rows whose KMBZ is "0" are collected as 1-based row numbers. For example, rows 0
                // and 3 give the suffix "1;4;". A missing cell is ignored and does not count.
                for (int i = 0; i < dataGridView1.RowCount; i++)
                {
                    try
                    {
                        if (dataGridView1.Rows[i].Cells["KMBZ"].Value.ToString() == "0")
                        {
                            icnt++;
                            sbkkc = sbkkc + (i + 1).ToString() + ";";
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                // Wrong subjects do not block the submit; the user only has to confirm.
                if (icnt > 0)
                {
                    string s = string.Format("{0}，确定提交吗？", sbkkc);
                    DialogResult dr = MessageBox.Show(this, s, "提示", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
                    if (dr != DialogResult.Yes)
                    {
                        return;
                    }
                }


                icnt = 0;
                string sqskc = "";
                string sqsks = "";
                // Rows in dataGridView2 whose sbbz2 is not "1" count as unscanned. sqsks collects
                // "cell0:cell1;" for each of them, while sqskc keeps only the kc2 of the last such
                // row.
                for (int i = 0; i < dataGridView2.RowCount; i++)
                {
                    if (dataGridView2.Rows[i].Cells["sbbz2"].Value.ToString() != "1")
                    {
                        sqsks += string.Format("{0}:{1};", dataGridView2.Rows[i].Cells[0].Value.ToString(), dataGridView2.Rows[i].Cells[1].Value.ToString());
                        sqskc = dataGridView2.Rows[i].Cells["kc2"].Value.ToString();
                        icnt++;
                    }
                }

                if (icnt>0)
                {
                    // When glyqrqs is "1", a missing scan needs a Yes answer and a successful
                    // FormVermm2 login. Otherwise only ismkzfw 2 or 3 asks for confirmation, and
                    // any other value proceeds with no prompt.
                    if (getpara.glyqrqs == "1")
                    {
                        string s = string.Format("未扫描列表中有{0}条记录未扫描，确定缺扫并提交吗？", icnt);
                        DialogResult dr = MessageBox.Show(this, s, "提示", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
                        if (dr != DialogResult.Yes)
                        {
                            return;
                        }

                        FormVermm2 fv = new FormVermm2();
                        fv.StartPosition = FormStartPosition.CenterParent;
                        fv.sqskc = sqskc;
                        fv.sqsks = sqsks;
                        fv.ShowDialog();
                        // bLogin false means the verification dialog was cancelled or failed, so
                        // nothing is submitted.
                        if (!fv.bLogin)
                        {
                            return;
                        }
                    }
                    else
                    {
                        if (getpara.ismkzfw == 3 || getpara.ismkzfw == 2)
                        {
                            string s = string.Format("未扫描列表中有{0}条记录未扫描，确定缺扫并提交吗？", icnt);
                            DialogResult dr = MessageBox.Show(this, s, "提示", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
                            if (dr != DialogResult.Yes)
                            {
                                return;
                            }
                        }
                    }
                }

            }

            // lsql collects the SQL statements and lslist the list-file lines. The Clear calls on
            // the new lists have no effect.
            string ssql = "";
            List<string> lsql = new List<string>();
            lsql.Clear();
            List<string> lslist = new List<string>();
            lslist.Clear();
            string slilne = "";
            // igjzzjxy is the number of sheet rows per list block; 0 or less disables splitting by
            // count. iylixy counts the rows in the current block.
            int igjzzjxy = getpara.iscwjjls;
            int iylixy = 0;

            // The header line of each block always starts with txfwqip, txfwqdk and strServerIp.
            // Server type "2" adds the storage endpoint, bucket, prefix and key pair. Type "3"
            // adds the type and the key pair. Type "1" adds the type only.
            if (aloss.sfwqlx == "1")
            {
                slilne = string.Format("{0} {1} {2} 1", getpara.txfwqip, getpara.txfwqdk, getpara.strServerIp);
            }
            else if (aloss.sfwqlx == "2")
            {
                slilne = string.Format("{0} {1} {2} {3} {4} {5} {6} {7} {8} {9}", getpara.txfwqip, getpara.txfwqdk, getpara.strServerIp
                , aloss.sfwqlx, aloss.endpoint, aloss.innerendpoint, aloss.bucketName, aloss.ossprename, aloss.accessKeyId, aloss.accessKeySecretm);
            }
            else if (aloss.sfwqlx == "3")
            {
                slilne = string.Format("{0} {1} {2} 3 {3} {4}", getpara.txfwqip, getpara.txfwqdk, getpara.strServerIp
                    , aloss.accessKeyId, aloss.accessKeySecretm);
            }
            else
            {
                slilne = string.Format("{0} {1} {2}", getpara.txfwqip, getpara.txfwqdk, getpara.strServerIp);
            }
            // The format string has no placeholder, so slinestr is the literal "wjline". It is
            // kept in lslist only as a block separator and is never written to a file.
            string slinestr = string.Format("wjline", "");
            lslist.Add(slinestr);
            lslist.Add(slilne);

            List<string> lsfilelist = new List<string>();
            lsfilelist.Clear();

            int ilinenum = 0;

            // Only a starting value: each two-page row replaces it with its own id, and after the
            // loop it is rebuilt from the first row.
            string smldid = string.Format("{0}_{1}_{2}_{3}", getpara.sslid, getpara.scurksdm, getpara.scurkmdm, sTime);

            // The "submitting" notice is shown without blocking. Every later exit closes it,
            // either directly or through the final lines.
            FormTs2 fw00 = new FormTs2();
            fw00.stishi = "正在提交，请稍侯......";
            fw00.Show();

            // Holds the subject code of the previous row so that a change of subject can start a
            // new block.
            string skmdmold = "";

            try
            {
                for (int i = 0; i < dataGridView1.Rows.Count; i++)
                {
                    string pagenum = dataGridView1.Rows[i].Cells["pagenum"].Value.ToString();
                    string sbbz = dataGridView1.Rows[i].Cells["sbbz"].Value.ToString();
                    string skang = "";
                    // Stays 100 when the TXKXD cell is missing or not numeric. Any other value
                    // adds ztcjbz = '2' to the kmcjb update further down.
                    int iTXKXD = 100;
                    try
                    {
                        iTXKXD = Convert.ToInt32(dataGridView1.Rows[i].Cells["TXKXD"].Value.ToString());
                    }
                    catch
                    {

                    }


                    string skmdm = "";
                    try
                    {
                        skmdm = dataGridView1.Rows[i].Cells["kmdm"].Value.ToString();
                    }
                    catch (Exception)
                    {
                    }
                    // A blank or unreadable kmdm falls back to the session's current subject.
                    if (skmdm == "")
                    {
                        skmdm = getpara.scurkmdm;
                    }

                    if (skmdmold == "")
                    {
                        skmdmold = skmdm;
                    }
                    else
                    { 
                        // A new subject resets the per-block count and appends a marker and a
                        // header. Rows with subjects A, A, B therefore give two blocks, [A, A] and
                        // [B].
                        if (skmdmold != skmdm)
                        {
                            iylixy = 0;
                            lslist.Add(slinestr);
                            lslist.Add(slilne);
                            skmdmold = skmdm;
                        }
                    }

                    string sOMRvalue = "";
                    string bkgygy = "";
                    string myy = "";
                    double jjzgtm = 0;
                   
                    // In OMR mode the answer string is escaped for SQL, and an empty one becomes
                    // "*". sbomr gets "1" unless the status is "5". The subjective score is read
                    // from ZGTOMR only when izgtws > 0, and stays 0 on a parse failure.
                    if (getpara.iomrdtk == 1)
                    {
                        sOMRvalue = EscapeSqlValue(dataGridView1.Rows[i].Cells["OMR"].Value.ToString());
                        if (sOMRvalue == "")
                        {
                            sOMRvalue = "*";
                        }

                        if (sbbz != "5")
                        {
                            bkgygy = "1";
                        }

                        if (izgtws > 0 && getpara.iomrdtk == 1)
                        {
                            try
                            {
                                jjzgtm = Convert.ToDouble(dataGridView1.Rows[i].Cells["ZGTOMR"].Value.ToString());
                            }
                            catch
                            {

                            }
                        }

                    }


                    // skang becomes the dybz column: "1" for a settled status-9 row, "0"
                    // otherwise.
                    if (sbbz == "9")
                    {
                        skang = "1";
                    }
                    else
                    {
                        skang = "0";
                    }

                    // Only rows whose pagenum is "1,2," produce list lines or SQL. Any other row
                    // only takes part in the subject-change check above.
                    if (pagenum == "1,2,")
                    {
                        // Cell 0 holds the sheet id, and cells 1 and 2 hold the front and back
                        // image paths.
                        smldid = dataGridView1.Rows[i].Cells[0].Value.ToString();
                        string sfilename1 = dataGridView1.Rows[i].Cells[1].Value.ToString();
                        string sfilename2 = dataGridView1.Rows[i].Cells[2].Value.ToString();

                        // A row of another subject has its images copied, overwriting, into
                        // ScanFilePath\sslid\scurksdm\skmdm\ under names from GetFilePath for
                        // pages 1 and 2. From here on, the copies are the paths that are listed.
                        if (skmdm != getpara.scurkmdm)
                        {
                            string smlmlj = string.Format("{0}\\{1}\\{2}\\{3}\\", getpara.ScanFilePath, getpara.sslid
                                , getpara.scurksdm, skmdm);
                            string sfilename3 = getpara.GetFilePath(smlmlj, smldid, 1);
                            string sfilename4 = getpara.GetFilePath(smlmlj, smldid, 2);

                            System.IO.File.Copy(sfilename1, sfilename3, true);
                            System.IO.File.Copy(sfilename2, sfilename4, true);

                            sfilename1 = sfilename3;
                            sfilename2 = sfilename4;
                        }

                        string sfilename11 = "";
                        string sfilename22 = "";

                        // Each list line is "sslid scurksdm kmdm path". The read-back check later
                        // takes the fourth space-separated field as the file to look for.
                        string skks = string.Format("{0} {1} {2} {3}",
                            getpara.sslid, getpara.scurksdm, skmdm, sfilename1);
                        string skoukuang = EscapeSqlValue(dataGridView1.Rows[i].Cells["sbksh"].Value.ToString());
                        string sjzzjbz = EscapeSqlValue(dataGridView1.Rows[i].Cells["gjzzjbz"].Value.ToString());
                        lslist.Add(skks);
                        skks = string.Format("{0} {1} {2} {3}",
                            getpara.sslid, getpara.scurksdm, skmdm, sfilename2);
                        lslist.Add(skks);


                        // ims is the number of sheets: the subject's sheet count, or the per-row
                        // ymwz when stydkt is "2". Sheet j adds pages 2j+1 and 2j+2. For example,
                        // ims = 3 adds _3/_4 for j = 1 and _5/_6 for j = 2. ims 1 or less adds
                        // nothing.
                        int ims = getpara.icurkmsheetcnt;
                        if (getpara.stydkt == "2")
                        {
                            ims = Convert.ToInt32(dataGridView1.Rows[i].Cells["ymwz"].Value.ToString());
                        }

                        for (int j = 1; j < ims; j++)
                        {
                            string s3 = string.Format("_{0}.jpg", j * 2 + 1);
                            string s4 = string.Format("_{0}.jpg", j * 2 + 2);
                            // Replace changes every occurrence of "_1.jpg" / "_2.jpg" in the path,
                            // not just the one at the end.
                            sfilename11 = sfilename1.Replace("_1.jpg", s3);
                            sfilename22 = sfilename2.Replace("_2.jpg", s4);

                      

                            if (skmdm != getpara.scurkmdm)
                            {
                                string smlmljx = string.Format("{0}\\{1}\\{2}\\{3}\\", getpara.ScanFilePath, getpara.sslid
                                    , getpara.scurksdm, skmdm);
                                string sfilename31 = getpara.GetFilePath(smlmljx, smldid, j * 2 + 1);
                                string sfilename41 = getpara.GetFilePath(smlmljx, smldid, j * 2 + 2);

                                sfilename1 = dataGridView1.Rows[i].Cells[1].Value.ToString();
                                sfilename2 = dataGridView1.Rows[i].Cells[2].Value.ToString();
                                sfilename11 = sfilename1.Replace("_1.jpg", s3);
                                sfilename22 = sfilename2.Replace("_2.jpg", s4);

                                System.IO.File.Copy(sfilename11, sfilename31, true);
                                System.IO.File.Copy(sfilename22, sfilename41, true);

                                sfilename11 = sfilename31;
                                sfilename22 = sfilename41;
                            }


                            skks = string.Format("{0} {1} {2} {3}",
                                getpara.sslid, getpara.scurksdm, skmdm, sfilename11);

                            lslist.Add(skks);
                            skks = string.Format("{0} {1} {2} {3}",
                                getpara.sslid, getpara.scurksdm, skmdm, sfilename22);
                            lslist.Add(skks);

                        }

                        // The copy branch above left sfilename1/2 at the original paths, so they
                        // are pointed back at the copied page-1/2 files for the SQL.
                        if (skmdm != getpara.scurkmdm)
                        {
                            string smlmlj = string.Format("{0}\\{1}\\{2}\\{3}\\", getpara.ScanFilePath, getpara.sslid
                                , getpara.scurksdm, skmdm);
                            sfilename1 = getpara.GetFilePath(smlmlj, smldid, 1);
                            sfilename2 = getpara.GetFilePath(smlmlj, smldid, 2);
                        }

                        // Backslashes and single quotes are doubled so the paths can sit inside
                        // quoted SQL literals. This happens after the list lines were added, so
                        // the list files keep the raw paths.
                        sfilename1 = sfilename1.Replace(@"\", @"\\").Replace("'", "''");
                        sfilename2 = sfilename2.Replace(@"\", @"\\").Replace("'", "''");
                        // The page_3/page_4 values are derived from the escaped page-1/2 paths and
                        // replace whatever the page loop left in these variables.
                        if (getpara.icurkmsheetcnt >= 2)
                        {
                            sfilename11 = sfilename1.Replace("_1.jpg", "_3.jpg");
                            sfilename22 = sfilename2.Replace("_2.jpg", "_4.jpg");
                        }

                        // Four kinds of record follow. Exam-number mode with isbksh 1 writes a
                        // full record. Exam-number mode with isbksh 0 writes only an smb row.
                        // bwjmwjdc writes an smb row plus a kmcjb row keyed on the sheet id.
                        // Otherwise only the image smb row is written.
                        if (getpara.bsbksh && getpara.isbksh == 1)
                        {
                            string s = "";
                            // Four page columns are written for two or more sheets and two for one
                            // sheet. In OMR mode the statement is replaced by one with OMR columns
                            // that uses scurkmdm instead of the row subject and has no smsj.
                            if (getpara.icurkmsheetcnt >= 2)
                            {
                                s = string.Format("insert {0}.t_{1}_{2}_smb (bmh,page_1,page_2,page_3,page_4,smyh,sbksh,dybz,zzdm,smsj) " +
                                "values ('{3}','{4}','{5}','{8}','{9}','{6}','{7}','{10}','{11}',NOW())",
                                getpara.strDatabase, getpara.scurksdm, skmdm, smldid, sfilename1, sfilename2,
                                getpara.strDbUser, skoukuang, sfilename11, sfilename22, skang, getpara.scuruserzzdm);
                            }
                            else if (getpara.icurkmsheetcnt==1)
                            {
                                s = string.Format("insert {0}.t_{1}_{2}_smb (bmh,page_1,page_2,smyh,sbksh,dybz,zzdm,smsj) " +
                                "values ('{3}','{4}','{5}','{6}','{7}','{8}','{9}',NOW())",
                                getpara.strDatabase, getpara.scurksdm, skmdm, smldid, sfilename1, sfilename2,
                                getpara.strDbUser, skoukuang, skang, getpara.scuruserzzdm);
                            }
                            if (getpara.iomrdtk == 1)
                            {
                                s = string.Format("insert {0}.t_{1}_{2}_smb (bmh,page_1,page_2,smyh,sbksh,dybz,sbomr,sbbz,zzdm) " +
                                 "values ('{3}','{4}','{5}','{6}','{7}','{8}','{9}','{10}','{11}')",
                                 getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, smldid, sfilename1, sfilename2,
                                 getpara.strDbUser, skoukuang, skang, sOMRvalue, bkgygy, getpara.scuruserzzdm);
                            }
                            lsql.Add(s);

                            // Only settled status-9 rows touch the score table kmcjb.
                            if (sbbz == "9")
                            {
                                // When ihdksk is 1, an existing kmcjb row keyed by ksh is updated.
                                // smzt is '1' in OMR mode and '2' otherwise. ilinenum counts these
                                // updates and is compared with the unscanned list after the loop.
                                if (getpara.ihdksk == 1)
                                {
                                    if (getpara.iomrdtk == 1)
                                    {
                                        s = string.Format("update {0}.t_{1}_{2}_kmcjb set bmh = '{3}',smyh = '{4}',gjzzjbz = '{5}',smzt = '1',omr = '{7}' where ksh = '{6}'",
                                                     getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, smldid, getpara.strDbUser, sjzzjbz, skoukuang, sOMRvalue);
                                    }
                                    else
                                    {
                                        if (getpara.stydkt == "2")
                                        {
                                            s = string.Format("update {0}.t_{1}_{2}_kmcjb set bmh = '{3}',smyh = '{4}',gjzzjbz = '{5}',SJZS = {7},smzt = '2' where ksh = '{6}'",
                                                   getpara.strDatabase, getpara.scurksdm, skmdm, smldid, getpara.strDbUser, sjzzjbz, skoukuang, ims);
                                        }
                                        else
                                        {
                                            if (iTXKXD == 100)
                                            {
                                                s = string.Format("update {0}.t_{1}_{2}_kmcjb set bmh = '{3}',smyh = '{4}',gjzzjbz = '{5}',SJZS = {7},smzt = '2' where ksh = '{6}'",
                                                       getpara.strDatabase, getpara.scurksdm, skmdm, smldid, getpara.strDbUser, sjzzjbz, skoukuang, ims);
                                            }
                                            else
                                            {
                                                s = string.Format("update {0}.t_{1}_{2}_kmcjb set bmh = '{3}',smyh = '{4}',gjzzjbz = '{5}',SJZS = {7},smzt = '2',ztcjbz = '2' where ksh = '{6}'",
                                                   getpara.strDatabase, getpara.scurksdm, skmdm, smldid, getpara.strDbUser, sjzzjbz, skoukuang, ims);
                                            }
                                        }
                                    }
                                    ilinenum++;
                                }
                                else
                                {
                                    // Without ihdksk the row is inserted, or updated on a
                                    // duplicate key (MySQL syntax). sfbm is taken from sbksh at
                                    // the 1-based position ibjs with length ibjws. For example,
                                    // "12345678" with ibjs 5 and ibjws 2 gives "56". If the
                                    // position is out of range, sfbm stays empty.
                                    string smzzdm = "";
                                    if (getpara.zzdm.Count > 0) { smzzdm = getpara.zzdm[0]; }
                                    string sfbm = "";
                                    if (getpara.ibjws > 0)
                                    {
                                        try
                                        {
                                            sfbm = EscapeSqlValue(dataGridView1.Rows[i].Cells["sbksh"].Value.ToString().Substring(getpara.ibjs - 1, getpara.ibjws));
                                        }
                                        catch
                                        {
                                        }
                                    }
                                    string sztcjbz = "0";

                                    if (getpara.iomrdtk == 1)
                                    {
                                        sztcjbz = "1";
                                        // XM is always inserted empty. The SMZT column receives
                                        // sztcjbz, which is "1" in OMR mode here and "2" in the
                                        // branch below.
                                        s = string.Format("insert {0}.t_{1}_{2}_kmcjb (KSID,KSH,XM,ZZDM,BJ,OMR,SMZT,BMH,gjzzjbz) " +
                                        "values ('{3}','{4}','{5}','{6}','{7}','{8}','{9}','{10}','{11}') ON DUPLICATE KEY UPDATE bmh = '{12}',omr = '{13}', smzt = '1'",
                                        getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, skoukuang, skoukuang, "", smzzdm, sfbm, sOMRvalue
                                        , sztcjbz, smldid, sjzzjbz, smldid,sOMRvalue);
                                    }
                                    else
                                    {
                                        sztcjbz = "2";
                                        s = string.Format("insert {0}.t_{1}_{2}_kmcjb (KSID,KSH,XM,ZZDM,BJ,OMR,SMZT,BMH,gjzzjbz) " +
                                        "values ('{3}','{4}','{5}','{6}','{7}','{8}','{9}','{10}','{11}') ON DUPLICATE KEY UPDATE bmh = '{12}', smzt = '2'",
                                        getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, skoukuang, skoukuang, "", smzzdm, sfbm, sOMRvalue
                                        , sztcjbz, smldid, sjzzjbz, smldid);
                                    }
                                    
                                   
                                    
                                    
                                }
                                lsql.Add(s);
                            }
                            // When there are subjective questions in OMR mode, a pyrw row with
                            // PYZT '9' stores the score read from ZGTOMR. REPLACE overwrites an
                            // earlier row with the same key.
                            if ((izgtws > 0 || izgtxsws > 0) && getpara.iomrdtk == 1)
                            {
                                s = string.Format("replace into {0}.t_{1}_{2}_pyrw (RWID,STBH,KSH,BMH,PYZT,ZZCJ) " +
                                     "values ('{3}','1','{4}','{3}','9',{5}) ",
                                     getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, smldid, skoukuang, jjzgtm.ToString());
                                lsql.Add(s);
                            }
                         
                        }
                        else if (getpara.bsbksh && getpara.isbksh == 0)
                        {
                            // Exam-number mode without isbksh records only who scanned the sheet
                            // and when, with no image paths.
                            string s = string.Format("replace into {0}.t_{1}_{2}_smb (bmh,smyh,zzdm,smsj) " +
                                 "values ('{3}','{4}','{5}',NOW())",
                                 getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, smldid,
                                 getpara.strDbUser, getpara.scuruserzzdm);
                            lsql.Add(s);
                        }
                        else if (getpara.bwjmwjdc)
                        {
                            // In this mode the sheet id is also used as the exam number, and dybz
                            // is fixed at "1".
                            skoukuang = smldid;
                            sbbz = "1";
                            string s = string.Format("replace into {0}.t_{1}_{2}_smb (bmh,page_1,page_2,smyh,sbksh,dybz,smsj) " +
                             "values ('{3}','{4}','{5}','{6}','{7}','{8}',NOW())",
                             getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, smldid, sfilename1, sfilename2,
                             getpara.strDbUser, skoukuang, sbbz);
                            lsql.Add(s);

                            string sbklx = "2";

                            string smzzdm = "";
                            if (getpara.zzdm.Count > 0) { smzzdm = getpara.zzdm[0]; }
                            string sfbm = "";


                            // Written with SMZT "2" and an empty class code. REPLACE overwrites
                            // any earlier row with the same key.
                            s = string.Format("replace into {0}.t_{1}_{2}_kmcjb (KSID,KSH,XM,ZZDM,BJ,OMR,SMZT,BMH) " +
                             "values ('{3}','{4}','{5}','{6}','{7}','{8}','{9}','{10}')",
                             getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, skoukuang, skoukuang, "", smzzdm, sfbm, sOMRvalue
                             , sbklx, smldid);
                            lsql.Add(s);
                        }
                        else
                        {
                            string s = string.Format("replace into {0}.t_{1}_{2}_smb (bmh,page_1,page_2,smyh,zzdm,smsj) " +
                             "values ('{3}','{4}','{5}','{6}','{7}',NOW())",
                             getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, smldid, sfilename1, sfilename2,
                             getpara.strDbUser, getpara.scuruserzzdm); 
                            lsql.Add(s);
                        }

                        // When a block size is set, a new block starts after every igjzzjxy
                        // two-page rows. For example, with 50, the marker and header are appended
                        // after rows 50, 100 and so on. A change of subject also resets this
                        // count.
                        if (igjzzjxy > 0)
                        {
                            iylixy++;
                            if (iylixy == igjzzjxy)
                            {
                                iylixy = 0;
                                lslist.Add(slinestr);
                                lslist.Add(slilne);
                            }
                           
                        }

                    }
                }

                // Second unscanned check: the number of kmcjb updates (ilinenum) must equal the
                // candidate rows minus the unscanned ones. A mismatch aborts, and a match with
                // unscanned rows needs confirmation and the verification login again.
                if (getpara.glyqrqs == "1")
                {
                    int ibksl = 0;
                    for (int i = 0; i < dataGridView2.RowCount; i++)
                    {
                        if (dataGridView2.Rows[i].Cells["sbbz2"].Value.ToString() != "1")
                        {
                            ibksl++;
                        }

                    }
                    if (ilinenum == dataGridView2.Rows.Count - ibksl)
                    {
                        if (ibksl > 0)
                        {
                            string s = string.Format("2:未扫描列表中有{0}条记录未扫描，确定缺扫并提交吗？", ibksl);
                            DialogResult dr = MessageBox.Show(this, s, "提示", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
                            if (dr != DialogResult.Yes)
                            {
                                fw00.Close();
                                return;
                            }

                            FormVermm2 fv = new FormVermm2();
                            fv.StartPosition = FormStartPosition.CenterParent;
                            fv.sqskc = "";
                            fv.sqsks = "";
                            fv.ShowDialog();
                            if (!fv.bLogin)
                            {
                                fw00.Close();
                                return;
                            }
                        }
                    }
                    else
                    {
                        fw00.Close();
                        MessageBox.Show("数量不一致，请重新扫描！");
                        return;
                    }
                }
                // All list files are named after the first row's sheet id, so a rescan of the same
                // batch overwrites them.
                string stmpname = dataGridView1.Rows[0].Cells[0].Value.ToString();
                smldid = string.Format("{0}_{1}_{2}_{3}", getpara.sslid, getpara.scurksdm, getpara.scurkmdm, stmpname);

                // icntlist numbers the temp files. The first marker uses the file that is already
                // open, and each later marker closes the current file and opens the next. After
                // the loop, icntlist equals the number of blocks plus one.
                int icntlist = 1;
                string stmpfile = string.Format("{0}\\listfiletmp\\{1}_{2}.tmp", Application.StartupPath, smldid, icntlist);
                string sfilename44 = string.Format("{0}\\data\\{1}_{2}.list", Application.StartupPath, smldid, icntlist);
                if (System.IO.File.Exists(stmpfile))
                {
                    System.IO.File.Delete(stmpfile);
                }
                if (System.IO.File.Exists(sfilename44))
                {
                    System.IO.File.Delete(sfilename44);
                }
                FileStream fs11 = new FileStream(stmpfile, FileMode.Create);
                StreamWriter sw11 = new StreamWriter(fs11, Encoding.Default);
                for (int i = 0; i < lslist.Count; i++)
                {
                    string a = lslist[i].ToString();
                    // Markers are never written; only header and image lines reach the files.
                    if (a == slinestr)
                    {
                        if (icntlist > 1)
                        {
                            sw11.Flush();
                            sw11.Close();
                            fs11.Close();
                            stmpfile = string.Format("{0}\\listfiletmp\\{1}_{2}.tmp", Application.StartupPath, smldid, icntlist);
                            sfilename44 = string.Format("{0}\\data\\{1}_{2}.list", Application.StartupPath, smldid, icntlist);
                            if (System.IO.File.Exists(stmpfile))
                            {
                                System.IO.File.Delete(stmpfile);
                            }
                            if (System.IO.File.Exists(sfilename44))
                            {
                                System.IO.File.Delete(sfilename44);
                            }
                            fs11 = new FileStream(stmpfile, FileMode.Create);
                            sw11 = new StreamWriter(fs11, Encoding.Default);
                        }
                        icntlist++;
                        continue;
                    }
                    sw11.WriteLine(a);
                }
                sw11.Flush();
                sw11.Close();
                fs11.Close();

                // Reads every temp file back and puts a marker before each one, which rebuilds
                // exactly the sequence in lslist if the writes succeeded.
                for (int k = 1; k < icntlist; k++)
                {
                    lsfilelist.Add(slinestr);
                    stmpfile = string.Format("{0}\\listfiletmp\\{1}_{2}.tmp", Application.StartupPath, smldid, k);
                    StreamReader sr33 = new StreamReader(stmpfile, Encoding.Default);
                    string filet = "";
                    while ((filet = sr33.ReadLine()) != null)
                    {
                        lsfilelist.Add(filet.ToString());
                    }
                    sr33.Close();
                }

                int icishu = 0;
                // Each line read back must equal the line in memory. icishu holds the index of the
                // latest marker, so j == icishu + 1 is the header line and skipped. Every other
                // line needs at least four fields, and its fourth field must be an existing file.
                if (lsfilelist.Count == lslist.Count)
                {
                    for (int j = 0; j < lsfilelist.Count; j++)
                    {
                        if (lslist[j] != lsfilelist[j])
                        {
                            fw00.Close();
                            // stmpfile here is the last block's temp file, left over from the
                            // read-back loop.
                            System.IO.File.Delete(stmpfile);
                            MessageBox.Show("生成LIST文件内容有误，请重扫！");
                            return;
                        }

                        if (lslist[j] == slinestr)
                        {
                            icishu = j;
                            continue;
                        }

                        if (j != icishu + 1)
                        {
                            string[] s1 = lslist[j].Split(' ');
                            if (s1.Count() < 4)
                            {
                                fw00.Close();
                                System.IO.File.Delete(stmpfile);
                                MessageBox.Show("生成LIST文件内容有误，请重扫！");
                                return;
                            }
                            string sfilename = s1[3];
                            if (!System.IO.File.Exists(sfilename))
                            {
                                fw00.Close();
                                System.IO.File.Delete(stmpfile);
                                MessageBox.Show("生成图像文件有误，请停止杀毒软件并重扫！");
                                return;
                            }

                        }
                    }
                }
                else
                {
                    fw00.Close();
                    MessageBox.Show("生成LIST文件内容数目有误，请重扫！");
                    return;
                }
                string ss11 = Application.StartupPath + "\\EasyChat.exe";
                if (!System.IO.File.Exists(stmpfile))
                {
                    fw00.Close();
                    MessageBox.Show("上传EXE不存在！");
                    return;
                }
                // bclring marks an upload in progress until the flag is cleared at the end or on
                // server failure.
                getpara.bclring = true;

                smysql = "";
                // Each statement, including the last, is followed by the "@#$#@" separator.
                for (int ii = 0; ii < lsql.Count; ii++)
                {
                    smysql += lsql[ii].ToString() + "@#$#@";
                }
                surl = string.Format("{0}/CloudMarking/webService_updates.do",
                    getpara.strServerIp);
                spostString = string.Format("yhzh={0}&token={1}&sql={2}", getpara.strDbUser, getpara.stoken, smysql);
                // With encryption on, the sql field is replaced by the output of getpara.DES and
                // encryption=1 is added to the form.
                if (getpara.bencryption)
                {
                    smysql = getpara.DES(smysql, "xxxxxxxx");
                    spostString = string.Format("yhzh={0}&token={1}&sql={2}&encryption=1", getpara.strDbUser, getpara.stoken, smysql);
                }

                bpostData = Encoding.UTF8.GetBytes(spostString);
                webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                // UploadData blocks the UI thread until the server answers. The reply is expected
                // to be JSON with result, res and msg fields.
                bresponseData = webClient.UploadData(surl, "POST", bpostData);
                srcString = Encoding.UTF8.GetString(bresponseData);

                jsonStr = srcString;
                JO = JsonConvert.DeserializeObject(jsonStr) as JObject;
                resultarr = (JArray)JO["result"];
                sres = (string)JO["res"];
                smsg = (string)JO["msg"];

                // Anything other than the string "True" in res counts as failure. The server
                // message is shown and the list files are not published.
                if (sres != "True")
                {
                    fw00.Close();
                    System.IO.File.Delete(stmpfile);
                    MessageBox.Show("提交数据库失败：" + smsg);
                    getpara.bclring = false;
                    getpara.bmain2tjflag = true;
                    return;
                }

                // After the database accepts the records, each temp list is copied to data\ and to
                // ScanFilePath\sslid\scurksdm\ as smldid_k.list, with k from 1 up to the number of
                // blocks.
                for (int k = 1; k < icntlist; k++)
                {
                    stmpfile = string.Format("{0}\\listfiletmp\\{1}_{2}.tmp", Application.StartupPath, smldid, k);
                    sfilename44 = string.Format("{0}\\data\\{1}_{2}.list", Application.StartupPath, smldid, k);
                    System.IO.File.Copy(stmpfile, sfilename44, true);

                    string smlmlj = string.Format("{0}\\{1}\\{2}\\{3}_{4}.list", getpara.ScanFilePath, getpara.sslid
                                , getpara.scurksdm, smldid, k);

                    System.IO.File.Copy(stmpfile, smlmlj, true);
                }
               


                // The thread receives sfilename44, which after the copy loop is the data path of
                // the last block only.
                _ThreadFunSmsg = new System.Threading.Thread(FunSmg);
                _ThreadFunSmsg.Start(sfilename44);

                // Clears the grids, the subject list and the counters, and re-enables button1, so
                // the next batch starts from an empty state.
                dataGridView1.Rows.Clear();
                dataGridView2.Rows.Clear();
                dgvwj.Rows.Clear();
                button1.Enabled = true;
                lskminit.Clear();


                iinitksk = 0;

                getpara.iscanlistcnt = 0;

             
            }
            catch (Exception s1)
            {
                // Any exception in the try block, whether from file access, the HTTP call or JSON
                // parsing, lands here. Its text is shown, followed by a prompt to resubmit.
                MessageBox.Show(s1.Message);
                string stmpname = dataGridView1.Rows[0].Cells[0].Value.ToString();
                smldid = string.Format("{0}_{1}_{2}_{3}", getpara.sslid, getpara.scurksdm, getpara.scurkmdm, stmpname);
                string str = Application.StartupPath + "\\listfiletmp\\" + smldid + ".tmp";
                string str1 = Application.StartupPath + "\\data\\" + smldid + ".list";
                if (System.IO.File.Exists(str))
                {
                    System.IO.File.Delete(str);
                }
                if (System.IO.File.Exists(str1))
                {
                    System.IO.File.Delete(str1);
                }

                MessageBox.Show("网络出现问题，请偿试重新提交！");

            }

            // Reached after a successful submit and after a caught exception. It clears the
            // in-progress flag, sets bmain2tjflag and closes the progress notice.
            getpara.bclring = false;
            getpara.bmain2tjflag = true;
            fw00.Close();
        }

    }
}

/*
 * Drives the scan-result form: it paints and colours the result grid, loads page images for the
 * selected row, opens key-correction dialogs, deletes rows, imports a folder of JPG files as
 * scanned sheets, and loads lookup data from a web service. Every web-service reader builds a SQL
 * string, optionally transforms it with getpara.DES, POSTs it to webService_select.do and reads
 * the JSON fields res, msg and result. These readers share the fields smysql, surl, spostString,
 * JO and resultarr, so their calls must not overlap. getzgtxx must run before getzgtwz and
 * getzgtwzs, because both read lists that it fills. During an import, bscanning is true, and the
 * grid event handlers return early.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.IO;
using System.Net.NetworkInformation;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Linq;

namespace HTTPScan
{
    public partial class Formtxjc : Form
    {
        /// <summary>
        /// Key passed to getpara.DES to transform the SQL text before it is posted. This happens
        /// only when getpara.bencryption is set, and the request then also carries encryption=1.
        /// </summary>
        private const string sdeskey = "CHANGEME";

        /// <summary>
        /// Draws a 1-based row number in the row header of dataGridView1. When bgs is set, it also
        /// colours the whole row from its sbbz and ymwz cells. For example, sbbz "9" with ymwz "2"
        /// gives white, and sbbz "5" gives red. sbbz "9" with ymwz "0" gives yellow, because it
        /// falls past both tests, and so does any other sbbz value.
        /// </summary>
        private void dataGridView1_RowPostPaint(object sender, DataGridViewRowPostPaintEventArgs e)
        {
            // The header rectangle is 4 pixels narrower than the header, so the right-aligned
            // number keeps a small margin from the cell border.
            Rectangle rectangle = new Rectangle(e.RowBounds.Location.X, e.RowBounds.Location.Y, dataGridView1.RowHeadersWidth - 4, e.RowBounds.Height);
            TextRenderer.DrawText(e.Graphics, (e.RowIndex + 1).ToString(), dataGridView1.RowHeadersDefaultCellStyle.Font, rectangle, dataGridView1.RowHeadersDefaultCellStyle.ForeColor, TextFormatFlags.Right | TextFormatFlags.VerticalCenter);
            if (bgs == false) return;
            int irow = e.RowIndex;
            // A null sbbz or ymwz value makes ToString throw. The exception is swallowed, so the
            // row keeps whatever colour it already had and painting goes on.
            try
            {
                string ssbbz = dataGridView1.Rows[irow].Cells["sbbz"].Value.ToString();
                string symwz = dataGridView1.Rows[irow].Cells["ymwz"].Value.ToString();
                if (ssbbz == "9" && symwz != "0")
                {
                    dataGridView1.Rows[e.RowIndex].DefaultCellStyle.BackColor = Color.White;
                }
                else if (dataGridView1.Rows[irow].Cells["sbbz"].Value.ToString() == "5")
                {
                    dataGridView1.Rows[e.RowIndex].DefaultCellStyle.BackColor = Color.Red;
                }
                else
                {
                    dataGridView1.Rows[e.RowIndex].DefaultCellStyle.BackColor = Color.Yellow;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Loads every page image of the newly selected row into the picture boxes. It does nothing
        /// while an import is running, while bclring is set, when the grid is empty, or when there
        /// is no current cell.
        /// </summary>
        private void dataGridView1_SelectionChanged(object sender, EventArgs e)
        {
            if (bscanning == true) return;
            if (dataGridView1.Rows.Count <= 0) return;
            if (bclring == true) return;
            if (dataGridView1.CurrentCell != null)
            {
                int curindex = dataGridView1.CurrentCell.RowIndex;
                string sksh;
                
                sksh=dataGridView1.Rows[curindex].Cells[0].Value.ToString();
                // The relative path repeats the key from column 0 as both folder and file name.
                // For example, key A1 gives sslid/ksdm/kmdm/A1/A1_full_1.jpg. No separator is
                // inserted when this is joined to getpara.txfwqdz, so txfwqdz must supply its own
                // trailing slash.
                string s1=string.Format("{0}/{1}/{2}/{3}/{4}_full_1.jpg",getpara.sslid,getpara.scurksdm,getpara.scurkmdm,sksh,sksh);
                //加载正面
                       string surle = string.Format("{0}{1}", getpara.txfwqdz, s1);
                        String tmpdir = Application.StartupPath + "\\tmpimg\\tmpimg_1.jpg";
                        String tmpdirback = Application.StartupPath + "\\tmpimg\\tmpimg_2.jpg";
                        String backurl = surle.Replace("_1.jpg","_2.jpg" );
                    // By default the number of images per row is the global getpara.icurtxsl.
                    int iCurtxsl = getpara.icurtxsl;
                
                // In mode "2" the count comes from the row's sjzs cell, times two. For example,
                // sjzs 3 gives 6 images, and CreateZtPictureBox2 builds that many boxes before the
                // loop fills them.
                if (getpara.stydkt == "2")
                {
                    iCurtxsl = Convert.ToInt32(dataGridView1.Rows[curindex].Cells["sjzs"].Value.ToString()) * 2;
                    CreateZtPictureBox2(iCurtxsl);
                }
                // Each pass swaps the "_1.jpg" suffix for the page number. For example, i = 2
                // downloads ..._full_3.jpg into tmpimg_3.jpg, which is then shown in box 3.
                for (int i = 0; i < iCurtxsl; i++)
                {
                    tmpdir = string.Format("{0}\\tmpimg\\tmpimg_{1}.jpg",Application.StartupPath,i+1);
                    tmpdirback = string.Format("_{0}.jpg",(i+1));
                    backurl = surle.Replace("_1.jpg", tmpdirback);
                    // The image is shown only when downloadfile returns 0. For any other result
                    // the matching picture box is left untouched.
                    int iret=downloadfile(backurl,tmpdir);
                    if (iret==0){
                        ShowImgToPicbox(tmpdir, i + 1);
                    }
                }
            }
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// Removes the selected rows from dataGridView1 after a yes/no confirmation, each row
        /// subject to a per-row rule.
        /// </summary>
        private void 删除ToolStripMenuItem_Click(object sender, EventArgs e)
        {

            if (dataGridView1.Rows.Count == 0) return;
            if (dataGridView1.SelectedRows.Count > 0)
            {
                DialogResult result;
                result = MessageBox.Show(this, "您确定删除选中的行吗?", "提示", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                if (result == DialogResult.Yes)
                {
                    string str;
                    string ymwz;
                    foreach (DataGridViewRow dgr in dataGridView1.SelectedRows)
                    {
                        str = dgr.Cells["sbbz"].Value.ToString();
                        // Convert.ToString turns a null ymwz into an empty string. The sbbz read
                        // on the line above, by contrast, throws if that cell is null.
                        ymwz = Convert.ToString(dgr.Cells["ymwz"].Value);
                        // When the subject has two sheets, only rows whose ymwz is "0" may be
                        // removed, and the continue skips the sbbz test. Otherwise, rows whose
                        // sbbz is "9" are kept and a message is shown for each of them.
                        if (getpara.icurkmsheetcnt == 2)
                        {
                            if (ymwz == "0")
                            {
                                dataGridView1.Rows.Remove(dgr);
                            }
                            else
                            {
                                MessageBox.Show("扫描正常，不允许单张删除");
                            }
                            continue;
                        }
                        if (str == "9")
                        {
                            MessageBox.Show("识别正常的行不允许单张删除");
                        }
                        else
                        {
                            dataGridView1.Rows.Remove(dgr);
                        }
                    }
                }
            }

        }

        //显示考生名单
        private void dataGridView2_RowPostPaint(object sender, DataGridViewRowPostPaintEventArgs e)
        {
            // Numbers the rows of dataGridView2 the same way as dataGridView1. It then hides a row
            // when its column 6 holds "1" and shows it otherwise.
            Rectangle rectangle = new Rectangle(e.RowBounds.Location.X, e.RowBounds.Location.Y, dataGridView2.RowHeadersWidth - 4, e.RowBounds.Height);
            TextRenderer.DrawText(e.Graphics, (e.RowIndex + 1).ToString(), dataGridView2.RowHeadersDefaultCellStyle.Font, rectangle, dataGridView2.RowHeadersDefaultCellStyle.ForeColor, TextFormatFlags.Right | TextFormatFlags.VerticalCenter);
            try
            {
                bool bvisible = dataGridView2.Rows[e.RowIndex].Cells[6].Value.ToString() != "1";
                // Visible is assigned only when it actually changes, so an unchanged row is not
                // set again on every paint.
                if (dataGridView2.Rows[e.RowIndex].Visible != bvisible)
                {
                    dataGridView2.Rows[e.RowIndex].Visible = bvisible;
                }
            }
            catch (Exception ee)
            {
            }
        }

        /// <summary>
        /// Opens ErrKeyImg2 for row i so the key can be corrected, then writes the outcome back
        /// into both grids. Always returns 0.
        /// </summary>
        public int ErrKeyImgShow(int i)
        {
            string errkey = "";
            // sbksh is split on ':' and only the first part is handed to the dialog. For example,
            // "12345:x" gives "12345".
            string[] view = dataGridView1.Rows[i].Cells["sbksh"].Value.ToString().Split(':');
            string sksh = dataGridView1.Rows[i].Cells[0].Value.ToString();
            string surl = dataGridView1.Rows[i].Cells[1].Value.ToString();
            ErrKeyImg2 errkeyfm = new ErrKeyImg2(sksh, surl);
            errkeyfm.errkey = view[0];
            // kc is taken from column 2 of the first row of dataGridView2, or is empty when that
            // grid has no rows.
            errkeyfm.kc = dataGridView2.RowCount > 0 ? dataGridView2.Rows[0].Cells[2].Value.ToString() : "";
            // ipavval and ipahval go into the dialog and are read back on both the OK path and the
            // cancel path, so adjustments made in one dialog carry over to the next.
            errkeyfm.vvalue = ipavval;
            errkeyfm.hvalue = ipahval;
            getpara.ierrshowflag = 1;
            // Clearing pstrSqls before the dialog opens ensures that only statements queued during
            // this dialog are run by updateres afterwards.
            getpara.pstrSqls.Clear();
            if (errkeyfm.ShowDialog() == DialogResult.OK)
            {
                // When the dialog queued statements, they are applied, and dataGridView2 is
                // reloaded through initkslb using the key the dialog returned.
                if (getpara.pstrSqls.Count > 0)
                {
                    updateres(getpara.pstrSqls);
                    dataGridView2.Rows.Clear();
                    initkslb(errkeyfm.key);

                }
                errkey = errkeyfm.key;
                ipavval = errkeyfm.vvalue;
                ipahval = errkeyfm.hvalue;
                dataGridView1.Rows[i].Cells["sbksh"].Value = errkey;
                dataGridView1.Rows[i].Cells["gjzzjbz"].Value = "1";
                // errkeypaperindex 0 sets pagenum to "1,2,". Any other value sets it to "3,4,".
                if (getpara.errkeypaperindex == 0)
                {
                    dataGridView1.Rows[i].Cells["pagenum"].Value = "1,2,";

                }
                else
                {
                    dataGridView1.Rows[i].Cells["pagenum"].Value = "3,4,";
                }
                // When the dialog's xm equals this literal, the row is marked sbbz "8" and the
                // same literal is stored as its xm. Otherwise the new key is looked up in
                // dataGridView2, which is loaded first if it is empty.
                if (errkeyfm.xm == "强制以此考号提交")
                {
                    dataGridView1.Rows[i].Cells["sbbz"].Value = "8";
                    dataGridView1.Rows[i].Cells["xm"].Value = "强制以此考号提交";
                }
                else
                {
                    if (dataGridView2.RowCount == 0)
                    {
                        initkslb(errkey);
                    }
                    findkshinkslb(i);
                }
                dataGridView1.Refresh();
                dataGridView2.Refresh();

            }
            else
            {
                ipavval = errkeyfm.vvalue;
                ipahval = errkeyfm.hvalue;
            }
            // issqx is copied from the dialog whether it was confirmed or cancelled.
            issqx = errkeyfm.iqbqx;
            return 0;
        }
        /// <summary>
        /// Opens ErrKeyImg, sized to the primary screen, for row i, passing the row's columns 0 to
        /// 2 as key, errkey and xm. The dialog result changes nothing in the grids. Always returns
        /// 0.
        /// </summary>
        private int ErrKeyImgShow2(int i)
        {
            string sksh = dataGridView1.Rows[i].Cells[0].Value.ToString();
            string errksh = dataGridView1.Rows[i].Cells[1].Value.ToString();
            string xm = dataGridView1.Rows[i].Cells[2].Value.ToString();
            
            //加载正面
            string s1 = string.Format("{0}\\{1}\\{2}\\{3}\\{4}_full_1.jpg", getpara.sslid, getpara.scurksdm, getpara.scurkmdm, sksh, sksh);
            // surl is a shared field. The web-service readers below overwrite it with their own
            // endpoint.
            surl = string.Format("{0}/{1}", getpara.txfwqdz, s1);

            ErrKeyImg errkeyfm = new ErrKeyImg(sksh, surl);
            errkeyfm.errkey = errksh;
            errkeyfm.xm = xm;
            errkeyfm.vvalue = ipavval;
            errkeyfm.hvalue = ipahval;
            // The dialog takes the screen size less 100 pixels in each direction. For example, a
            // 1920 by 1080 screen gives 1820 by 980.
            errkeyfm.Height=System.Windows.Forms.SystemInformation.PrimaryMonitorSize.Height - 100;
            errkeyfm.Width = System.Windows.Forms.SystemInformation.PrimaryMonitorSize.Width - 100;
            // issqx is read once before the dialog opens and again after it closes. The value
            // after closing is the one that remains.
            issqx = errkeyfm.iqbqx;
            // Unlike ErrKeyImgShow, the image offsets are read back only when the dialog was not
            // confirmed.
            if (errkeyfm.ShowDialog() != DialogResult.OK)
            {
                ipavval = errkeyfm.vvalue;
                ipahval = errkeyfm.hvalue;
            }

            issqx = errkeyfm.iqbqx;
            return 0;
        }
        /// <summary>
        /// A double-click is ignored during an import and on the header row, whose index is -1.
        /// Otherwise it opens ErrKeyImgShow2 for the clicked row.
        /// </summary>
        private void dataGridView1_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (bscanning == true) return;
            int i = e.RowIndex;
            if (i < 0) return;

            // ierrshowflag and, in mode "2", isjzstmp are stored in getpara before the dialog
            // opens.
            getpara.ierrshowflag = 3;
            if (getpara.stydkt == "2")
            {
                getpara.isjzstmp = Convert.ToInt32(dataGridView1.Rows[i].Cells["sjzs"].Value.ToString());
            }
            ErrKeyImgShow2(i);
        }
        /// <summary>
        /// Releases the scanner through getpara when the form closes.
        /// </summary>
        private void Formtxjc_FormClosing(object sender, FormClosingEventArgs e)
        {
            getpara.CloseScanner();
        }

        /// <summary>
        /// Imports the JPG files under a chosen folder as scanned sheets, taking them as front/back
        /// pairs in sorted path order.
        /// </summary>
        private void button6_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog dialog = new FolderBrowserDialog();
           
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                string filePath = dialog.SelectedPath;
                // The search is recursive, and the sort is ordinal and ignores case, so the
                // pairing depends on full path order across subfolders.
                string[] mp3FilePaths =Directory.GetFiles(filePath, "*.jpg", SearchOption.AllDirectories);
                Array.Sort(mp3FilePaths, StringComparer.OrdinalIgnoreCase);
                dgvwj.Rows.Clear();
                for (int i = 0; i < mp3FilePaths.Length; i++)
                {
                    string name = Path.GetFileNameWithoutExtension(mp3FilePaths[i]);
                    // Column 1 gets the file name up to its first '-'. For example, A-01.jpg gives
                    // A, and a name without '-' is kept whole.
                    string[] sp1 = name.Split('-');
                    string xm1 = sp1[0];
                    dgvwj.Rows.Add();
                    dgvwj.Rows[i].Cells[0].Value = mp3FilePaths[i];
                    dgvwj.Rows[i].Cells[1].Value = xm1;
                }
            }
            else
            {
                return;
            }
            int jzsfmimgcnt = 1;
            string[] sipadress = getpara.getIPAddress().Split('.');
            System.DateTime currentTime = System.DateTime.Now;
            // Removing the dashes leaves yyyyMMddHHmmss followed by a space. Substring(2, 12) then
            // keeps yyMMddHHmmss, which is prefixed with the last IP octet.
            string newTime1 = currentTime.ToString("yyyy-MM-dd-HH-mm-ss ").Replace("-", "").Substring(2, 12);
            string iptmp2 = (sipadress[3] + newTime1).Trim();
            string iptmp3 = iptmp2 + jzsfmimgcnt.ToString("0000");
            int isfm = 0;
            // Setting bscanning makes SelectionChanged and CellDoubleClick return early while rows
            // are added. The two buttons stay disabled until the wait at the end of this method
            // finishes.
            bscanning = true;
            button3.Enabled = false;
            button5.Enabled = false;

            #region 分析考号
            // FunRegKsh is started only when no thread is stored in _ThreadFunRegKsh, so a thread
            // that is already running is not duplicated.
            if (bgs == true && getpara.bsbksh == true)
            {
                if (_ThreadFunRegKsh == null)
                {
                    _ThreadFunRegKsh = new Thread(FunRegKsh);
                    _ThreadFunRegKsh.Start();
                }
            }
            #endregion 
            stxdir = string.Format("{0}\\{1}\\{2}\\{3}\\", getpara.ScanFilePath, getpara.sslid, getpara.scurksdm, getpara.scurkmdm);
            getpara.GetIni(0);
            // Each pass uses two rows: the front file at i, then i is advanced for the back file,
            // and the loop's own increment moves on to the next pair. For example, i = 0 uses rows
            // 0 and 1, and the next pass uses rows 2 and 3. The loop bound stops before the last
            // row of dgvwj.
            for (int i = 0; i < dgvwj.RowCount-1; i++)
            {
                try
                {
                    if (isfm == 0)
                    {
                        // The four-digit counter rises once per pair, so keys within one import
                        // differ only in their last four digits, for example ...0001 and then
                        // ...0002.
                        iptmp3 = (sipadress[3] + newTime1).Trim() + jzsfmimgcnt.ToString("0000");
                        jzsfmimgcnt++;
                        string szdir = getpara.GetFilePath(stxdir, iptmp3, 1);
                        string sfdir = getpara.GetFilePath(stxdir, iptmp3, 2);
                        // If the back file is missing, for example with an odd number of images,
                        // the exception is reported here. The row is still added below with a back
                        // path that was never written.
                        try
                        {
                            string filepath = dgvwj.Rows[i].Cells[0].Value.ToString();
                            System.IO.File.Copy(filepath, szdir, true);
                            ShowImgToPicbox(szdir,1);
                            i++;
                            filepath = dgvwj.Rows[i].Cells[0].Value.ToString();
                            System.IO.File.Copy(filepath, sfdir, true);
                            ShowImgToPicbox(sfdir,2);
                        }
                        catch (Exception ee)
                        {
                            MessageBox.Show("保存图像" + ee.Message);
                        }
                        #region "添加dgv1内容"
                        int k = dataGridView1.Rows.Add();
                        dataGridView1.Rows[k].Cells[0].Value = iptmp3;
                        dataGridView1.Rows[k].Cells[1].Value = szdir;
                        dataGridView1.Rows[k].Cells[2].Value = sfdir;
                        // With key recognition on, a row starts with sbbz "0". Without it, the row
                        // is final at sbbz "9" with pages "1,2,".
                        if (getpara.bsbksh == true)
                        {
                            dataGridView1.Rows[k].Cells["sbbz"].Value = "0";
                            dataGridView1.Rows[k].Cells["gjzzjbz"].Value = "0";
                            dataGridView1.Rows[k].Cells["sbksh"].Value = "";
                            dataGridView1.Rows[k].Cells["pagenum"].Value = "";
                        }
                        else
                        {
                            dataGridView1.Rows[k].Cells["sbbz"].Value = "9";
                            dataGridView1.Rows[k].Cells["pagenum"].Value = "1,2,";
                            dataGridView1.Rows[k].Cells["gjzzjbz"].Value = "0";
                            dataGridView1.Rows[k].Cells["sbksh"].Value = "";
                        }
                        // Moving the current cell raises SelectionChanged, but that handler
                        // returns early because bscanning is set.
                        dataGridView1.CurrentCell = dataGridView1[0, k];
                        listindex.Add(k.ToString());
                        // DoEvents lets the form repaint and handle messages, because this loop
                        // runs on the UI thread.
                        Application.DoEvents();
                        Thread.Sleep(1);
                        dataGridView2.Refresh();
                        // Only while dataGridView2 is still empty, the loop waits for this row's
                        // sbbz to leave "0" and then loads the list from the recognised key.
                        // Nothing in this method changes sbbz, so the wait ends only when other
                        // code does. sbbz "5" skips the lookup.
                        if (getpara.bsbksh == true && dataGridView2.Rows.Count == 0)
                        {
                            string sbz = dataGridView1.Rows[k].Cells["sbbz"].Value.ToString();
                            while (sbz == "0")
                            {
                                Thread.Sleep(100);
                                sbz = dataGridView1.Rows[k].Cells["sbbz"].Value.ToString();
                            }
                            if (sbz != "5")
                            {
                                string sksh = dataGridView1.Rows[k].Cells["sbksh"].Value.ToString();
                                initkslb(sksh);
                                findkshinkslb(k);
                            }
                        }
                        #endregion

                    }
                    else
                    {
                        break;
                    }
                }
                catch (Exception ee)
                {
                    MessageBox.Show(ee.Message);
                }
            }
            bscanning = false;
            // Polls every 100 ms on the UI thread until _ThreadFunRegKsh is null, and only then
            // re-enables the buttons. If no thread was started, the field is already null and the
            // loop exits at once.
            while (true)
            {
                if (_ThreadFunRegKsh == null)
                {
                    button3.Enabled = true;
                    button5.Enabled = true;
                    break;
                }
                Thread.Sleep(100);
            }
            // After recognition, dataGridView2 is refreshed first and dataGridView1 second.
            if (getpara.bsbksh == true)
            {
                refreshdgv2();
                refreshdgv1();
            }
        }

        private void Formtxjc_KeyDown(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// Writes a 1-based row number into each row header of dgvwj.
        /// </summary>
        private void dgvwj_RowPostPaint(object sender, DataGridViewRowPostPaintEventArgs e)
        {
            Rectangle rectangle = new Rectangle(e.RowBounds.Location.X, e.RowBounds.Location.Y, dataGridView1.RowHeadersWidth - 4, e.RowBounds.Height);
            TextRenderer.DrawText(e.Graphics, (e.RowIndex + 1).ToString(), dgvwj.RowHeadersDefaultCellStyle.Font, rectangle, dgvwj.RowHeadersDefaultCellStyle.ForeColor, TextFormatFlags.Right | TextFormatFlags.VerticalCenter);
        }
        /// <summary>
        /// Fills _user_tb with lower-cased YHZH mapped to XM for every user row of the current
        /// sslid, and returns the number of result rows.
        /// </summary>
        private int getyhxx()
        {
            _user_tb.Clear();
            smysql = string.Format("select * from db_master.t_yhxxb where slid = '{0}' ", sqlesc(getpara.sslid));
            surl = string.Format("{0}/CloudMarking/webService_select.do", getpara.strServerIp);
            // The plain form body is built first and then replaced by the transformed SQL plus
            // encryption=1 when encryption is on.
            spostString = string.Format("yhzh={0}&token={1}&sql={2}", getpara.strDbUser, getpara.stoken, smysql);
            if (getpara.bencryption == true)
            {
                smysql = getpara.DES(smysql, sdeskey);
                spostString = string.Format("yhzh={0}&token={1}&sql={2}&encryption=1", getpara.strDbUser, getpara.stoken, smysql);
            }
            bpostData = Encoding.UTF8.GetBytes(spostString);
            webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
            bresponseData = webClient.UploadData(surl, "POST", bpostData);
            srcString = Encoding.UTF8.GetString(bresponseData);
            jsonStr = srcString;
            JO = JsonConvert.DeserializeObject(jsonStr) as JObject;
            resultarr = (JArray)JO["result"];
            sres = (String)JO["res"];
            smsg = (String)JO["msg"];
            // The service reports success as the string "True" in res. Any other value only shows
            // msg, and _user_tb stays empty.
            if (sres != "True")
            {
                System.Windows.Forms.MessageBox.Show(smsg);
            }
            else
            {
                for (int i = 0; i < resultarr.Count; i++)
                {
                    JObject jo = (JObject)resultarr[i];
                    string yhzh = jo["YHZH"].ToString().ToLower();
                    string xm = jo["XM"].ToString();
                    _user_tb.Add(yhzh, xm);
                }
            }
            return resultarr.Count;
        }
        /// <summary>
        /// Loads objective-question data for subject skm in two queries. It returns the question
        /// count only when that count matches the number of position entries, and returns 0
        /// otherwise.
        /// </summary>
        private int getkgtxx(string skm)
        {
            string sbdbz = "";
            int icount = 0;
            kgtbh.Clear();
            kgtwz.Clear();
            kgtbd.Clear();
            kgtzd.Clear();
            // The CAST makes KGTBH sort numerically, so "10" comes after "9" rather than after
            // "1". kgtbh and kgtbd stay index-aligned.
            smysql = string.Format("select * from {0}.t_{1}_kgtxxb where kmdm = '{2}'order by CAST(KGTBH AS SIGNED) ", getpara.strDatabase,getpara.scurksdm,sqlesc(skm));
            surl = string.Format("{0}/CloudMarking/webService_select.do", getpara.strServerIp);
            spostString = string.Format("yhzh={0}&token={1}&sql={2}", getpara.strDbUser, getpara.stoken, smysql);
            if (getpara.bencryption == true)
            {
                smysql = getpara.DES(smysql, sdeskey);
                spostString = string.Format("yhzh={0}&token={1}&sql={2}&encryption=1", getpara.strDbUser, getpara.stoken, smysql);
            }
            bpostData = Encoding.UTF8.GetBytes(spostString);
            webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
            bresponseData = webClient.UploadData(surl, "POST", bpostData);
            srcString = Encoding.UTF8.GetString(bresponseData);
            jsonStr = srcString;
            JO = JsonConvert.DeserializeObject(jsonStr) as JObject;
            resultarr = (JArray)JO["result"];
            sres = (String)JO["res"];
            smsg = (String)JO["msg"];
            if (sres != "True")
            {
                System.Windows.Forms.MessageBox.Show(smsg);
            }
            else
            {
                for (int i = 0; i < resultarr.Count; i++)
                {
                    JObject jo = (JObject)resultarr[i];
                    kgtbh.Add(jo["KGTBH"].ToString());
                    kgtbd.Add(jo["BZDA"].ToString());
                    icount++;
                }
            }
            smysql = string.Format("select * from {0}.t_{1}_gsdyxxb where kmdm = '{2}'", getpara.strDatabase, getpara.scurksdm, sqlesc(skm));
            surl = string.Format("{0}/CloudMarking/webService_select.do", getpara.strServerIp);
            spostString = string.Format("yhzh={0}&token={1}&sql={2}", getpara.strDbUser, getpara.stoken, smysql);
            if (getpara.bencryption == true)
            {
                smysql = getpara.DES(smysql, sdeskey);
                spostString = string.Format("yhzh={0}&token={1}&sql={2}&encryption=1", getpara.strDbUser, getpara.stoken, smysql);
            }
            bpostData = Encoding.UTF8.GetBytes(spostString);
            webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
            bresponseData = webClient.UploadData(surl, "POST", bpostData);
            srcString = Encoding.UTF8.GetString(bresponseData);
            jsonStr = srcString;
            JO = JsonConvert.DeserializeObject(jsonStr) as JObject;
            resultarr = (JArray)JO["result"];
            sres = (String)JO["res"];
            smsg = (String)JO["msg"];
            if (sres != "True")
            {
                System.Windows.Forms.MessageBox.Show(smsg);
            }
            else
            {
                // Only the KGTXTWZ of the last returned row survives this loop.
                for (int i = 0; i < resultarr.Count; i++)
                {
                    JObject jo = (JObject)resultarr[i];
                    sbdbz = jo["KGTXTWZ"].ToString();
                }
                // Every '|' field except the last goes into kgtwz. For example, "a|b|c|" splits
                // into four parts and adds a, b and c. With no rows, the empty string yields one
                // part and nothing is added.
                string[] val = sbdbz.Split('|');
                for (int i = 0; i < val.Count() - 1; i++)
                {
                    kgtwz.Add(val[i]);
                }
            }
            // Three questions with three positions return 3. Three questions with two positions
            // return 0.
            if (icount == kgtwz.Count) return icount;

            return 0;
        }
        /// <summary>
        /// Loads subjective-question rows for subject skm into parallel lists, and returns the
        /// number of result rows. Those rows are later read by getzgtwz and getzgtwzs.
        /// </summary>
        private int getzgtxx(string skm)
        {
            zgtstbh.Clear();
            zgtstmc.Clear();
            zgtstqy.Clear();
            zgtstqys.Clear();
            zgtofimg.Clear();
            smysql = string.Format("select * from {0}.t_{1}_zgtxxb where kmdm = '{2}'order by CAST(STBH AS SIGNED) ", getpara.strDatabase, getpara.scurksdm, sqlesc(skm));
            surl = string.Format("{0}/CloudMarking/webService_select.do", getpara.strServerIp);
            spostString = string.Format("yhzh={0}&token={1}&sql={2}", getpara.strDbUser, getpara.stoken, smysql);
            if (getpara.bencryption == true)
            {
                smysql = getpara.DES(smysql, sdeskey);
                spostString = string.Format("yhzh={0}&token={1}&sql={2}&encryption=1", getpara.strDbUser, getpara.stoken, smysql);
            }
            bpostData = Encoding.UTF8.GetBytes(spostString);
            webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
            bresponseData = webClient.UploadData(surl, "POST", bpostData);
            srcString = Encoding.UTF8.GetString(bresponseData);
            jsonStr = srcString;
            JO = JsonConvert.DeserializeObject(jsonStr) as JObject;
            resultarr = (JArray)JO["result"];
            sres = (String)JO["res"];
            smsg = (String)JO["msg"];
            if (sres != "True")
            {
                System.Windows.Forms.MessageBox.Show(smsg);
            }
            else
            {
                for (int i = 0; i < resultarr.Count; i++)
                {
                    JObject jo = (JObject)resultarr[i];
                    zgtstbh.Add(jo["STBH"].ToString());
                    zgtstmc.Add(jo["STMC"].ToString());
                    // For example, STBH "3" with TXQY "q1,q2" adds "q1" to zgtstqy, "3,q1,q2" to
                    // zgtofimg, and both "3,0,q1" and "3,1,q2" to zgtstqys.
                    string tmpye = jo["TXQY"].ToString().Split(',')[0];
                    zgtstqy.Add(tmpye);

                    zgtofimg.Add(jo["STBH"].ToString() + "," + jo["TXQY"].ToString());
                    string[] tmpys = jo["TXQY"].ToString().Split(',');
                    for (int j = 0; j < tmpys.Count(); j++)
                    {
                        string temps = jo["STBH"].ToString() + "," + j +"," + tmpys[j];
                        zgtstqys.Add(temps);
                    }
                }
            }
            return resultarr.Count;
        }
        /// <summary>
        /// Collects the QYWZ positions of the first region of each subjective question into
        /// zgtstwz. It returns the number of regions queried, not the number of positions added.
        /// </summary>
        private int getzgtwz(string skm)
        {
            zgtstwz.Clear();
            for (int i = 0; i < zgtstqy.Count; i++)
            {
                string tmpye = zgtstqy[i].ToString();

                smysql = string.Format("select * from {0}.t_{1}_txqyxxb where kmdm = '{2}' and qyid = '{3}' ", getpara.strDatabase, getpara.scurksdm, sqlesc(skm), sqlesc(tmpye));
                // In mode "2" the query ignores the region id and fetches every region of the
                // subject. The break after the first non-empty result stops them being added once
                // per question.
                if (getpara.stydkt == "2")
                {
                    smysql = string.Format("select * from {0}.t_{1}_txqyxxb where kmdm = '{2}' ", getpara.strDatabase, getpara.scurksdm, sqlesc(skm));
                }
                surl = string.Format("{0}/CloudMarking/webService_select.do", getpara.strServerIp);
                spostString = string.Format("yhzh={0}&token={1}&sql={2}", getpara.strDbUser, getpara.stoken, smysql);
                if (getpara.bencryption == true)
                {
                    smysql = getpara.DES(smysql, sdeskey);
                    spostString = string.Format("yhzh={0}&token={1}&sql={2}&encryption=1", getpara.strDbUser, getpara.stoken, smysql);
                }
                bpostData = Encoding.UTF8.GetBytes(spostString);
                webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                bresponseData = webClient.UploadData(surl, "POST", bpostData);
                srcString = Encoding.UTF8.GetString(bresponseData);
                jsonStr = srcString;
                JO = JsonConvert.DeserializeObject(jsonStr) as JObject;
                resultarr = (JArray)JO["result"];
                sres = (String)JO["res"];
                smsg = (String)JO["msg"];
                if (sres != "True")
                {
                    // When encryption is on, smysql already holds the transformed text here, so
                    // the message shows that text rather than the plain SQL.
                    System.Windows.Forms.MessageBox.Show(smsg+smysql);
                }
                else if (resultarr.Count > 0)
                {
                    for (int j = 0; j < resultarr.Count; j++)
                    {
                        JObject jo = (JObject)resultarr[j];
                        zgtstwz.Add(jo["QYWZ"].ToString());

                    }
                    if (getpara.stydkt == "2") break;
                }
            }
            return zgtstqy.Count;
        }
        /// <summary>
        /// Builds zgtstwzs entries of the form STBH,index,qyid,QYWZ for every region in zgtstqys.
        /// For example, "3,1,q2" becomes "3,1,q2,&lt;QYWZ&gt;". In mode "2" the list is only
        /// cleared and 0 is returned.
        /// </summary>
        private int getzgtwzs(string skm)
        {
            zgtstwzs.Clear();
            if (getpara.stydkt == "2") return 0;
            for (int i = 0; i < zgtstqys.Count; i++)
            {
                string[] tmpys =zgtstqys[i].ToString().Split(',');
                // The third comma field of an entry built by getzgtxx is the region id that the
                // query filters on.
                string tmpye = tmpys[2];
                smysql = string.Format("select * from {0}.t_{1}_txqyxxb where kmdm = '{2}' and qyid = '{3}' ", getpara.strDatabase, getpara.scurksdm, sqlesc(skm), sqlesc(tmpye));
                surl = string.Format("{0}/CloudMarking/webService_select.do", getpara.strServerIp);
                spostString = string.Format("yhzh={0}&token={1}&sql={2}", getpara.strDbUser, getpara.stoken, smysql);
                if (getpara.bencryption == true)
                {
                    smysql = getpara.DES(smysql, sdeskey);
                    spostString = string.Format("yhzh={0}&token={1}&sql={2}&encryption=1", getpara.strDbUser, getpara.stoken, smysql);
                }
                bpostData = Encoding.UTF8.GetBytes(spostString);
                webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                bresponseData = webClient.UploadData(surl, "POST", bpostData);
                srcString = Encoding.UTF8.GetString(bresponseData);
                jsonStr = srcString;
                JO = JsonConvert.DeserializeObject(jsonStr) as JObject;
                resultarr = (JArray)JO["result"];
                sres = (String)JO["res"];
                smsg = (String)JO["msg"];
                if (sres != "True")
                {
                    System.Windows.Forms.MessageBox.Show(smsg);
                }
                else if (resultarr.Count > 0)
                {
                    for (int j = 0; j < resultarr.Count; j++)
                    {
                        JObject jo = (JObject)resultarr[j];
                        string tt = zgtstqys[i].ToString()+ "," + jo["QYWZ"].ToString();
                        zgtstwzs.Add(tt);
                    }
                }
            }
            return zgtstqys.Count;
        }
    }
}

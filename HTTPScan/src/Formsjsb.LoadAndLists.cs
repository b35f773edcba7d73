/*
 * Sets up the scan-check form on load and runs its buttons. These buttons list candidates from the
 * current t_{ksdm}_{kmdm}_kmcjb table into dataGridView2 and step through error records in
 * dataGridView1. Every query and update is a form-encoded POST of yhzh, token and an SQL string to
 * webService_select.do or webService_updates.do at getpara.strServerIp, optionally DES-encrypted
 * and flagged encryption=1. The JSON reply must carry res "True", otherwise its msg is shown. The
 * handlers share the form's webClient, smysql, surl, JO, resultarr, sres and smsg fields, so each
 * request overwrites the previous one's results. Correction follows a fixed order: pstrSqls is
 * cleared, ErrKeyImgShow runs for a row, updateres sends whatever pstrSqls then holds, and a REG
 * command goes to the image server through gvar.sendcmdtoserver. FormScan_Load must run first,
 * because it sets the subject code, the comboBox1 items the queries index into, stxdir and
 * getpara.icurtxsl.
 */
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Threading;

namespace HTTPScan
{
    public partial class Formsjsb : Form
    {
        private void FormScan_Load(object sender, EventArgs e)
        {
            // "000" is the unset subject code; in that case the current subject code and name are
            // copied from FormMain2 before anything below builds paths or queries from them.
            if (getpara.scurkmdm == "000")
            {
                getpara.scurkmdm = FormMain2.scurkmdm;
                getpara.scurkmmc = FormMain2.scurkmmc;
            }

            // getkmxx runs after the subject code is settled, so its result in stydkt belongs to
            // the subject in use.
            getpara.stydkt=getkmxx();
            Left = 0;
            Top = 0;

            // The form is pinned to the top-left corner and sized from the primary screen's
            // working area, e.g. a 1920x1040 area gives a 1900x920 form.
            int iWidth, iHeight;
            iWidth = Screen.PrimaryScreen.WorkingArea.Width;
            iHeight = Screen.PrimaryScreen.WorkingArea.Height;

            Width = (iWidth-20);
            Height = iHeight-120;

            // Both image buttons are drawn flat, transparent and borderless so only their images
            // show.
            button22.FlatStyle = FlatStyle.Flat;
            button22.BackColor = Color.Transparent;
            button22.FlatAppearance.BorderSize = 0;

            button23.FlatStyle = FlatStyle.Flat;
            button23.BackColor = Color.Transparent;
            button23.FlatAppearance.BorderSize = 0;

            // Index 0 is the "all" entry, so the group at list position ip appears at combo index
            // ip+1; button6 and button7 rely on this by indexing the same list with SelectedIndex
            // - 1.
            comboBox1.Items.Clear();
            comboBox1.Items.Add("全部");

            // A user with no zzdm of their own but a nonempty zzdmofxq list is offered only those
            // groups, each shown as "code_name" from zzdmofxq and zzmcofxq, starting on "all".
            if (getpara.scuruserzzdm == "" && getpara.zzdmofxq.Count > 0)
            { 
                for (int ip = 0; ip < getpara.zzdmofxq.Count; ++ip)
                {
                    comboBox1.Items.Add(getpara.zzdmofxq[ip].ToString() + "_" + getpara.zzmcofxq[ip].ToString());
                }
                comboBox1.SelectedIndex = 0;
            }
            else
            {
                for (int ip = 0; ip < getpara.zzdm.Count; ++ip)
                {
                    comboBox1.Items.Add(getpara.zzdm[ip].ToString() + "_" + getpara.zzmc[ip].ToString());
                }
                // A user bound to a zzdm with ssllx "3" gets the combo locked on that group, with
                // scurzzdm and scuzzmc set to it. For example, zzdm ["01","02"] and scuruserzzdm
                // "02" selects index 2. If no code matches, nothing is selected and scurzzdm keeps
                // its earlier value.
                if (getpara.scuruserzzdm != "" && getpara.ssllx == "3")
                {
                    for (int ip = 0; ip < getpara.zzdm.Count; ++ip)
                    {
                        if (getpara.zzdm[ip].ToString() == getpara.scuruserzzdm)
                        {
                            getpara.scuzzmc = getpara.zzmc[ip].ToString();
                            getpara.scurzzdm = getpara.zzdm[ip].ToString();
                            comboBox1.SelectedIndex = ip+1;
                            comboBox1.Enabled = false;
                            break;
                        }
                    }
                }
                else
                {
                    // In every other case "all" is selected and the current group is cleared,
                    // which makes button10 search without a zzdm filter.
                    getpara.scuzzmc = "";
                    getpara.scurzzdm = "";
                    comboBox1.SelectedIndex = 0;
                }
            }
            
            // Local image folder for the current exam and subject, always ending in a backslash,
            // e.g. ScanFilePath "D:\scan", sslid "S1", ksdm "K1", kmdm "M1" gives
            // "D:\scan\S1\K1\M1\".
            stxdir = getpara.ScanFilePath + "\\" + getpara.sslid + "\\" + getpara.scurksdm + "\\" + getpara.scurkmdm + "\\";
            textBox1.Text = getpara.ScanFilePath;

            int xx;
            int yy;
            // xx comes from getsmbsl and yy from getkmcjbyssl for the current exam and subject.
            // When xx does not exceed yy, button19 and button20 are hidden and disabled.
            xx = FormMain.getsmbsl(getpara.scurksdm, getpara.scurkmdm);
            yy = FormMain.getkmcjbyssl(getpara.scurksdm, getpara.scurkmdm);
            if (xx <= yy)
            {
                button20.Enabled = false;
                button19.Enabled = false;
                button20.Visible = false;
                button19.Visible = false;
            }
            else
            {            
                button20.Enabled = true;
                button19.Enabled = true;
                button20.Visible = true;
                button19.Visible = true;
            }
            comboBox2.SelectedIndex = 0;

            progressBar1.Value = 0;
            progressBar1.Step = 1;
            progressBar1.Minimum = 0;
            // Here the maximum equals the bar's pixel width; the download menu later resets
            // Maximum to the number of selected rows.
            progressBar1.Maximum = progressBar1.Width;
            button20.Enabled = true;
            
            // The download menu uses this count as the number of images fetched per candidate.
            getpara.icurtxsl = gettxsl();

            // sqyyhms "1" enables context-menu items 1 and 11, and any other value disables them.
            // The indices are positional, so reordering the menu changes which items this affects.
            if (getpara.sqyyhms == "1") 
            {
                contextMenuStrip1.Items[1].Enabled = true;
                contextMenuStrip1.Items[11].Enabled = true;

            }
            else
            {
                contextMenuStrip1.Items[1].Enabled = false;
                contextMenuStrip1.Items[11].Enabled = false;
            }

            

            getpara.bmain2tjflag = true;
            
            splitContainer1.SplitterDistance = 280;
        }

        /// <summary>
        /// Nothing is sent unless the user confirms and then passes FormLogin (bLogin true). Only
        /// the REG command with trailing code 3 is issued; this form clears nothing locally.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            DialogResult d = MessageBox.Show(this, "您确定清除重扫吗?清除重扫将清除本科目已扫描所有的工作!", "提示", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
            if (d == DialogResult.Yes)
            {
                FormLogin fl = new FormLogin();
                fl.StartPosition = FormStartPosition.CenterParent;
                fl.ShowDialog();
                if (fl.bLogin)
                {
                    string scmd = string.Format("REG,{0},{1},{2},3", getpara.sslid, getpara.scurksdm, getpara.scurkmdm);
                    bool bt;
                    bt = gvar.sendcmdtoserver(scmd);
                    if (!bt)
                    {
                        MessageBox.Show("联接图像服务器失败！");
                    }

                }

            }

        }

        /// <summary>
        /// Loads error rows with getwdyjl2 and offers them one at a time through ErrKeyImgShow,
        /// sending each row's statements with updateres. btjflag stays false while the walk runs.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            btjflag = false;
            pstrSqls.Clear();
            dataGridView1.Rows.Clear();
            getwdyjl2();
            getpara.ierrshowflag = 1;
            Boolean bxg = false;
            int dl = dataGridView1.Rows.Count;
            int ik = 0;
            // If FormMain2.iwdy reports pending records but no rows were loaded, the message is
            // shown and the loop below then exits at once on dl == 0.
            if (FormMain2.iwdy > 0 && dl == 0)
            {
                MessageBox.Show("未对应考生扫描记录还未识别，请稍侯！");
            }
            // A row that updates successfully is removed, so the next row moves into index ik and
            // ik is not advanced. Example with rows A, B, C: A succeeds and is removed; B fails,
            // so ik becomes 1; C succeeds and is removed; now dl is 1 and ik is 1, so the loop
            // ends.
            do
            {
                dl = dataGridView1.Rows.Count;
                if (dl == 0 || ik >= dl)
                {
                    break;
                }
                pstrSqls.Clear();
                this.ErrKeyImgShow(ik);
                // Rows for which ErrKeyImgShow leaves pstrSqls empty are skipped without a request
                // and stay in the grid.
                if (pstrSqls.Count > 0 && this.updateres())
                {
                    bxg = true;
                    dataGridView1.Rows.RemoveAt(ik);
                }
                else
                {
                    ik++;
                }
            } while (issqx != 1);
            // issqx equal to 1 after a row ends the walk; it is reset to 0 so the next run starts
            // with the flag clear.
            if (issqx == 1)
            {
                issqx = 0;
            }
            // The REG command with code 4 goes out once, and only if at least one row was updated.
            if (bxg)
            {
                string scmd = string.Format("REG,{0},{1},{2},4", getpara.sslid, getpara.scurksdm, getpara.scurkmdm);
                bool bt;
                bt = gvar.sendcmdtoserver(scmd);
                if (!bt)
                {
                    MessageBox.Show("联接图像服务器失败！");
                }

            }
            btjflag = true;

        }

        /// <summary>
        /// If the dialog is cancelled, textBox1 keeps its old text. The trimmed text is written to
        /// the ini SCAN/ScanFilePath key only when it differs from the current path, and stxdir is
        /// rebuilt either way.
        /// </summary>
        private void button4_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog fbd = new FolderBrowserDialog();
            if (fbd.ShowDialog() == DialogResult.OK)
            {
                textBox1.Text = fbd.SelectedPath;
            }
            if (getpara.ScanFilePath != textBox1.Text.ToString().Trim())
            {
                getpara.ScanFilePath = textBox1.Text.ToString().Trim();
                getpara.WriteIni("SCAN", "ScanFilePath", textBox1.Text.ToString().Trim());
            }
            stxdir = getpara.ScanFilePath + "\\" + getpara.sslid + "\\" + getpara.scurksdm + "\\" + getpara.scurkmdm + "\\";
        }



        private bool updateres()
        {
            if (pstrSqls.Count > 0)
            {
                smysql = "";
                for (int ip = 0; ip < pstrSqls.Count; ip++)
                {
                    smysql = smysql + pstrSqls[ip].ToString() + "@#$#@";
                }

                try
                {
                    surl = string.Format("{0}/CloudMarking/webService_updates.do", getpara.strServerIp);
                    spostString = string.Format("yhzh={0}&token={1}&sql={2}", getpara.strDbUser, getpara.stoken, smysql);
                    // With encryption on, the joined string is DES-encrypted through getpara.DES
                    // and the post body is rebuilt with encryption=1, replacing the plain body
                    // built just above.
                    if (getpara.bencryption)
                    {
                        smysql = getpara.DES(smysql, "YOUR_KEY");
                        spostString = string.Format("yhzh={0}&token={1}&sql={2}&encryption=1", getpara.strDbUser, getpara.stoken, smysql);
                    }
                    bpostData = System.Text.Encoding.UTF8.GetBytes(spostString);
                    // The header is added again on the shared webClient for each request.
                    webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                    bresponseData = webClient.UploadData(surl, "POST", bpostData);
                    srcString = System.Text.Encoding.UTF8.GetString(bresponseData);
                    jsonStr = srcString;
                    JO = Newtonsoft.Json.JsonConvert.DeserializeObject(jsonStr) as Newtonsoft.Json.Linq.JObject;
                    // result is read here but only res and msg decide the outcome of an update.
                    resultarr = (Newtonsoft.Json.Linq.JArray)JO["result"];
                    sres = (string)JO["res"];
                    smsg = (string)JO["msg"];
                    if (sres != "True")
                    {
                        MessageBox.Show(smsg);
                        return false;
                    }


                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                    return false;
                }

                
            }
            return true;
        }



        private void button3_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Empties only dataGridView1; pstrSqls and the flags keep their values.
        /// </summary>
        private void button5_Click(object sender, EventArgs e)
        {
            dataGridView1.Rows.Clear();
        }


        /// <summary>
        /// Writes the 1-based row number into the row header, right-aligned and vertically centred
        /// in the header width minus 4 pixels, e.g. RowIndex 0 shows "1".
        /// </summary>
        private void dataGridView1_RowPostPaint(object sender, DataGridViewRowPostPaintEventArgs e)
        {
            Rectangle rectangle = new Rectangle(e.RowBounds.Location.X,
                                        e.RowBounds.Location.Y,
                                        dataGridView1.RowHeadersWidth - 4,
                                        e.RowBounds.Height);

            TextRenderer.DrawText(e.Graphics,
                                  (e.RowIndex + 1).ToString(),
                                  dataGridView1.RowHeadersDefaultCellStyle.Font,
                                  rectangle,
                                  dataGridView1.RowHeadersDefaultCellStyle.ForeColor,
                                  TextFormatFlags.VerticalCenter | TextFormatFlags.Right);
        }


        /// <summary>
        /// Same numbering as dataGridView1, for the candidate grid.
        /// </summary>
        private void dataGridView2_RowPostPaint(object sender, DataGridViewRowPostPaintEventArgs e)
        {
            Rectangle rectangle = new Rectangle(e.RowBounds.Location.X,
                                        e.RowBounds.Location.Y,
                                        dataGridView2.RowHeadersWidth - 4,
                                        e.RowBounds.Height);

            TextRenderer.DrawText(e.Graphics,
                                  (e.RowIndex + 1).ToString(),
                                  dataGridView2.RowHeadersDefaultCellStyle.Font,
                                  rectangle,
                                  dataGridView2.RowHeadersDefaultCellStyle.ForeColor,
                                  TextFormatFlags.VerticalCenter | TextFormatFlags.Right);
        }

        /// <summary>
        /// Linear lookup from a zzdm code to the zzmc entry at the same position. zzdm and zzmc
        /// must be parallel lists, the first match wins on duplicates, and an unknown code returns
        /// an empty string.
        /// </summary>
        internal static string getzzmc(string szzdm)
        {
            string zzdm = "";
            for (int ipp = 0; ipp < getpara.zzdm.Count; ipp++)
            {
                if (szzdm == getpara.zzdm[ipp])
                {
                    return getpara.zzmc[ipp];
                }

            }
            return zzdm;
        }

        /// <summary>
        /// Lists scanned candidates (smzt '1') of the current subject, highest kmcj first, filtered
        /// by the comboBox1 group.
        /// </summary>
        private void button7_Click(object sender, EventArgs e)
        {
            dataGridView2.Rows.Clear();
            if(comboBox1.SelectedIndex==0)
            {
                if (getpara.scuruserzzdm == "" && getpara.zzdmofxq.Count > 0)
                {
                    // FormMain2.szzdmofxq is placed directly after "in", so it must already be a
                    // parenthesised list of quoted codes.
                    smysql = string.Format("select * from {0}.t_{1}_{2}_kmcjb where smzt = '1' and zzdm in {3} order by kmcj DESC ",
                       getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, FormMain2.szzdmofxq);
                }
                else
                {
                    smysql = string.Format("select * from {0}.t_{1}_{2}_kmcjb where smzt = '1' order by kmcj DESC ",
                          getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm);
                }
            }
            else
            {
                // SelectedIndex - 1 maps the combo entry back to its list position, taken from
                // zzdmofxq when that list filled the combo.
                string zzdm = getpara.zzdm[comboBox1.SelectedIndex - 1];
                if (getpara.scuruserzzdm == "" && getpara.zzdmofxq.Count > 0)
                {
                    zzdm = getpara.zzdmofxq[comboBox1.SelectedIndex - 1];
                }
                smysql = string.Format("select * from {0}.t_{1}_{2}_kmcjb where smzt = '1' and zzdm = '{3}' order by kmcj DESC ",
                    getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, zzdm);
            }
            surl = string.Format("{0}/CloudMarking/webService_select.do", getpara.strServerIp);
            spostString = string.Format("yhzh={0}&token={1}&sql={2}", getpara.strDbUser, getpara.stoken, smysql);
            if (getpara.bencryption)
            {
                smysql = getpara.DES(smysql, "YOUR_KEY");
                spostString = string.Format("yhzh={0}&token={1}&sql={2}&encryption=1", getpara.strDbUser, getpara.stoken, smysql);
            }
            bpostData = System.Text.Encoding.UTF8.GetBytes(spostString);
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

            // Each JSON row fills columns 0 to 8 by position plus the named smyh1 and omr cells.
            // SMZT "1" becomes a checked box, and ZZDM is shown as its group name through getzzmc.
            for (int i = 0; i < resultarr.Count; i++)
            {
                Newtonsoft.Json.Linq.JObject job = (Newtonsoft.Json.Linq.JObject)resultarr[i];
                
                string sksh = job["KSH"].ToString();
                string sxm = job["XM"].ToString();
                string sbmh = job["BMH"].ToString();
                string ssmzt = job["SMZT"].ToString();
                int il = dataGridView2.Rows.Add();
                dataGridView2.Rows[il].Cells[0].Value = sksh;
                dataGridView2.Rows[il].Cells[1].Value = sxm;
                dataGridView2.Rows[il].Cells[2].Value = sbmh;
                if (ssmzt == "1")
                {
                    dataGridView2.Rows[il].Cells[3].Value = true;                
                }
                else
                {
                    dataGridView2.Rows[il].Cells[3].Value = false;
                }
                string zzdm = job["ZZDM"].ToString();
                string sbj = job["BJ"].ToString();
                string szzmc = getzzmc(zzdm);
                dataGridView2.Rows[il].Cells[4].Value = szzmc;
                dataGridView2.Rows[il].Cells[5].Value = sbj;
                string skc = job["KC"].ToString();
                string szh = job["ZH"].ToString();
                dataGridView2.Rows[il].Cells[6].Value = skc;
                dataGridView2.Rows[il].Cells[7].Value = szh;
                string kmcj = "";
                // A missing KMCJ makes job["KMCJ"] null, and the resulting exception is caught so
                // the score cell stays empty. The other fields have no such guard.
                try
                {
                    kmcj = job["KMCJ"].ToString();
                }
                catch (Exception) { }
                dataGridView2.Rows[il].Cells[8].Value = kmcj;
                string sksmyh = job["SMYH"].ToString();
                dataGridView2.Rows[il].Cells["smyh1"].Value = sksmyh;
                dataGridView2.Rows[il].Cells["omr"].Value = job["OMR"].ToString();

            }
        }

        /// <summary>
        /// Lists unscanned candidates (smzt '0') with two queries built on the same base filter.
        /// The first lists those with no t_xkb row for this subject, marked xkbz "". The second
        /// lists those with such a row, marked xkbz "1". The second group is appended after the
        /// first.
        /// </summary>
        private void button6_Click(object sender, EventArgs e)
        {
            dataGridView2.Rows.Clear();
            string zzdm;
            if (comboBox1.SelectedIndex == 0)
            {
                if (getpara.scuruserzzdm == "" && getpara.zzdmofxq.Count > 0)
                {
                    smysql = string.Format("select * from {0}.t_{1}_{2}_kmcjb where smzt = '0' and zzdm in {3} ",
                        getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, FormMain2.szzdmofxq);
                }
                else
                {
                    smysql = string.Format("select * from {0}.t_{1}_{2}_kmcjb where smzt = '0' ",
                        getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm);
                }
            }
            else
            {
                zzdm = getpara.zzdm[comboBox1.SelectedIndex - 1];
                if (getpara.scuruserzzdm == "" && getpara.zzdmofxq.Count > 0)
                {
                    zzdm = getpara.zzdmofxq[comboBox1.SelectedIndex - 1];
                }
                smysql = string.Format("select * from {0}.t_{1}_{2}_kmcjb where smzt = '0' and zzdm = '{3}' ",
                    getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, zzdm);
            }
            string smysql_1 = string.Format("{2} and ksid not in (select  ksid from {0}.t_xkb where kmdm = '{1}')", getpara.strDatabase, getpara.scurkmdm,smysql);
            surl = string.Format("{0}/CloudMarking/webService_select.do", getpara.strServerIp);
            spostString = string.Format("yhzh={0}&token={1}&sql={2}", getpara.strDbUser, getpara.stoken, smysql_1);
            if (getpara.bencryption)
            {
                smysql_1 = getpara.DES(smysql_1, "YOUR_KEY");
                spostString = string.Format("yhzh={0}&token={1}&sql={2}&encryption=1", getpara.strDbUser, getpara.stoken, smysql_1);
            }
            bpostData = System.Text.Encoding.UTF8.GetBytes(spostString);
            webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
            bresponseData = webClient.UploadData(surl, "POST", bpostData);
            srcString = System.Text.Encoding.UTF8.GetString(bresponseData);
            jsonStr = srcString;
            JO = Newtonsoft.Json.JsonConvert.DeserializeObject(jsonStr) as Newtonsoft.Json.Linq.JObject;
            resultarr = (Newtonsoft.Json.Linq.JArray)JO["result"];
            sres = (string)JO["res"];
            smsg = (string)JO["msg"];
            // A failed first query only shows its message; the second query still runs.
            if (sres != "True")
            {
                MessageBox.Show(smsg);
            }
            else
            { 
                for (int i = 0; i < resultarr.Count; i++)
                {
                    Newtonsoft.Json.Linq.JObject job = (Newtonsoft.Json.Linq.JObject)resultarr[i];

                    string sksh = job["KSH"].ToString();
                    string sxm = job["XM"].ToString();
                    string sbmh = job["BMH"].ToString();
                    string ssmzt = job["SMZT"].ToString();
                    int il = dataGridView2.Rows.Add();
                    dataGridView2.Rows[il].Cells[0].Value = sksh;
                    dataGridView2.Rows[il].Cells[1].Value = sxm;
                    dataGridView2.Rows[il].Cells[2].Value = sbmh;
                    if (ssmzt == "1")
                    {
                        dataGridView2.Rows[il].Cells[3].Value = true;
                    }
                    else
                    {
                        dataGridView2.Rows[il].Cells[3].Value = false;
                    }
                    zzdm = job["ZZDM"].ToString();
                    string sbj = job["BJ"].ToString();
                    string szzmc = getzzmc(zzdm);
                    dataGridView2.Rows[il].Cells[4].Value = szzmc;
                    dataGridView2.Rows[il].Cells[5].Value = sbj;
                    string skc = job["KC"].ToString();
                    string szh = job["ZH"].ToString();
                    dataGridView2.Rows[il].Cells[6].Value = skc;
                    dataGridView2.Rows[il].Cells[7].Value = szh;
                    string sksmyh = job["SMYH"].ToString();
                    dataGridView2.Rows[il].Cells["smyh1"].Value = sksmyh;
                    dataGridView2.Rows[il].Cells["xkbz"].Value = "";

                }
            }

            smysql_1 = string.Format("{2} and ksid in (select  ksid from {0}.t_xkb where kmdm = '{1}')", getpara.strDatabase, getpara.scurkmdm,smysql);
            surl = string.Format("{0}/CloudMarking/webService_select.do", getpara.strServerIp);
            spostString = string.Format("yhzh={0}&token={1}&sql={2}", getpara.strDbUser, getpara.stoken, smysql_1);
            if (getpara.bencryption)
            {
                smysql_1 = getpara.DES(smysql_1, "YOUR_KEY");
                spostString = string.Format("yhzh={0}&token={1}&sql={2}&encryption=1", getpara.strDbUser, getpara.stoken, smysql_1);
            }
            bpostData = System.Text.Encoding.UTF8.GetBytes(spostString);
            webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
            bresponseData = webClient.UploadData(surl, "POST", bpostData);
            srcString = System.Text.Encoding.UTF8.GetString(bresponseData);
            jsonStr = srcString;
            JO = Newtonsoft.Json.JsonConvert.DeserializeObject(jsonStr) as Newtonsoft.Json.Linq.JObject;
            resultarr = (Newtonsoft.Json.Linq.JArray)JO["result"];
            sres = (string)JO["res"];
            smsg = (string)JO["msg"];
            // A failed second query shows its message and keeps the rows already added by the
            // first.
            if (sres != "True")
            {
                MessageBox.Show(smsg);
                return;
            }

            for (int i = 0; i < resultarr.Count; i++)
            {
                Newtonsoft.Json.Linq.JObject job = (Newtonsoft.Json.Linq.JObject)resultarr[i];

                string sksh = job["KSH"].ToString();
                string sxm = job["XM"].ToString();
                string sbmh = job["BMH"].ToString();
                string ssmzt = job["SMZT"].ToString();
                int il = dataGridView2.Rows.Add();
                dataGridView2.Rows[il].Cells[0].Value = sksh;
                dataGridView2.Rows[il].Cells[1].Value = sxm;
                dataGridView2.Rows[il].Cells[2].Value = sbmh;
                if (ssmzt == "1")
                {
                    dataGridView2.Rows[il].Cells[3].Value = true;
                }
                else
                {
                    dataGridView2.Rows[il].Cells[3].Value = false;
                }
                zzdm = job["ZZDM"].ToString();
                string sbj = job["BJ"].ToString();
                string szzmc = getzzmc(zzdm);
                dataGridView2.Rows[il].Cells[4].Value = szzmc;
                dataGridView2.Rows[il].Cells[5].Value = sbj;
                string skc = job["KC"].ToString();
                string szh = job["ZH"].ToString();
                dataGridView2.Rows[il].Cells[6].Value = skc;
                dataGridView2.Rows[il].Cells[7].Value = szh;
                string sksmyh = job["SMYH"].ToString();
                dataGridView2.Rows[il].Cells["smyh1"].Value = sksmyh;
                dataGridView2.Rows[il].Cells["xkbz"].Value = "1";

            }
        }

        /// <summary>
        /// Loads records with getsbcwjl and runs ErrKeyImgShow and updateres for each row in order.
        /// Rows are not removed here whatever updateres returns. issqx equal to 1 stops the walk
        /// and is reset to 0.
        /// </summary>
        private void button8_Click(object sender, EventArgs e)
        {
            btjflag = false;
            pstrSqls.Clear();
            dataGridView1.Rows.Clear();
            getsbcwjl();
            getpara.ierrshowflag = 1;
            for (int i = 0; i < dataGridView1.Rows.Count; i++)
            {
                pstrSqls.Clear();
                this.ErrKeyImgShow(i);
                this.updateres();
                if (issqx == 1)
                {
                    issqx = 0;
                    break;
                }
            }

            btjflag = true;
            
        }

        private void button9_Click(object sender, EventArgs e)
        {
          
        }

        /// <summary>
        /// Header clicks (RowIndex -1) are ignored. After ErrKeyImgShow, an ierrshowflag of 4 sends
        /// REG code 4 and clears pstrSqls, so the update block below does nothing on that path.
        /// Otherwise a successful update sends REG code 4 and removes the row.
        /// </summary>
        private void dataGridView1_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            int ic = e.RowIndex;
            if (ic < 0)
            {
                return;
            }
            else
            {
                pstrSqls.Clear();
                this.ErrKeyImgShow(ic);
                if (getpara.ierrshowflag == 4)
                {
                    pstrSqls.Clear();
                    string scmd = string.Format("REG,{0},{1},{2},4", getpara.sslid, getpara.scurksdm, getpara.scurkmdm);
                    bool bt;
                    bt = gvar.sendcmdtoserver(scmd);
                    if (!bt)
                    {
                        MessageBox.Show("联接图像服务器失败！");
                    }

                }
                if (pstrSqls.Count > 0 && this.updateres())
                {
                    string scmd = string.Format("REG,{0},{1},{2},4", getpara.sslid, getpara.scurksdm, getpara.scurkmdm);
                    bool bt;
                    bt = gvar.sendcmdtoserver(scmd);
                    if (!bt)
                    {
                        MessageBox.Show("联接图像服务器失败！");
                    }
                    dataGridView1.Rows.RemoveAt(ic);
                }
              
            }
        }

        /// <summary>
        /// Looks the entered text up as ksh, bmh, xm or kc, and also as a bj substring unless a
        /// current group is set. Matching rows go into dataGridView2.
        /// </summary>
        private void button10_Click(object sender, EventArgs e)
        {
            btjflag = false;
            string scx = textBox2.Text.ToString().Trim();
            if (scx == "")
            {
                MessageBox.Show("请输保密号/考号/姓名/考场/班级");
                return;
            }
            // Single quotes are doubled so the text stays inside its SQL literals, e.g. O'Neil
            // becomes O''Neil.
            scx = scx.Replace("'", "''");
            dataGridView2.Rows.Clear();
            if (getpara.scurzzdm == "")
            {
                if (getpara.scuruserzzdm == "" && getpara.zzdmofxq.Count > 0)
                {
                    // This branch wraps the OR conditions in parentheses so the zzdm restriction
                    // applies to every alternative.
                    smysql =
                        string.Format("select * from {0}.t_{1}_{2}_kmcjb where (ksh = '{3}' or bmh = '{3}' or xm = '{3}'or kc = '{3}' or bj like '%{3}%') and zzdm in {4}",
                         getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, scx,FormMain2.szzdmofxq);
                }
                else
                {
                    smysql =
                        string.Format("select * from {0}.t_{1}_{2}_kmcjb where ksh = '{3}' or bmh = '{3}' or xm = '{3}'or kc = '{3}' or bj like '%{3}%'",
                         getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, scx);
                }
            }
            else
            {
                // With a current group set, only exact ksh, bmh, xm or kc matches inside that
                // group are returned; bj is not searched.
                smysql =
                    string.Format("select * from {0}.t_{1}_{2}_kmcjb where (ksh = '{3}' or bmh = '{3}' or xm = '{3}'or kc = '{3}') and zzdm = '{4}' ",
                    getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, scx, getpara.scurzzdm);
            }


            surl = string.Format("{0}/CloudMarking/webService_select.do", getpara.strServerIp);
            spostString = string.Format("yhzh={0}&token={1}&sql={2}", getpara.strDbUser, getpara.stoken, smysql);
            if (getpara.bencryption)
            {
                smysql = getpara.DES(smysql, "YOUR_KEY");
                spostString = string.Format("yhzh={0}&token={1}&sql={2}&encryption=1", getpara.strDbUser, getpara.stoken, smysql);
            }
            bpostData = System.Text.Encoding.UTF8.GetBytes(spostString);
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
                Newtonsoft.Json.Linq.JObject job = (Newtonsoft.Json.Linq.JObject)resultarr[i];

                string sksh = job["KSH"].ToString();
                string sxm = job["XM"].ToString();
                string sbmh = job["BMH"].ToString();
                string ssmzt = job["SMZT"].ToString();
                int il = dataGridView2.Rows.Add();
                dataGridView2.Rows[il].Cells[0].Value = sksh;
                dataGridView2.Rows[il].Cells[1].Value = sxm;
                dataGridView2.Rows[il].Cells[2].Value = sbmh;
                if (ssmzt == "1")
                {
                    dataGridView2.Rows[il].Cells[3].Value = true;
                }
                else
                {
                    dataGridView2.Rows[il].Cells[3].Value = false;
                }
                string zzdm = job["ZZDM"].ToString();
                string sbj = job["BJ"].ToString();
                string szzmc = getzzmc(zzdm);
                dataGridView2.Rows[il].Cells[4].Value = szzmc;
                dataGridView2.Rows[il].Cells[5].Value = sbj;
                string skc = job["KC"].ToString();
                string szh = job["ZH"].ToString();
                dataGridView2.Rows[il].Cells[6].Value = skc;
                dataGridView2.Rows[il].Cells[7].Value = szh;
                string sksmyh = job["SMYH"].ToString();
                dataGridView2.Rows[il].Cells["smyh1"].Value = sksmyh;
            }
        }

        /// <summary>
        /// Header clicks are ignored. ierrshowflag is set to 2 before ErrKeyImgShow2 runs for the
        /// clicked candidate row.
        /// </summary>
        private void dataGridView2_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            int ic = e.RowIndex;
            if (ic < 0)
            {
                return;
            }
            else
            {
                string sp = dataGridView2.Rows[ic].Cells[3].Value.ToString();
                getpara.ierrshowflag = 2;
                this.ErrKeyImgShow2(ic);
                
            
            }
        }

        private void button11_Click(object sender, EventArgs e)
        {
        }


        internal static int downloadfile(string sfilename, string dfilename)
        {
            sfilename = sfilename.Replace("\\","/");
            sfilename.Replace("//", "/");
            System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex("//");
            sfilename = reg.Replace(sfilename, "/", 1);
            sfilename = reg.Replace(sfilename, "/", 1); 
            reg = new System.Text.RegularExpressions.Regex("/");
            sfilename = reg.Replace(sfilename, "//", 1);
            DateTime dt1 = DateTime.Now;
            System.Net.WebClient webClient = new System.Net.WebClient();
            // Proxy set to null makes the request go direct, without the system proxy.
            webClient.Proxy = null;
            try
            {
                webClient.Headers.Add("User-Agent", "Chrome");
                webClient.DownloadFile(sfilename, dfilename);
                System.IO.FileInfo fi = new System.IO.FileInfo(dfilename);
                long iFileLength = fi.Length;
                // Measured speed in KB/s. At 600 KB/s or more the call sleeps in proportion to it.
                // For example, 1200 KB in 1 s gives 1200 KB/s and a delay of (1200/600)*1*1000 =
                // 2000 ms before returning.
                double iMsSec = DateTime.Now.Subtract(dt1).TotalSeconds;
                double iSpeed = iFileLength / iMsSec / 1024;
                if (!(iSpeed < 600))
                {
                    double idelay = (iSpeed / 600.0) * iMsSec * 1000;
                    int iwait = (int)idelay;
                    System.Threading.Thread.Sleep(iwait);
                }
                return 0;
            }
            catch (Exception)
            {
                return -1;
            }
        }


        /// <summary>
        /// For each selected candidate row, downloads getpara.icurtxsl full images from the image
        /// server into a chosen folder. Nothing happens with an empty grid, no selection or a
        /// cancelled folder dialog.
        /// </summary>
        private void 下载图像ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (dataGridView2.Rows.Count == 0)
                return;
            if (dataGridView2.SelectedRows.Count > 0)
            {
                FolderBrowserDialog fbd = new FolderBrowserDialog();
                string sspath;
                if (fbd.ShowDialog() == DialogResult.OK)
                {
                    sspath = fbd.SelectedPath;
                }
                else
                {
                    return;
                }
                // The bar counts rows, not images, and steps before each row's downloads;
                // Application.DoEvents lets it repaint during the loop.
                progressBar1.Maximum = dataGridView2.SelectedRows.Count;
                progressBar1.Minimum = 0;
                progressBar1.Value = 0;
                progressBar1.Step = 1;
                string sksh, sbmh;
                string ssy, sscdz;
                int icount;
                int iimg;
                foreach (DataGridViewRow myrow in dataGridView2.SelectedRows)
                {
                    sksh = myrow.Cells[0].Value.ToString();
                    sbmh = myrow.Cells[2].Value.ToString();
                    string bs = myrow.Cells[3].Value.ToString();
                    icount = getpara.icurtxsl;
                    progressBar1.PerformStep();
                    Application.DoEvents();
                    for (iimg = 0; iimg < icount; iimg++)
                    {
                        // Local files are named by ksh and remote ones by bmh. For example,
                        // icurtxsl 2 with bmh "B7" fetches B7_full_1.jpg and B7_full_2.jpg from
                        // {txfwqdz}/{sslid}\{ksdm}\{kmdm}\B7\ and saves them as {ksh}_full_1.jpg
                        // and {ksh}_full_2.jpg.
                        ssy = string.Format("{0}\\{2}_full_{1}.jpg", sspath, iimg + 1, sksh);
                        sscdz = string.Format("{0}\\{1}\\{2}\\{3}\\{4}_full_{5}.jpg", getpara.sslid, getpara.scurksdm, getpara.scurkmdm, sbmh, sbmh, iimg + 1);
                        surl = string.Format("{0}/{1}", getpara.txfwqdz, sscdz);
                        // downloadfile turns the backslashes into slashes. A failed image returns
                        // -1 and the loop simply moves on to the next image.
                        downloadfile(surl, ssy);
                    }
                }
                MessageBox.Show("下载结束！");

            }
        }

    }
}

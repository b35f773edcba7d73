/*
 * Loads the current subject's settings from a remote web service and lists matching candidate
 * records in dataGridView1. It checks recognised sheets, pairs their pages and submits the results
 * as batched SQL statements. Every server exchange follows one pattern: build a SQL string,
 * optionally DES-encrypt it, POST it form-encoded through the shared webClient, then parse a JSON
 * object whose "res", "msg" and "result" members decide the outcome. Because the request fields
 * (smysql, surl, spostString, JO, resultarr, sres, smsg) are overwritten by each exchange, only
 * one exchange may run at a time. A worker loop, FunRegKsh, takes row indices from listindex while
 * bscanning is set. It writes the recognised number, page set and status code into dataGridView1,
 * which checkmpage and button3_Click then read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Drawing;
using System.Windows.Forms;

namespace HTTPScan
{
    public partial class Formtxjc : Form
    {
        /// <summary>
        /// Shared request state: each server call overwrites these fields, so their values only
        /// describe the most recent exchange.
        /// </summary>
        private string smysql = "";
        private string surl = "";
        private string spostString = "";
        private string srcString = "";
        private string jsonStr = "";
        private string sres = "";
        private string smsg = "";
        private byte[] bpostData;
        private byte[] bresponseData;
        /// <summary>
        /// One WebClient instance is reused for every request in the form; a Content-Type header is
        /// added before each upload.
        /// </summary>
        private System.Net.WebClient webClient = new System.Net.WebClient();
        private Newtonsoft.Json.Linq.JObject JO;
        private Newtonsoft.Json.Linq.JArray resultarr;
        private string stxdir = "";
        private string sdtklx = "";
        private string skmtxdz = "";
        private string skmtxfwqip = "";
        private string skmtxfwqdk = "";
        private string labtxt = "";
        private string sdfd = "";
        private bool bscanning = false;
        private bool bclring = false;
        /// <summary>
        /// Re-evaluated on every read by calling into LoadDll, so its value is never cached.
        /// </summary>
        private bool bgs { get { return LoadDll.GetNextSubId(0) > 0; } }  //识别格式已加载
        private bool bjs = false;
        private int idrxzbz = 0;
        private int istopflag = 0;
        private int ixsflag = 0;
        private int istop2 = 0;
        private int ikgtgs = 0;
        private int izgtgs = 0;
        private int iusergs = 0;
        private int issqx = 0;
        private int ipavval = 0;
        private int ipahval = 0;
        private System.Collections.Hashtable _user_tb = new System.Collections.Hashtable();
        private List<string> kgtbh = new List<string>();
        private List<string> kgtwz = new List<string>();
        private List<string> kgtbd = new List<string>();
        private List<string> kgtzd = new List<string>();
        private List<string> zgtstbh = new List<string>();
        private List<string> zgtstmc = new List<string>();
        private List<string> zgtstqy = new List<string>();
        private List<string> zgtstqys = new List<string>();
        private List<string> zgtstwz = new List<string>();
        private List<string> zgtstwzs = new List<string>();
        private List<string> zgtofimg = new List<string>();
        private List<string> zgtbz = new List<string>();
        private List<string> zgtstfs = new List<string>();
        private List<string> bmh_kmcjb = new List<string>();
        private List<string> zzdm_kmcjb = new List<string>();
        private List<string> bmh_pyrwb = new List<string>();
        private List<string> stbh_pyrwb = new List<string>();
        private List<string> xm_pyrwb = new List<string>();
        private List<string> bj_pyrwb = new List<string>();
        /// <summary>
        /// Work queue for FunRegKsh: row indices of dataGridView1 stored as strings. The worker
        /// always takes element 0 and removes it afterwards, so rows are handled in insertion
        /// order.
        /// </summary>
        private List<string> listindex = new List<string>();
        /// <summary>
        /// Cleared back to null by FunRegKsh itself when its loop ends.
        /// </summary>
        private System.Threading.Thread _ThreadFunRegKsh = null;
        private System.Drawing.Imaging.PixelFormat[] indexedPixelFormats = { System.Drawing.Imaging.PixelFormat.Undefined, System.Drawing.Imaging.PixelFormat.DontCare, System.Drawing.Imaging.PixelFormat.Format16bppArgb1555, System.Drawing.Imaging.PixelFormat.Format1bppIndexed, System.Drawing.Imaging.PixelFormat.Format4bppIndexed, System.Drawing.Imaging.PixelFormat.Format8bppIndexed };
        /// <summary>
        /// Picture boxes created by CreateZtPictureBox2 inside panel1; ShowImgToPicbox addresses
        /// them with a 1-based index.
        /// </summary>
        private List<PictureBox> lpicbox = new List<PictureBox>();

        public Formtxjc()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Fetches the current subject's row and copies the image server address, IP and port into
        /// getpara and gvar, plus the marking-mode and storage settings. It returns the DTKGS
        /// value, or PYFS when reading DTKGS throws. If several rows come back, the last one wins
        /// because every field is overwritten per row. On a server refusal or any exception it
        /// shows a message and returns whatever sdtklx already held, which is "" on first use.
        /// </summary>
        private string getkmxx()
        {
            try
            {

                smysql = string.Format("select * from {0}.t_{1}_kskm  where KMDM = '{2}'", getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm);
                surl = string.Format("{0}/CloudMarking/webService_select.do", getpara.strServerIp);
                spostString = string.Format("yhzh={0}&token={1}&sql={2}", getpara.strDbUser, getpara.stoken, smysql);

                // With encryption on, only the SQL part is encrypted and the request gains
                // encryption=1; the plain request built just above is discarded.
                if (getpara.bencryption)
                {
                    smysql = getpara.DES(smysql, "YOUR_KEY");
                    spostString = string.Format("yhzh={0}&token={1}&sql={2}&encryption=1", getpara.strDbUser, getpara.stoken, smysql);
                }

                bpostData = Encoding.UTF8.GetBytes(spostString);

                webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                bresponseData = webClient.UploadData(surl, "POST", bpostData);
                srcString = Encoding.UTF8.GetString(bresponseData);

                jsonStr = srcString;
                // Both casts throw when the response is not a JSON object holding a "result"
                // array; the outer catch then reports the message and returns the current sdtklx.
                JO = (Newtonsoft.Json.Linq.JObject)Newtonsoft.Json.JsonConvert.DeserializeObject(jsonStr);
                resultarr = (Newtonsoft.Json.Linq.JArray)JO["result"];
                sres = (string)JO["res"];
                smsg = (string)JO["msg"];
                // Success is signalled by the literal string "True" in "res"; any other value,
                // including a missing one, counts as failure.
                if (sres != "True")
                {
                    MessageBox.Show(smsg);
                    return sdtklx;
                }
                else
                {


                    for (int i = 0; i < resultarr.Count; i++)
                    {
                        Newtonsoft.Json.Linq.JObject jo2 = (Newtonsoft.Json.Linq.JObject)resultarr[i];
                        skmtxdz = jo2["TXDZ"].ToString();
                        skmtxfwqip = jo2["TXFWQIP"].ToString();
                        skmtxfwqdk = jo2["TXFWQDK"].ToString();
                        getpara.txfwqdz = skmtxdz;
                        getpara.txfwqip = skmtxfwqip;
                        getpara.txfwqdk = skmtxfwqdk;
                        gvar.gip = getpara.txfwqip;
                        gvar.gport = getpara.txfwqdk;

                        // The JObject indexer yields null for a missing member, so ToString throws
                        // and control falls back to the PYFS column.
                        try
                        {
                            sdtklx = jo2["DTKGS"].ToString();

                        }
                        catch
                        {
                            sdtklx = jo2["PYFS"].ToString();
                        }

                        getpara.sZGTPYFS = jo2["ZGTPYFS"].ToString();
                        // "3" turns sqyyhms on and "4" leaves its previous value untouched; every
                        // other value turns it off.
                        if(jo2["ZGTPYFS"].ToString()=="3")
                        {
                            getpara.sqyyhms = "1";
                        }
                        else if(jo2["ZGTPYFS"].ToString() == "4")
                        {
                            ;
                        }
                        else
                        {
                            getpara.sqyyhms = "0";
                        }
                        // A missing RWFPFS column is tolerated, and getpara.sRWFSFS keeps its old
                        // value.
                        try
                        {
                            getpara.sRWFSFS = jo2["RWFPFS"].ToString();
                        }
                        catch { }
                        try
                        {
                            aloss.sfwqlx = jo2["TXFWQLX"].ToString();
                            // Only type "2" loads the storage endpoint, bucket and key settings.
                            // The secret is stored encrypted and is decrypted with the key id as
                            // the key. Any other type blanks every storage setting so stale values
                            // from a previous subject are not reused.
                            if (aloss.sfwqlx == "2")
                            {
                                aloss.endpoint = jo2["OSS_ENDPOINT"].ToString();
                                aloss.innerendpoint = jo2["OSS_INNER_ENDPOINT"].ToString();
                                aloss.bucketName = jo2["OSS_BUCKET"].ToString();
                                aloss.ossprename = jo2["OSS_PRENAME"].ToString();
                                aloss.accessKeyId = jo2["OSS_ACCESSKEY"].ToString();
                                aloss.accessKeySecretm = jo2["OSS_SECRET"].ToString();
                                aloss.accessKeySecret = getpara.DeAESStr(aloss.accessKeySecretm, aloss.accessKeyId);
                            }
                            else
                            {
                                aloss.endpoint = "";
                                aloss.innerendpoint ="";
                                aloss.bucketName = "";
                                aloss.ossprename = "";
                                aloss.accessKeyId ="";
                                aloss.accessKeySecretm ="";
                                aloss.accessKeySecret ="";
                            }
                        }
                        catch
                        { }
                        // Settings are written out once per result row, after that row's values
                        // have been applied.
                        getpara.WriteIni2();

                    }
                    return sdtklx;
                }

               

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return sdtklx;
            }

        }

        /// <summary>
        /// Prepares the form in a fixed order. It resolves the subject, loads its settings through
        /// getkmxx, and sizes the window. It fetches the image count before creating picture boxes,
        /// loads the exam's subject list, then fills comboBox1 with either teaching classes or
        /// schools. The network calls here have no try/catch, so a failing request raises out of
        /// the Load handler.
        /// </summary>
        private void Formtxjc_Load(object sender, EventArgs e)
        {
            // Dropped before getkmxx reloads the storage settings.
            aloss.oclient = null;

            // When the current subject code is "000", the subject code and name are taken from
            // FormMain2's static fields instead.
            if (getpara.scurkmdm=="000")
            {
                getpara.scurkmdm = FormMain2.scurkmdm;
                getpara.scurkmmc = FormMain2.scurkmmc;
            }

            // Stored for later checks: a value of "2" adds the keyword entry to comboBox1 and
            // makes button2_Click read the SJZS column.
            getpara.stydkt=getkmxx();
            this.Left = 0;
            this.Top = 0;
        

            this.Left = 0;
            this.Top = 0;
            int iwidth, iheight;

            // The window fills the primary screen's working area minus 20 pixels of width and 100
            // of height.
            Rectangle rect2 = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea;
            iwidth = rect2.Width;

            Rectangle rect = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea;
            iheight = rect.Height;

            this.Width = iwidth - 20;
            this.Height = iheight - 100;


            button11.FlatStyle = FlatStyle.Flat;
            button11.BackColor = Color.Transparent;
            button11.FlatAppearance.BorderSize = 0;

            button12.FlatStyle = FlatStyle.Flat;
            button12.BackColor = Color.Transparent;
            button12.FlatAppearance.BorderSize = 0;
            button14.FlatStyle = FlatStyle.Flat;
            button14.BackColor = Color.Transparent;
            button14.FlatAppearance.BorderSize = 0;


            toolStripStatusLabel1.Text = "云阅卷foross V" + getpara.strver;

            // The image count must be known before CreateZtPictureBox runs, since that method
            // builds one picture box per image.
            getpara.icurtxsl = gettxsl(getpara.scurkmdm);
            // A saved scan folder that no longer exists is forgotten rather than shown.
            if (getpara.ScanFilePath != "")
            {
                if (Directory.Exists(getpara.ScanFilePath))
                {
                    textBox1.Text = getpara.ScanFilePath;
                }
                else
                {
                    getpara.ScanFilePath = "";
                }
            }
            // Image folder layout: scan root\sslid\exam code\subject code\. It is rebuilt whenever
            // the root can change (button2_Click, button4_Click).
            stxdir = string.Format("{0}\\{1}\\{2}\\{3}\\", getpara.ScanFilePath,
                getpara.sslid, getpara.scurksdm, getpara.scurkmdm);

            CreateZtPictureBox();

            label1.Text = "";
            // Both lists are cleared before the refill below so that index i in lcurkmdm always
            // matches index i in lcurkmmc.
            getpara.lcurkmdm.Clear();
            getpara.lcurkmmc.Clear();
            button14.Visible = false;
            if (Listener.gdir == "")
            {
                button18.Visible = false;
                button19.Visible = false;
                button20.Visible = false;
                dataGridView2.Visible = false;
            }
            // The four extra buttons appear only when ibzxk is at least 1 and Listener.gdir is
            // set; otherwise they are hidden.
            if (getpara.ibzxk >= 1 && Listener.gdir != "")
            {
                button23.Visible = true;
                button24.Visible = true;
                button25.Visible = true;
                button26.Visible = true;
            }
            else
            {
                button23.Visible = false;
                button24.Visible = false;
                button25.Visible = false;
                button26.Visible = false;
            }

            smysql = string.Format("select KSKM from {0}.td_ksdm where KSDM = '{1}'", getpara.strDatabase, getpara.scurksdm);
            surl = string.Format("{0}/CloudMarking/webService_select.do", getpara.strServerIp);
            spostString = string.Format("yhzh={0}&token={1}&sql={2}", getpara.strDbUser, getpara.stoken, smysql);

            if (getpara.bencryption)
            {
                smysql = getpara.DES(smysql, "YOUR_KEY");
                spostString = string.Format("yhzh={0}&token={1}&sql={2}&encryption=1", getpara.strDbUser, getpara.stoken, smysql);
            }

            bpostData = Encoding.UTF8.GetBytes(spostString);

            webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
            bresponseData = webClient.UploadData(surl, "POST", bpostData);
            srcString = Encoding.UTF8.GetString(bresponseData);

            jsonStr = srcString;
            JO = (Newtonsoft.Json.Linq.JObject)Newtonsoft.Json.JsonConvert.DeserializeObject(jsonStr);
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
                    // KSKM holds comma-separated subject codes; each is trimmed and paired with
                    // its name, or with "" when getkmmc finds no match.
                    string sKMDM = jo2["KSKM"].ToString();
                    string[] strs = sKMDM.Split(',');
                    foreach (string s in strs)
                    {
                        sKMDM = s.Trim();
                        string sKMMC = getkmmc(sKMDM).Trim();
                        getpara.lcurkmdm.Add(sKMDM);
                        getpara.lcurkmmc.Add(sKMMC);
                    }

                }
                
            }

            // "全部" is always item 0, so school entries start at index 1. For example, a school at
            // zzdm[2] sits at combo index 3, matching the i + 1 below and the xxindex - 1 in
            // button2_Click.
            comboBox1.Items.Clear();
            comboBox1.Items.Add("全部");

            if (getpara.stydkt=="2"&&getpara.ssllx=="2")
            {
                comboBox1.Items.Add("关键字必检");
            }
            if (getpara.ssllx == "2")
            {
                label2.Text = "教学班:";
                // Teaching classes are listed distinct and sorted numerically by casting jxb to a
                // signed integer, so "10" comes after "9".
                smysql = string.Format("select distinct(jxb) from {0}.t_{1}_{2}_kmcjb  order by CAST(jxb AS SIGNED)", getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm);
                surl = string.Format("{0}/CloudMarking/webService_select.do", getpara.strServerIp);
                spostString = string.Format("yhzh={0}&token={1}&sql={2}", getpara.strDbUser, getpara.stoken, smysql);

                if (getpara.bencryption)
                {
                    smysql = getpara.DES(smysql, "YOUR_KEY");
                    spostString = string.Format("yhzh={0}&token={1}&sql={2}&encryption=1", getpara.strDbUser, getpara.stoken, smysql);
                }

                bpostData = Encoding.UTF8.GetBytes(spostString);

                webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                bresponseData = webClient.UploadData(surl, "POST", bpostData);
                srcString = Encoding.UTF8.GetString(bresponseData);

                jsonStr = srcString;
                JO = (Newtonsoft.Json.Linq.JObject)Newtonsoft.Json.JsonConvert.DeserializeObject(jsonStr);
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
                        string sjxb = jo2["jxb"].ToString();
                        comboBox1.Items.Add(sjxb);
                    }
                }
                
            }
            else
            {
                label2.Text = "学校:";
                // A user with no own school code but a non-empty district list sees the district
                // schools. Otherwise the general school list is used, and for ssllx "3" the user's
                // own school is preselected and locked.
                if (getpara.scuruserzzdm == ""&& getpara.zzdmofxq.Count > 0)
                {
                    for (int i = 0; i < getpara.zzdmofxq.Count; i++)
                    {
                        comboBox1.Items.Add(getpara.zzdmofxq[i].ToString() + "_" + getpara.zzmcofxq[i].ToString());

                    }
                    comboBox1.SelectedIndex = 0;
                }
                else {
                    for (int i = 0; i < getpara.zzdm.Count; i++)
                    {
                        comboBox1.Items.Add(getpara.zzdm[i].ToString() + "_" + getpara.zzmc[i].ToString());

                    }
                    if (getpara.scuruserzzdm != "" && getpara.ssllx == "3")
                    {
                        for (int i = 0; i < getpara.zzdm.Count; i++)
                        {
                            if (getpara.zzdm[i].ToString() == getpara.scuruserzzdm)
                            {
                                comboBox1.SelectedIndex = i + 1;
                                comboBox1.Enabled = false;
                                break;
                            }
                        }

                    }
                    else
                    {
                        comboBox1.SelectedIndex = 0;
                    }
                }
            }
            if (getpara.bxsyjy)
            {
                checkBox2.Checked = true;
            }
            else
            {
                checkBox2.Checked = false;
            }
            // Turns off cross-thread checking for every control in the process, which lets
            // FunRegKsh write grid cells from its own thread without an exception.
            Control.CheckForIllegalCrossThreadCalls = false;

        }


        private void button1_Click(object sender, EventArgs e)
        {

            getpara.SetTwainScaner();
           
        }

        /// <summary>
        /// Builds one select over the subject's score table from the search box or the combo
        /// selection, posts it, and refills dataGridView1 with one row per result. A non-empty
        /// textBox2 takes precedence over the combo. The match is tried against candidate number,
        /// registration number, name and room. bscanning stays true while the query runs and is
        /// cleared at the end.
        /// </summary>
        private void button2_Click(object sender, EventArgs e) //列出扫描信息
        {
            idrxzbz = 0;
            stxdir = string.Format("{0}\\{1}\\{2}\\{3}\\", getpara.ScanFilePath,
                    getpara.sslid, getpara.scurksdm, getpara.scurkmdm);
            bscanning = true;
            dataGridView1.Rows.Clear();
            if (textBox2.Text == "")
            {
                if (getpara.ssllx == "2")
                {
                    // For teaching-class mode, an empty choice or "全部" lists every scanned row,
                    // and the keyword entry restricts it to GJZZJBZ above '0'. Any other text is a
                    // class value, with backslashes doubled and quotes doubled so it stays one SQL
                    // literal.
                    if (comboBox1.Text == ""||comboBox1.Text == "全部")
                    {
                        smysql = string.Format("select * from {0}.t_{1}_{2}_kmcjb where smzt = '1'  ",
                           getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm);
                    }
                    else if(comboBox1.Text == "关键字必检")
                    {
                        smysql = string.Format("select * from {0}.t_{1}_{2}_kmcjb where smzt = '1' and GJZZJBZ > '0'  ",
                            getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm);
                    }
                    else
                    {
                        smysql = string.Format("select * from {0}.t_{1}_{2}_kmcjb where smzt = '1' and jxb = '{3}' ", 
                            getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, comboBox1.Text.Replace("\\", "\\\\").Replace("'", "''"));
                    }
                }
                else
                {
                    // xxindex 0 is the "全部" position, so no school filter is applied unless the
                    // district list governs, in which case rows are limited to the district's
                    // school codes.
                    if (getpara.xxindex == 0)
                    {
                        if (getpara.scuruserzzdm == "" && getpara.zzdmofxq.Count > 0)
                        {

                            smysql = string.Format("select * from {0}.t_{1}_{2}_kmcjb where smzt = '1' and zzdm in {3} ",
                               getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, FormMain2.szzdmofxq);
                        }
                        else
                        {
                            smysql = string.Format("select * from {0}.t_{1}_{2}_kmcjb where smzt = '1'  ",
                            getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm);
                        }
                       

                    }
                    else
                    {
                        // xxindex counts the leading "全部" item, hence the - 1. For example,
                        // xxindex 2 picks element 1 of whichever school list the branch below
                        // selects.
                        string szzdm = getpara.zzdm[getpara.xxindex - 1];
                        if (getpara.scuruserzzdm == "" && getpara.zzdmofxq.Count > 0)
                        {
                             szzdm = getpara.zzdmofxq[getpara.xxindex - 1];
                        }
                        else
                        {
                             szzdm = getpara.zzdm[getpara.xxindex - 1];
                        }
                        // For a single school, the join with the scan table lists rows in scan
                        // state '1' or '2' whose scan record has csbz '1'.
                        smysql = string.Format("select * from {0}.t_{1}_{2}_kmcjb  as a ,{0}.t_{1}_{2}_smb  as b where a.bmh = b.bmh and (a.smzt = '1' or a.smzt = '2') and b.csbz = '1' and a.zzdm = '{3}'  ",
                        getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, szzdm);

                    }
                    
                }
            }
            else
            {
                smysql = string.Format("select * from {0}.t_{1}_{2}_kmcjb where smzt = '1'and (ksh = '{3}' or bmh = '{3}' or xm = '{3}' or kc = '{3}') ",getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, textBox2.Text.ToString().Trim().Replace("\\", "\\\\").Replace("'", "''"));
            }
            surl = string.Format("{0}/CloudMarking/webService_select.do", getpara.strServerIp);
            spostString = string.Format("yhzh={0}&token={1}&sql={2}", getpara.strDbUser, getpara.stoken, smysql);

            if (getpara.bencryption)
            {
                smysql = getpara.DES(smysql, "YOUR_KEY");
                spostString = string.Format("yhzh={0}&token={1}&sql={2}&encryption=1", getpara.strDbUser, getpara.stoken, smysql);
            }

            bpostData = Encoding.UTF8.GetBytes(spostString);

            webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
            bresponseData = webClient.UploadData(surl, "POST", bpostData);
            srcString = Encoding.UTF8.GetString(bresponseData);

            jsonStr = srcString;
            JO = (Newtonsoft.Json.Linq.JObject)Newtonsoft.Json.JsonConvert.DeserializeObject(jsonStr);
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
                    string skh = jo2["KSH"].ToString();
                    string sxm = jo2["XM"].ToString();
                    string sbmh = jo2["BMH"].ToString();
                    string ssmzt = jo2["SMZT"].ToString();
                    string skc = jo2["KC"].ToString();
                    string szh = jo2["ZH"].ToString();
                    string sbj = jo2["BJ"].ToString();
                    string dzdabz = jo2["DZDABZ"].ToString();
                    string smyh = jo2["SMYH"].ToString();

                 
                    int k = dataGridView1.Rows.Add();
                    dataGridView1.Rows[k].Cells[0].Value = sbmh;
                    dataGridView1.Rows[k].Cells[1].Value = skh;
                    dataGridView1.Rows[k].Cells[2].Value = sxm;
                    dataGridView1.Rows[k].Cells[3].Value = skc;
                    dataGridView1.Rows[k].Cells[4].Value = szh;
                    dataGridView1.Rows[k].Cells[5].Value = sbj;
                 
                    dataGridView1.Rows[k].Cells["MC"].Value = "";
                    dataGridView1.Rows[k].Cells["sjzs"].Value = "";
                    dataGridView1.Rows[k].Cells["DZDABZ"].Value = dzdabz;
                    dataGridView1.Rows[k].Cells["smyh"].Value = smyh;
                    // SJZS is read only when the subject type is "2"; otherwise the cell stays
                    // blank.
                    if (getpara.stydkt == "2")
                    {
                        dataGridView1.Rows[k].Cells["sjzs"].Value = jo2["SJZS"].ToString();
                    }
                }
            }

                bscanning = false;
            // The first row is deselected and reselected so that selection and current cell both
            // land on row 0.
            if (dataGridView1.Rows.Count > 0)
            {
                dataGridView1.Focus();
                DataGridViewRow dgr = dataGridView1.Rows[0];
                dgr.Selected = false;
                dgr.Selected = true;
                dataGridView1.CurrentCell = dgr.Cells[0];
            }
        }

        /// <summary>
        /// Refreshes page pairing without pop-ups, then calls ErrKeyImgShow for each row whose
        /// status is neither "5" nor "9". The loop stops early, and resets issqx, as soon as issqx
        /// reads 1 after a call.
        /// </summary>
        private void refreshdgv1()
        {

            //检验是否扫描完整
            checkmpage(false);

            for (int i = 0; i < dataGridView1.RowCount; i++)
            {
                string ssbbz = dataGridView1.Rows[i].Cells["sbbz"].Value.ToString();
                if (ssbbz == "5" || ssbbz == "9")
                {

                }
                else
                {
                    ErrKeyImgShow(i);
                    if (issqx == 1)
                    {
                        issqx = 0;
                        break;
                    }
                }

            }
        }

        /// <summary>
        /// Shows only rows whose column 6 is "0" and hides all others; column 6 holds the server's
        /// scan state as loaded by initkslb.
        /// </summary>
        private void refreshdgv2()
        {
            for (int i = 0; i < dataGridView2.RowCount; i++)
            {
                if (dataGridView2.Rows[i].Cells[6].Value.ToString() == "0")
                {
                    dataGridView2.Rows[i].Visible = true;
                }
                else
                {
                    dataGridView2.Rows[i].Visible = false;
                }
            }
            dataGridView2.Refresh();




        }

        #region  select dir

        /// <summary>
        /// Lets the user pick a scan root. It persists the root to the ini file only when it
        /// differs from the current one. The image folder path is rebuilt even when the dialog is
        /// cancelled.
        /// </summary>
        private void button4_Click(object sender, EventArgs e)
        {

            FolderBrowserDialog FBD = new FolderBrowserDialog();
            if (FBD.ShowDialog() == DialogResult.OK)
            {
                textBox1.Text = FBD.SelectedPath;


            }
            if (getpara.ScanFilePath != textBox1.Text.ToString().Trim())
            {
                getpara.ScanFilePath = textBox1.Text.ToString().Trim();
                getpara.WriteIni("SCAN", "ScanFilePath", textBox1.Text.ToString().Trim());
            }
            stxdir = string.Format("{0}\\{1}\\{2}\\{3}\\", getpara.ScanFilePath,
                    getpara.sslid, getpara.scurksdm, getpara.scurkmdm);

        }
        #endregion

        /// <summary>
        /// Checks that every row of a multi-sheet subject has its pages paired and records the
        /// result in each row's ymwz cell ("1" paired, "0" not). Unpaired rows are painted yellow,
        /// and with bdiserr each one also gets a message box. It returns false on any unpaired row
        /// or on a bad row count. A one-sheet subject returns true at once and leaves ymwz
        /// untouched.
        /// </summary>
        private bool checkmpage(bool bdiserr)
        {
            bool bret = true;

            if (getpara.icurkmsheetcnt == 1)
            {
                return true;
            }
            for (int j = 0; j < dataGridView1.RowCount; j++)
            {
                dataGridView1.Rows[j].Cells["ymwz"].Value = "0";

            }

            // When the sheet count exceeds the key count, rows must come in groups of the sheet
            // count, and each odd row inherits the number recognised on the row before it. For
            // example, with 6 rows rows 1, 3 and 5 copy from rows 0, 2 and 4.
            if (getpara.icurkmkeycnt < getpara.icurkmsheetcnt)
            {
                if (dataGridView1.RowCount % getpara.icurkmsheetcnt != 0)
                {
                    if (bdiserr)
                    {
                        MessageBox.Show("扫描张数不是2的倍数");
                    }
                    bret = false;
                    return bret;
                }
                for (int i = 0; i < dataGridView1.RowCount; i++)
                {

                    if (i % 2 != 0)
                    {
                        dataGridView1.Rows[i].Cells["sbksh"].Value = dataGridView1.Rows[i - 1].Cells["sbksh"].Value.ToString();
                    }
                }
            }
            

                for (int i = 0; i < dataGridView1.RowCount; i++)
                {
                    if (getpara.icurkmsheetcnt == 2)
                    {
                        for (int j = 0; j < dataGridView1.RowCount; j++)
                        {
                            if (j != i)
                            {
                                if (dataGridView1.Rows[j].Cells["ymwz"].Value.ToString() == "1")
                                {
                                    continue;
                                }

                                // Row i, showing pages "1,2," with status "9" or "8", is paired
                                // with the first unpaired row j that has the same recognised
                                // number and pages "3,4,". Both are marked paired. j's two images
                                // are then copied over i's file names with _1 changed to _3 and _2
                                // changed to _4, overwriting existing files. For example, a row-i
                                // image named x_1.jpg receives j's first image as x_3.jpg.
                                if (dataGridView1.Rows[i].Cells["sbbz"].Value.ToString() == "9" || dataGridView1.Rows[i].Cells["sbbz"].Value.ToString() == "8")
                                {
                                    if (dataGridView1.Rows[i].Cells["pagenum"].Value.ToString() == "1,2," &&
                                        dataGridView1.Rows[i].Cells["sbksh"].Value.ToString() == dataGridView1.Rows[j].Cells["sbksh"].Value.ToString() &&
                                        dataGridView1.Rows[j].Cells["pagenum"].Value.ToString() == "3,4,")
                                    {
                                        dataGridView1.Rows[i].Cells["ymwz"].Value = "1";
                                        dataGridView1.Rows[j].Cells["ymwz"].Value = "1";

                                        string sjpgname1 = dataGridView1.Rows[j].Cells[1].Value.ToString();
                                        string sjpgname2 = dataGridView1.Rows[j].Cells[2].Value.ToString();
                                        string sjpgname3 = dataGridView1.Rows[i].Cells[1].Value.ToString().Replace("_1.jpg", "_3.jpg");
                                        string sjpgname4 = dataGridView1.Rows[i].Cells[2].Value.ToString().Replace("_2.jpg", "_4.jpg");

                                        File.Copy(sjpgname1, sjpgname3, true);
                                        File.Copy(sjpgname2, sjpgname4, true);
                                        break;

                                    }
                                }
                            }
                        }
                    }
                }
            

            // The result is recomputed from scratch here, so the early false of the row-count
            // check is the only other way to return false.
            bret = true;
            for (int i = 0; i < dataGridView1.RowCount; i++)
            {
                if (dataGridView1.Rows[i].Cells["ymwz"].Value.ToString() == "0")
                {
                    dataGridView1.Rows[i].DefaultCellStyle.BackColor = Color.Yellow;
                    string ssh = string.Format("第{0}行扫描不完整", i + 1);
                    if (bdiserr)
                    {
                        MessageBox.Show(ssh);
                    }
                    bret = false;

                }
            }

            return bret;
        }

        #region txjc
        /// <summary>
        /// Submits the scanned rows. It first checks the dongle when required. With candidate
        /// recognition on, it demands that every row have status "9" or "8", that checkmpage
        /// succeed, and that the user confirm any unscanned entries left in dataGridView2. It then
        /// writes a .list file of image paths under the data folder and posts the collected
        /// insert/update statements in one request. Both grids and dgvwj are cleared on success.
        /// </summary>
        private void button3_Click(object sender, EventArgs e)
        {

            if (getpara.bcheckdog && getpara.CheckDog_et199() != 1)
            {
                MessageBox.Show("加密狗检测错误，请确定计算机是否插入正确的软件加密狗！");
                return;
            }

            if (dataGridView1.Rows.Count == 0)
            {
                return;
            }

            if (getpara.bsbksh)
            {
                for (int i = 0; i < dataGridView1.RowCount; i++)
                {
                    string SBBZ = dataGridView1.Rows[i].Cells["sbbz"].Value.ToString();
                    if ((SBBZ != "9")&& (SBBZ != "8"))
                    {
                            MessageBox.Show("请处理完毕扫描表中的异常再提交！");
                            return;
                    }
                }
                bool bflag = checkmpage(true);

                if (!bflag)
                {
                    return;
                }
                int inum = 0;
                // Counts list entries whose column 6 is not "1" and asks for confirmation before
                // treating them as missing.
                for (int i = 0; i < dataGridView2.RowCount; i++)
                {
                    if (dataGridView2.Rows[i].Cells[6].Value.ToString() != "1")
                    {
                        inum++;
                    }
                }
                if (inum > 0)
                {
                    string sss = string.Format("未扫描列表中有{0}条记录未扫描，确定缺扫并提交吗？", inum);
                    DialogResult Mymessage = MessageBox.Show(this, sss, "提示",
                        MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
                    if (Mymessage != DialogResult.Yes)
                    {
                        return;
                    }
                    
                   
                }

                
            }

            string szs = "";
            List<string> ls = new List<string>();
            ls.Clear();
            string[] ips = getpara.getIPAddress().Split('.');
            string s2;
            // The timestamp loses its dashes and the century, leaving 12 digits in yyMMddHHmmss
            // order; the trailing space in the format falls outside Substring(2, 12).
            s2 = DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss ").Replace("-", "").Substring(2, 12);
            string sfilename = string.Format("{0}_{1}_{2}_{3}", getpara.sslid, getpara.scurksdm,
                getpara.scurkmdm, s2);


            // An existing file of the same name is deleted first; the FileStream is then opened
            // with FileMode.Create.
            string filename = Application.StartupPath +"\\data\\"+ sfilename + ".list";
            if (File.Exists(filename))
            {
                File.Delete(filename);
            }
            try
            {
                FileStream fs2 = new FileStream(filename, FileMode.Create);
                StreamWriter fs2Writer = new StreamWriter(fs2, System.Text.Encoding.Default);
                int ij, itmp;
                string spagenum, ssbbz;
                string ss;
                string ssj1, ssj2, sbsbksh;
                string ssj3 = "", ssj4 = "";
                for (ij = 0; ij < dataGridView1.Rows.Count; ij++)
                {
                    spagenum = dataGridView1.Rows[ij].Cells["pagenum"].Value.ToString();
                    ssbbz = dataGridView1.Rows[ij].Cells["sbbz"].Value.ToString();
                    string sdybz = "";
                    if(ssbbz == "9")
                    {
                        sdybz = "1";
                    }else
                    {
                        sdybz = "0";
                    }
                    // Only rows showing pages "1,2," are written. Rows with "3,4," are skipped
                    // because checkmpage has already copied their images onto this row's _3/_4
                    // names.
                    if (spagenum == "1,2,")
                    {
                        sfilename = dataGridView1.Rows[ij].Cells[0].Value.ToString();

                        ssj1 = dataGridView1.Rows[ij].Cells[1].Value.ToString();
                        ssj2 = dataGridView1.Rows[ij].Cells[2].Value.ToString();
                        ssj3 = "";
                        ssj4 = "";
                        // Each .list line is "sslid exam subject imagepath"; a two-sheet subject
                        // adds two more lines for the derived _3 and _4 paths.
                        ss = string.Format("{0} {1} {2} {3}", getpara.sslid, getpara.scurksdm, getpara.scurkmdm, ssj1);
                        fs2Writer.WriteLine(ss);
                        ss = string.Format("{0} {1} {2} {3}", getpara.sslid, getpara.scurksdm, getpara.scurkmdm, ssj2);
                        fs2Writer.WriteLine(ss);
                        sbsbksh = dataGridView1.Rows[ij].Cells["sbksh"].Value.ToString();
                        string sxszjbz = dataGridView1.Rows[ij].Cells["gjzzjbz"].Value.ToString();
                      
                        if (getpara.icurkmsheetcnt == 2)
                        {
                            ssj3 = ssj1.Replace("_1.jpg", "_3.jpg");
                            ssj4 = ssj2.Replace("_2.jpg", "_4.jpg");

                            ss = string.Format("{0} {1} {2} {3}", getpara.sslid, getpara.scurksdm, getpara.scurkmdm, ssj3);
                            fs2Writer.WriteLine(ss);
                            ss = string.Format("{0} {1} {2} {3}", getpara.sslid, getpara.scurksdm, getpara.scurkmdm, ssj4);
                            fs2Writer.WriteLine(ss);
                            
                        }
                        // Backslashes are doubled for the SQL literals only after the .list lines
                        // are written, so the file keeps single backslashes. For two sheets the
                        // _3/_4 names are then derived again from the escaped paths.
                        ssj1 = ssj1.Replace("\\", "\\\\");
                        ssj2 = ssj2.Replace("\\", "\\\\");
                        if(getpara.icurkmsheetcnt == 2)
                        {
                            ssj3 = ssj1.Replace("_1.jpg", "_3.jpg");
                            ssj4 = ssj2.Replace("_2.jpg", "_4.jpg");
                        }
                        // With candidate recognition on, the scan table gets a row carrying the
                        // recognised number and a print flag ("1" only for status "9"). For status
                        // "9" the score table row matching that number is also moved to scan state
                        // '2'. Without recognition only the page paths and operator are inserted.
                        if (getpara.bsbksh)
                        {
                            if (getpara.icurkmsheetcnt == 2)
                            {

                                szs = string.Format("insert {0}.t_{1}_{2}_smb (bmh,page_1,page_2,page_3,page_4,smyh,sbksh,dybz) values ('{3}','{4}','{5}','{8}','{9}','{6}','{7}','{10}')", getpara.strDatabase,
                               getpara.scurksdm, getpara.scurkmdm, sfilename, ssj1, ssj2, getpara.strDbUser, sbsbksh, ssj3, ssj4, sdybz);
                            }else if (getpara.icurkmsheetcnt == 1)
                            {
                                szs = string.Format("insert {0}.t_{1}_{2}_smb (bmh,page_1,page_2,smyh,sbksh,dybz) values ('{3}','{4}','{5}','{6}','{7}','{8}')", getpara.strDatabase,
                              getpara.scurksdm, getpara.scurkmdm, sfilename, ssj1, ssj2, getpara.strDbUser, sbsbksh, sdybz);
                            }
                            ls.Add(szs);
                            if (ssbbz == "9")
                            {
                                szs = string.Format("update {0}.t_{1}_{2}_kmcjb set bmh = '{3}',smyh = '{4}',gjzzjbz = '{5}',smzt = '2' where ksh = '{6}'", getpara.strDatabase,
                              getpara.scurksdm, getpara.scurkmdm, sfilename, getpara.strDbUser, sxszjbz,sbsbksh);
                                ls.Add(szs);
                            }
                        }
                        else
                        {
                            szs = string.Format("insert {0}.t_{1}_{2}_smb (bmh,page_1,page_2,smyh) values ('{3}','{4}','{5}','{6}')", getpara.strDatabase,
                                 getpara.scurksdm, getpara.scurkmdm, sfilename, ssj1, ssj2, getpara.strDbUser);
                            ls.Add(szs);
                        }
                        
                    }
                }
                fs2Writer.Flush();
                fs2Writer.Close();
                fs2.Close();
              
                // Polls bjs every 100 ms on the UI thread and continues only once it reads false.
                while (bjs)
                {
                    System.Threading.Thread.Sleep(100);
                }
                // A missing .list file is reported, but the statements are still submitted.
                if (!File.Exists(filename))
                {
                    MessageBox.Show("[" + filename + "]写文件失败，请检查是否以管理员身份运行程序，是否具有文件的读写权限！");
                }
                bclring = true;


                smysql = "";
                // Statements are joined with "@#$#@" after each one, including the last, and sent
                // in one POST to the updates endpoint.
                for (itmp = 0; itmp < ls.Count; itmp++)
                {
                    smysql = smysql + ls[itmp] + "@#$#@";
                }
                
                surl = string.Format("{0}/CloudMarking/webService_updates.do", getpara.strServerIp);
                spostString = string.Format("yhzh={0}&token={1}&sql={2}", getpara.strDbUser, getpara.stoken, smysql);

                if (getpara.bencryption)
                {
                    smysql = getpara.DES(smysql, "YOUR_KEY");
                    spostString = string.Format("yhzh={0}&token={1}&sql={2}&encryption=1", getpara.strDbUser, getpara.stoken, smysql);
                }

                bpostData = Encoding.UTF8.GetBytes(spostString);

                webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                bresponseData = webClient.UploadData(surl, "POST", bpostData);
                srcString = Encoding.UTF8.GetString(bresponseData);

                jsonStr = srcString;
                JO = (Newtonsoft.Json.Linq.JObject)Newtonsoft.Json.JsonConvert.DeserializeObject(jsonStr);
                resultarr = (Newtonsoft.Json.Linq.JArray)JO["result"];
                sres = (string)JO["res"];
                smsg = (string)JO["msg"];
                // On refusal the grids are kept so the user can retry, and bclring is reset before
                // returning.
                if (sres != "True")
                {
                    MessageBox.Show(smsg);
                    bclring = false;
                    return;
                }





                dataGridView1.Rows.Clear();

                dataGridView2.Rows.Clear();
                dgvwj.Rows.Clear();


            }
            catch (Exception ex)
            {
                MessageBox.Show("提交失败！" + ex.Message);
            }
            bclring = false;
        }
        #endregion


        /// <summary>
        /// Empties both grids, with bclring held true while the rows are removed.
        /// </summary>
        private void button5_Click(object sender, EventArgs e)
        {
            bclring = true;


            dataGridView1.Rows.Clear();

            dataGridView2.Rows.Clear();
            bclring = false;

        }

        /// <summary>
        /// Hands the transfer to Formsjsb's static method and returns its result unchanged.
        /// </summary>
        private int downloadfile(string sfilename, string dfilename)
        {
            return Formsjsb.downloadfile(sfilename, dfilename);
        }

        private string getzzmc(string szzdm)
        {
            return Formsjsb.getzzmc(szzdm);
        }

        /// <summary>
        /// kmdm and kmmc are parallel lists, so the name is the one at the code's position; an
        /// unknown code gives "".
        /// </summary>
        private string getkmmc(string skmdm)
        {
            int i = getpara.kmdm.IndexOf(skmdm);
            return i < 0 ? "" : getpara.kmmc[i];
        }

        /// <summary>
        /// Passes the statements unchanged to runupdatesqls.
        /// </summary>
        private void updateres(List<string> strSqls)
        {
            runupdatesqls(strSqls);
        }

        /// <summary>
        /// Posts a select through the shared request fields and returns its "result" array. On a
        /// refusal it shows the message and returns an empty array, so callers that loop over the
        /// result simply do nothing.
        /// </summary>
        private Newtonsoft.Json.Linq.JArray selectrows(string ssql)
        {
            smysql = ssql;
            surl = string.Format("{0}/CloudMarking/webService_select.do", getpara.strServerIp);
            spostString = string.Format("yhzh={0}&token={1}&sql={2}", getpara.strDbUser, getpara.stoken, smysql);
            bpostData = Encoding.UTF8.GetBytes(spostString);
            webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
            bresponseData = webClient.UploadData(surl, "POST", bpostData);
            JO = (Newtonsoft.Json.Linq.JObject)Newtonsoft.Json.JsonConvert.DeserializeObject(Encoding.UTF8.GetString(bresponseData));
            resultarr = (Newtonsoft.Json.Linq.JArray)JO["result"];
            sres = (string)JO["res"];
            smsg = (string)JO["msg"];
            if (sres != "True")
            {
                MessageBox.Show(smsg);
                return new Newtonsoft.Json.Linq.JArray();
            }
            return resultarr;
        }

        //科目每个考生的图像数
        private int gettxsl(string skm)
        {
            int itxsl = 0;
            // If several rows match, the last one's TXSL wins; with no rows the count stays 0.
            foreach (Newtonsoft.Json.Linq.JToken jo in selectrows(string.Format("select TXSL from {0}.t_{1}_gsdyxxb where KMDM = '{2}'", getpara.strDatabase, getpara.scurksdm, sqlesc(skm))))
            {
                itxsl = Convert.ToInt32(jo["TXSL"].ToString());
            }
            return itxsl;
        }

        //图像显示区
        private void CreateZtPictureBox()
        {
            CreateZtPictureBox2(getpara.icurtxsl);
        }

        /// <summary>
        /// Rebuilds panel1 only when the requested count differs from the boxes already present.
        /// Each rebuild creates itxsl bordered 400x560 boxes in zoom mode; a count of 0 leaves the
        /// panel empty.
        /// </summary>
        private void CreateZtPictureBox2(int itxsl)
        {
            if (lpicbox.Count == itxsl) return;
            panel1.Controls.Clear();
            lpicbox.Clear();
            for (int i = 0; i < itxsl; i++)
            {
                PictureBox pb = new PictureBox();
                pb.BorderStyle = BorderStyle.FixedSingle;
                pb.SizeMode = PictureBoxSizeMode.Zoom;
                pb.Size = new Size(400, 560);
                panel1.Controls.Add(pb);
                lpicbox.Add(pb);
            }
        }

        private void ShowImgToPicbox(string sfile, int index)
        {
            // index is 1-based; values outside 1..lpicbox.Count are ignored without error.
            if (index < 1 || index > lpicbox.Count) return;
            using (FileStream fs = new FileStream(sfile, FileMode.Open, FileAccess.Read))
            {
                // The file is read fully into a MemoryStream so that the file handle closes when
                // the using block ends. The memory stream stays undisposed because
                // Image.FromStream needs its stream for the image's lifetime.
                lpicbox[index - 1].Image = Image.FromStream(new MemoryStream(new BinaryReader(fs).ReadBytes((int)fs.Length)));
            }
        }

        //加载考生名单：考生号所在考场
        private void initkslb(string sksh)
        {
            // Appends to dataGridView2 every candidate in the same room as the given number,
            // without clearing rows already listed.
            string ssql = string.Format("select KSH,XM,KC,ZH,ZZDM,BJ,SMZT from {0}.t_{1}_{2}_kmcjb where kc = (select kc from {0}.t_{1}_{2}_kmcjb where ksh = '{3}')", getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, sqlesc(sksh));
            foreach (Newtonsoft.Json.Linq.JToken o in selectrows(ssql))
            {
                int n = dataGridView2.Rows.Add();
                dataGridView2.Rows[n].Cells[0].Value = o["KSH"].ToString();
                dataGridView2.Rows[n].Cells[1].Value = o["XM"].ToString();
                dataGridView2.Rows[n].Cells[2].Value = o["KC"].ToString();
                dataGridView2.Rows[n].Cells[3].Value = o["ZH"].ToString();
                dataGridView2.Rows[n].Cells[4].Value = getzzmc(o["ZZDM"].ToString());
                dataGridView2.Rows[n].Cells[5].Value = o["BJ"].ToString();
                // Columns 6 and 7 both start as the server's scan state. Column 6 keeps it, while
                // column 7 is later set to "9" by findkshinkslb to mark a candidate already
                // matched.
                dataGridView2.Rows[n].Cells[6].Value = o["SMZT"].ToString();
                dataGridView2.Rows[n].Cells[7].Value = o["SMZT"].ToString();
            }
        }

        //在考生名单中查找识别的考生号
        private void findkshinkslb(int irowindex)
        {
            // Sets row irowindex's status from a search of dataGridView2 for its recognised
            // number. "4" means not found. "2" means the entry was already claimed by an earlier
            // row. "3" means the entry's server scan state is not "0". "9" means a first match,
            // which also claims the entry. For example, two sheets recognised as the same number
            // get "9" and then "2".
            string sbksh = dataGridView1.Rows[irowindex].Cells["sbksh"].Value.ToString();
            dataGridView1.Rows[irowindex].Cells["sbbz"].Value = "4";
            for (int i = 0; i < dataGridView2.RowCount; i++)
            {
                if (dataGridView2.Rows[i].Cells[0].Value.ToString() != sbksh) continue;
                dataGridView1.Rows[irowindex].Cells["xm"].Value = dataGridView2.Rows[i].Cells[1].Value.ToString();
                if (dataGridView2.Rows[i].Cells[7].Value.ToString() == "9")
                    dataGridView1.Rows[irowindex].Cells["sbbz"].Value = "2";
                else if (dataGridView2.Rows[i].Cells[6].Value.ToString() != "0")
                    dataGridView1.Rows[irowindex].Cells["sbbz"].Value = "3";
                else
                {
                    dataGridView1.Rows[irowindex].Cells["sbbz"].Value = "9";
                    dataGridView2.Rows[i].Cells[7].Value = "9";
                }
                break;
            }
        }

        //识别考生号子线程
        private void FunRegKsh()
        {
            // Runs until the queue is empty and bscanning is false; while scanning with an empty
            // queue it sleeps 100 ms between checks.
            while (true)
            {
                if (listindex.Count > 0)
                {
                    int i = Convert.ToInt32(listindex[0]);
                    try
                    {
                        // The two image paths in cells 1 and 2 are recognised together; a negative
                        // result skips the block loop because pn is forced to 0.
                        int retVal = LoadDll.RegFullFile(dataGridView1.Rows[i].Cells[1].Value.ToString(), dataGridView1.Rows[i].Cells[2].Value.ToString(), 150, 3);
                        string sksh = "";
                        int pn = retVal < 0 ? 0 : LoadDll.GetPageNumberByPageId((byte)LoadDll.GetRegTable('A'));
                        byte btype = 0;
                        StringBuilder outfield = new StringBuilder();
                        int id, iu = 0;
                        // Walks the page's blocks from index 0 until the next id is not positive.
                        // Only blocks of type 3 used as type 3 contribute one character each: "."
                        // becomes a space, and longer results keep their first character. For
                        // example, results "1", "2", ".", "45" give "12 4".
                        while (pn > 0 && (id = LoadDll.GetNextBlockId(iu++, (byte)pn, ref btype)) > 0)
                        {
                            if (btype == 3 && LoadDll.GetUsedByOmrinfoId(id) == 3)
                            {
                                outfield.Clear();
                                LoadDll.GetRegResult(outfield, new StringBuilder(id.ToString()));
                                string s = outfield.ToString().Trim();
                                sksh += s == "." ? " " : (s.Length > 1 ? s.Substring(0, 1) : s);
                            }
                        }
                        // A failed recognition or an all-blank result marks the row "5" with an
                        // unreadable-image message. Otherwise the row gets the prefixed number,
                        // pages "1,2,", status "1", and, when a candidate list is loaded, a lookup
                        // that may raise the status.
                        if (retVal < 0 || sksh.Trim() == "")
                        {
                            dataGridView1.Rows[i].Cells["sbbz"].Value = "5";
                            dataGridView1.Rows[i].Cells["sbksh"].Value = "扫描图像无法识别";
                        }
                        else
                        {
                            dataGridView1.Rows[i].Cells["sbksh"].Value = getpara.skhqz + sksh.Trim();
                            dataGridView1.Rows[i].Cells["pagenum"].Value = "1,2,";
                            dataGridView1.Rows[i].Cells["sbbz"].Value = "1";
                            if (dataGridView2.RowCount > 0)
                                findkshinkslb(i);
                        }
                    }
                    catch (Exception)
                    {
                        // Any exception during recognition marks the row "5".
                        dataGridView1.Rows[i].Cells["sbbz"].Value = "5";
                    }
                    // The index is removed even after a failure, so one bad row cannot stall the
                    // queue.
                    listindex.RemoveAt(0);
                }
                else if (bscanning == false)
                {
                    break;
                }
                else
                {
                    System.Threading.Thread.Sleep(100);
                }
            }
            _ThreadFunRegKsh = null;
        }
    }
}

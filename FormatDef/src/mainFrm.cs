/*
 * Main window of a format-definition tool. For one subject it builds a tree of sheets with an A
 * and a B side, loads a sample image for each side into a docked picture form, and registers the
 * subject, the page and the image with the LoadDll native layer. Static helpers post form-encoded
 * requests to a server through one shared WebClient and read JSON replies with "res", "msg" and
 * "result" fields. Those helpers share static scratch fields that every call overwrites. openimg
 * depends on Subid being set first and on treeView1.SelectedNode being a side node under a sheet
 * node.
 */
using System;
using System.Collections.Generic;
using System.Collections;      //加入IList和ArrayList使用
using System.Threading;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.Net.Sockets;
using System.Xml;
using System.IO;

using System.Runtime.InteropServices;
using WeifenLuo.WinFormsUI.Docking;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Drawing.Printing;
using HTTPScan;


namespace FormatDef
{
    public partial class mainFrm : Form
    {
        public const int DEF_SUB = 1;
        public const int DEF_PAGE = 2;
        public const int DEF_OMR_INFO = 3;
        public const int DEF_OMR_POINT = 4;
        public const int DEF_TXT = 5;
        public const int DEF_CODE = 6;
        public const int DEF_CODE8 = 7;
        public const int DEF_IMG = 8;
        public const int DEF_SYN = 9;
        public const int DEF_OCR = 10;

        public const int USED_QK = 1;
        public const int USED_WJ = 2;
        public const int USED_KEY = 3;
        public const int USED_OMR = 4;
        public const int USED_ZH = 5;
        public const int USED_XZT = 6;
        public const int USED_KM = 7;
        public const int USED_SJLX = 8;


        private BasePicFrm BaseFrm;
        public PreDefine PreDefineFrm = new PreDefine();

        /// <summary>
        /// Pageid is set by openimg from LoadDll.AddPage. Subid is set by LoadDll.AddSub in the
        /// new-format handler, and openimg passes Subid to AddPage, so the subject must be added
        /// before any page.
        /// </summary>
        public static byte Pageid;
        public static byte Subid;
        /// <summary>
        /// Maps tree node names to their picture forms and page ids. openimg scans all 10240 slots
        /// by nodename to find a form already opened for a node.
        /// </summary>
        public static NodeToFrm[] NTF = new NodeToFrm[10240];
        /// <summary>
        /// Six image buffers, each tagged with a pageid. When a page's image is replaced, openimg
        /// reconverts the new JPEG into every buffer whose pageid matches.
        /// </summary>
        public static BmpBuffManage[] BmpBuffM = new BmpBuffManage[6];
        public static SelManage[] SelManage = new SelManage[1024];
        public static TreeNode LastClickNode = null;
        //文档窗格当前的页面(Mono 下 DockPanel 不跟踪焦点, ActiveDocument 要到下次布局才更新)
        public new Form ActiveMdiChild { get { return dockPanel1.ActiveDocumentPane == null ? null : dockPanel1.ActiveDocumentPane.ActiveContent as Form; } }

        /// <summary>
        /// Scratch state shared by all request methods. After any call these fields hold that
        /// call's URL, post body, raw reply and parsed fields.
        /// </summary>
        public static string surl, spostString, srcString, jsonStr, sres, smsg, smysql;
        /// <summary>
        /// One client serves every request method, and each call adds a Content-Type header to it
        /// before posting.
        /// </summary>
        public static System.Net.WebClient webClient = new System.Net.WebClient();
        public static List<string> kgt_sel = new List<string>();
        public static List<string> kgt_xmlsqls = new List<string>();
        public static List<string> zgt_xmlsqls = new List<string>();
        public static List<string> jsq_xmlsqls = new List<string>();
        public static string somrzbxx = "", skgtxtwz = "", skgtxx = "", ssjlx = "";
        public static int iOmrScorecnt = 0, iab = 1, ysqftsl = 0, ikgtsl1 = 0;
        public static double dmff = 0, dbcc = 0;
        private int itxsl = 0, itxzs = 0, psiomrcnt = 0;
        private string sDKGTXTWZ = "", sDKGTXX = "", sDTKEWM = "";

        [StructLayout(LayoutKind.Sequential)]
        public struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            [MarshalAs(UnmanagedType.LPStr)]
            public string lpData;
        }
         
        internal System.Windows.Forms.Label OmrBtn;
        
        /////////////
        // Create the DragComponent.
        DragComponent DragCtl = new DragComponent();
        private int ipkgtsl2 = 0;//获取一包多卷  参数
        private bool bbd = false;
     
       [DllImport("User32.dll", EntryPoint = "FindWindow")]
       private static extern int FindWindow(string lpClassName, string lpWindowName);
       private List<string> filepaths=new List<string>();
       [DllImport("User32.dll", EntryPoint = "SendMessage")]
       private static extern int SendMessage
           (
               int hWnd,     // handle to destination window 
               int Msg,     // message 
               int wParam,  // first message parameter 
              ref  mainFrm.COPYDATASTRUCT lParam // second message parameter 
           );

       /// <summary>
       /// Win32 message number that carries a COPYDATASTRUCT through SendMessage. lpData is
       /// marshaled as an ANSI null-terminated string, with cbData as its size.
       /// </summary>
       private const int WM_COPYDATA = 0x4A;
       public static byte[] bpostData=null;
       public static byte[] bresponseData = null;
       public static JObject JO;
       public static JArray resultarr;

       private int iwait=0;

       NetworkStream _nws = null;
       Thread _receiveThread;
       byte[] _cmdBuff = new byte[1024];

       int _maxPacket = 2048;

       int len = 0;
       byte[] buffer;

       private bool bsave = false;
       private int istbh = 0;  //判断底版图并保存
       private byte txtoutid = 0;

       private XmlDocument doc;

       private int ireadflag = 0;     //判断打开文件是否为XML
       private int iregflag = 0;      //判断当前版本号，大于1521发布的图像格式识别程序，可不用判断试卷类型字段
       private int itxqyh = 0;   //判断当图像格式有题信息时，是否进入自动排序功能（QDTextBox文件夹下txtbool.xml需添加qstype:0置为1即可）
	   private string curbmh = "";
       private string curfilename = "";
	   private string examtype = "";
       /// <summary>
       /// The GlobalX calls fill the static tables (NTF, BmpBuffM, SelManage) that openimg and the
       /// tree handlers read. Every DataFormat slot is then blanked so that none is left null.
       /// </summary>
       public mainFrm()
        {
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            // Initialize GlobalVariable

            GlobalX.InitNTF();
            GlobalX.InitBmpBuffM();
            GlobalX.InitSelManage();
            GlobalX.InitManageBtn();
            gvar.skmewm = "";
            for (int i = 0; i < OmrDef.DataFormat.Length; i++)
            {
                OmrDef.DataFormat[i] = "";
            }
        }
        /// <summary>
        /// Posts the session id, exam and subject codes, the access key pair and a fixed 600 to the
        /// token endpoint. A reply whose "res" is not "True" shows "msg" and returns "". Any
        /// exception is swallowed, so stoken stays "" unless the reply was parsed.
        /// </summary>
        private string getFSToken()
        {
            string stoken = "";
            try
            {
                surl = string.Format(@"{0}/CloudMarking/webService_getFSToken.do", getpara.strServerIp);
                spostString = string.Format(@"Slid={0}&Ksdm={1}&Kmdm={2}&accessKey={3}&Secret={4}&Sqsc={5}", getpara.sslid, getpara.scurksdm, getpara.scurkmdm, aloss.accessKeyId, aloss.accessKeySecretm, 600);
                bpostData = Encoding.UTF8.GetBytes(spostString);
                webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                bresponseData = webClient.UploadData(surl, "POST", bpostData);
                srcString = Encoding.UTF8.GetString(bresponseData);
                jsonStr = srcString;
                JO = JsonConvert.DeserializeObject(jsonStr) as JObject;
                resultarr = (JArray)JO["result"];
                sres = (string)JO["res"];
                smsg = (string)JO["msg"];
                stoken = (string)JO["token"];
                if (sres != "True")
                {
                    MessageBox.Show(smsg);
                    return "";
                }
            }
            catch
            {
            }
            return stoken;
        }
        /// <summary>
        /// Has no exception handling, so network and JSON errors reach the caller. It returns 0
        /// when "res" is "True", and otherwise -1 after showing "msg".
        /// </summary>
        public static int sendJxxxForYdb()
        {

            surl = string.Format(@"{0}/CloudMarking/webService_sendJxxxForYdb.do",getpara.strServerIp);
            spostString = string.Format(@"yhzh={0}&token={1}&ksdm={2}&kmdm={3}", getpara.strDbUser, getpara.stoken, getpara.scurksdm, getpara.scurkmdm);
            bpostData = Encoding.UTF8.GetBytes(spostString);
            webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
            bresponseData = webClient.UploadData(surl, "POST", bpostData);
            srcString = Encoding.UTF8.GetString(bresponseData);
            jsonStr = srcString;
            JO = JsonConvert.DeserializeObject(jsonStr) as JObject;
            resultarr = (JArray)JO["result"];
            sres = (string)JO["res"];
            smsg = (string)JO["msg"];
            if (sres != "True")
            {
                MessageBox.Show(smsg);
                return -1;
            }
            return 0;
        }
        /// <summary>
        /// An empty list returns 0 without contacting the server. Exceptions are not caught, and a
        /// reply whose "res" is not "True" returns -1 without any message.
        /// </summary>
        public static int runsqls(List<string> strSqls)
        {
            if(strSqls.Count == 0) return 0;
            smysql = "";
            for (int i = 0; i < strSqls.Count; i++)
            {
                          // Each statement is followed by the separator, including the last one.
                          // For example, ["a","b"] becomes "a@#$#@b@#$#@".
                          smysql += strSqls[i].ToString() + "@#$#@";
            }
            surl = string.Format(@"{0}/CloudMarking/webService_updates.do",getpara.strServerIp);
            // The whole joined batch is encrypted with getpara.DES before posting, and the post
            // carries encryption=1.
            smysql = getpara.DES(smysql,"<DESKEY>");
            spostString = string.Format(@"yhzh={0}&token={1}&sql={2}&encryption=1", getpara.strDbUser, getpara.stoken, smysql);
            bpostData = Encoding.UTF8.GetBytes(spostString);
            webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
            bresponseData = webClient.UploadData(surl, "POST", bpostData);
            srcString = Encoding.UTF8.GetString(bresponseData);
            jsonStr = srcString;
            JO = JsonConvert.DeserializeObject(jsonStr) as JObject;
            resultarr = (JArray)JO["result"];
            sres = (string)JO["res"];
            smsg = (string)JO["msg"];
            if (sres != "True")
            {
                return -1;
            }
            return 0;
        }
		/// <summary>
		/// Same batching and encryption as runsqls, but it also posts slid, ksdm and kmdm to a
		/// different endpoint and catches its own failures.
		/// </summary>
		public static int runsqlsforgsdy(List<string> strSqls)
        {
            if(strSqls.Count == 0) return 0;
            smysql = "";
            for (int i = 0; i < strSqls.Count; i++)
            {
                smysql += strSqls[i].ToString() + "@#$#@";
            }
            surl = string.Format(@"{0}/CloudMarking/webService_updatesForFastServerGsdy.do",getpara.strServerIp);
            smysql = getpara.DES(smysql,"<DESKEY>");
            spostString = string.Format(@"yhzh={0}&token={1}&sql={2}&slid={3}&ksdm={4}&kmdm={5}&encryption=1", getpara.strDbUser, getpara.stoken, smysql,getpara.sslid,getpara.scurksdm,getpara.scurkmdm);
            try
            {
                bpostData = Encoding.UTF8.GetBytes(spostString);
                webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                bresponseData = webClient.UploadData(surl, "POST", bpostData);
                srcString = Encoding.UTF8.GetString(bresponseData);
                jsonStr = srcString;
                JO = JsonConvert.DeserializeObject(jsonStr) as JObject;
                resultarr = (JArray)JO["result"];
                sres = (string)JO["res"];
                smsg = (string)JO["msg"];
                if (sres != "True")
                {
                    // The endpoint name is appended so the message shows which request failed.
                    MessageBox.Show(smsg + "webService_updatesForFastServerGsdy.do");
                    return -1;
                }
            }
            catch
            {
                // -2 marks a transport or parsing failure, which keeps it apart from -1, a reply
                // the server marked as failed.
                return -2;
            }
            return 0;
        }
        /// <summary>
        /// Places the window at the origin of the primary screen and sizes it to that screen's
        /// working area.
        /// </summary>
        private void mainFrm_Load(object sender, EventArgs e)
        {
            this.Left = 0;
            this.Top = 0;
            Rectangle ra =  System.Windows.Forms.Screen.PrimaryScreen.WorkingArea;
            int iw = ra.Width;
            int ih =  System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height;
            this.Width = iw;
            this.Height = ih;

            // Style the buttons
            button2.FlatStyle = FlatStyle.Flat;
            button2.FlatAppearance.BorderSize = 0;
            button3.FlatStyle = FlatStyle.Flat;
            button3.FlatAppearance.BorderSize =  0;

                getpara.btime1 = true;

            // Find with true also searches dropdown items. The save-for-all-subjects entry is
            // shown only when sqyyhms is "2".
            ToolStripItem[] items = menuStrip1.Items.Find("保存为所有科目ToolStripMenuItem", true);
            if (items.Length > 0)
            {
                items[0].Visible = getpara.sqyyhms == "2";
            }
        }

        #region 新建打开保存图像格式
        // New Format
        private void 新建格式文件NToolStripMenuItem_Click(object sender, EventArgs e)
        {
            newFormat nf = new newFormat(this);
            // With no session id the newFormat dialog takes over. Otherwise the format is built at
            // once from the current subject, at 150 dpi.
            if (getpara.sslid == "")
            {            
                nf.ShowDialog();
            }
            else
            {
                newFormat.ksdm = getpara.scurksdm;
                newFormat.kmdm = getpara.scurkmdm;
                newFormat.kmmc = getpara.scurkmmc;
                newFormat.PageNum = getpara.istxsl;
                newFormat.dpi = 150;
                LoadDll.InitDll();
                // Subid has to be set here, before any openimg call, because openimg passes it to
                // LoadDll.AddPage.
                Subid = (byte)LoadDll.AddSub(newFormat.kmdm, newFormat.kmmc, (byte)newFormat.PageNum, 0);

                TreeNode tn = treeView1.Nodes.Add(newFormat.kmdm + "_" + newFormat.kmmc);
                TreeNode select = null;
                // Each sheet gets a node "第n张" with an A and a B side. Side A loads sample image
                // 2n-1 and side B loads image 2n. For example, PageNum 2 gives images 1 to 4.
                for (int i = 0; i < newFormat.PageNum; i++)
                {
                    string s = String.Format("第{0}张", i + 1);
                    TreeNode nA = tn.Nodes.Add(s);
                    GlobalX.AddNodeInfo(null, s, 0, nA, NODE_STYLE.STYLE_KM, null);
                    TreeNode NA = nA.Nodes.Add("A面");
                    // Remembers the first A side so it can be reselected once every image is
                    // loaded.
                    if (select == null) select = NA;
                    // The side node must be selected before openimg, because openimg reads
                    // SelectedNode to name the form and derive its page number.
                    treeView1.SelectedNode = NA;
                    string ss = string.Format("sample_full_{0}.jpg", (i * 2 + 1));
                    // When ireadflag is 0, modes "2" and "3" switch to the xml_ sample images and
                    // modes "4" and "5" switch to the dtk_ ones.
                    if (getpara.slzxms == "2" ||getpara.slzxms == "3")
                    {
                        if (ireadflag == 0)
                            ss = string.Format("xml_sample_full_{0}.jpg", (i * 2 + 1));
                    }
                    if(getpara.slzxms == "4" || getpara.slzxms == "5")
                    {
                        if (ireadflag == 0)
                            ss = string.Format("dtk_sample_full_{0}.jpg", (i * 2 + 1));
                    }
                    string sfilename = System.Windows.Forms.Application.StartupPath + "\\tmpimg\\" + ss;
                    openimg(sfilename);
                    TreeNode NB = nA.Nodes.Add("B面");
                    treeView1.SelectedNode = NB;
                    ss = string.Format("sample_full_{0}.jpg", (i * 2 + 2));
                    if (getpara.slzxms == "2" ||getpara.slzxms == "3")
                    {
                        if (ireadflag == 0)
                            ss = string.Format("xml_sample_full_{0}.jpg", (i * 2 + 2));
                    }
                    if (getpara.slzxms == "4" || getpara.slzxms == "5")
                    {
                        if (ireadflag == 0)
                            ss = string.Format("dtk_sample_full_{0}.jpg", (i * 2 + 2));
                    }
                    sfilename = System.Windows.Forms.Application.StartupPath + "\\tmpimg\\" + ss;
                    openimg(sfilename);
                }
                treeView1.SelectedNode = select;
                treeView1.ExpandAll();
            }
        }
        /// <summary>
        /// Loads an image for the selected side node. If a form already exists for that node, the
        /// new image replaces the old one in the form, the native page and the matching buffers.
        /// Otherwise a new docked form is created, a native page is added, and the node is
        /// registered.
        /// </summary>
        private void openimg(string sfilename)
        {
            byte isub = 0;
            byte ipage = 0;
            byte pagenum = 0;
            string ss;
            System.IO.MemoryStream ms = null;
            bool bszysys = false;
            int nl = 0;
            string filename = sfilename;
            string[] sarr = filename.Split(';');
          
            string sipath = System.Environment.GetEnvironmentVariable("TEMP");
            BasePicFrm nf = new BasePicFrm(this);
           
            nf.MdiParent = this;
           
            Image img2 = null;
            //////////////////////////////////////////////////////////////////
            
            ss = sarr[0].Substring(sarr[0].LastIndexOf(".") + 1, 3);
            ss = ss.ToUpper();
            string tmpfilename = sipath + "\\tmpRato.jpg";
            if (ss.IndexOf("JPG") >= 0)
            {

                // ComputeAngle writes a corrected image to tmpRato.jpg in TEMP. The second
                // argument is 3 for JPEG input and 1 for BMP input.
                LoadDll.new_ComputeAngle(sarr[0], 3, tmpfilename,3);
                
            }
            else if (ss.IndexOf("BMP") >= 0)
            {

                LoadDll.new_ComputeAngle(sarr[0], 1, tmpfilename,3);
            }
            // The corrected temp image overwrites the source file.
            System.IO.File.Copy(tmpfilename, sarr[0], true);

            ms = ReadFile(tmpfilename);
            img2 = Image.FromStream(ms);
            // From here on sarr[0] names the temp copy, and that copy is what the native buffers
            // read.
            sarr[0] = tmpfilename;
            // The lookup key joins sheet and side text, for example "第1张A面", which is the same key
            // AddNodeInfo stores below.
            string scurnodename = treeView1.SelectedNode.Parent.Text + treeView1.SelectedNode.Text;

            for (int i = 0; i < NTF.Length; i++)
            {
                // Replace branch. The node already has a form, so its image and page data are
                // swapped in place instead of adding a new page.
                if (NTF[i].nodename.Equals(scurnodename))
                {
                    nf = (BasePicFrm)NTF[i].frm;
                    // The picture box is scaled by the form's current rate, so the zoom level is
                    // kept.
                    nf.pictureBox1.Width = (int)(img2.Width * nf.rate);
                    nf.pictureBox1.Height = (int)(img2.Height * nf.rate);
                    nf.pictureBox1.Image = img2;
                    nf.g_srcImg = img2;
                    nf.g_srcH = img2.Height;
                    nf.g_srcW = img2.Width;
                    LoadDll.memset(LoadDll.ImgBuf, 0, LoadDll.ImgBuf.Length);
                    nl = LoadDll.Read_File(sarr[0], LoadDll.ImgBuf);
                    // The new image is registered under the node's existing page id.
                    LoadDll.AddImg(NTF[i].pageid, newFormat.dpi, LoadDll.ImgBuf, nl, 0, img2.Height, img2.Width);
                    for (int j = 0; j < 6; j++)
                    {
                        if (BmpBuffM[j].pageid == NTF[i].pageid)
                        {
                            LoadDll.memset(BmpBuffM[j].ImgBuf, 0, BmpBuffM[j].ImgBuf.Length);
                            BmpBuffM[j].imglen = LoadDll.MyJpg2Bmp(sarr[0], BmpBuffM[j].ImgBuf);
                        }
                    }
                    nf.BasePicFrm_Activated(null, null);
                    DragComponent.saveBtnPos();
                    // The user is told to detect the marker points again, since they were found on
                    // the previous image.
                    MessageBox.Show("更换图像后，建议重新识别标记点！", "提示");
                    return;
                }
            }
            // New-node branch. The form is docked and shown at the image's full size, with
            // scrolling.
            nf.Show(dockPanel1);
            nf.pictureBox1.Width = img2.Width;
            nf.pictureBox1.Height = img2.Height;
            nf.pictureBox1.Image = img2;
            nf.panel1.Controls.Add(nf.pictureBox1);
            nf.panel1.AutoScroll = true;

            nf.g_srcImg = img2;
            nf.g_srcH = nf.pictureBox1.Image.Height;
            nf.g_srcW = nf.pictureBox1.Image.Width;

            // Name the tab
            nf.TabText = treeView1.SelectedNode.Parent.Text + "---" + treeView1.SelectedNode.Text;

            // The sheet number comes from the parent text by dropping its first and last
            // characters. For example, "第12张" gives "12".
            ss = treeView1.SelectedNode.Parent.Text;
            ss = ss.Substring(1, ss.Length - 1);
            ss = ss.Substring(0, ss.Length - 1);
            isub = (byte)int.Parse(ss);
            ss = treeView1.SelectedNode.Text;
            ss = ss.Substring(0, 1);
            // The side is the character code of the node text's first character, so "A面" gives 'A'
            // (65).
            ipage = (byte)ss[0];
            if (ipage == 'A')
            {
                // Pages are numbered two per sheet. For example, sheet 2 gives 3 for side A and 4
                // for side B. The byte cast wraps past 255, so sheet 128 side B gives 0.
                pagenum = (byte)((isub - 1) * 2 + 1);
            }
            else
            {
                pagenum = (byte)((isub - 1) * 2 + 2);
            }
            // The native layer returns the page id, which is kept in the static Pageid.
            Pageid = (byte)LoadDll.AddPage(Subid, isub, ipage, pagenum);
            treeView1.ExpandAll();
            // Registering the node under the same key that the lookup above uses sends a later
            // openimg for this node to the replace branch.
            GlobalX.AddNodeInfo(nf, treeView1.SelectedNode.Parent.Text + treeView1.SelectedNode.Text, Pageid, treeView1.SelectedNode, NODE_STYLE.STYLE_BLOCK, null);
            LoadDll.memset(LoadDll.ImgBuf, 0, LoadDll.ImgBuf.Length);
            nl = LoadDll.Read_File(sarr[0], LoadDll.ImgBuf);
            LoadDll.AddImg(Pageid, newFormat.dpi, LoadDll.ImgBuf, nl, 0, img2.Height, img2.Width);
            // Reserves a conversion buffer for this page id, which the replace branch later
            // refreshes.
            GlobalX.AddBmpBuff(Pageid, sarr[0]);
            nf.BasePicFrm_Activated(null, null);
            if (bszysys)
            {
                File.Delete(sarr[0]);
            }
        }
        #endregion
    }
}

/*
 * Holds the program's shared settings and session state in static fields, fills most of them from
 * db.ini beside the executable, and adds helpers for the native scanner library, folder creation,
 * drive and address lookup, and string encryption. GetIni(0) runs first at startup. It restores
 * any db.ini.bak before reading, so a backup left by bakIni rolls db.ini back. Every INI read
 * reuses one 500-character buffer with the text "false" as the missing-key marker, so a key absent
 * from the file leaves the field at its initial or previous value. The path helpers build names
 * under a caller-given root and create each parent folder; failures show a message box instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Net.NetworkInformation; //得到本机MAC地址
using System.Management; //得到本机CPU和硬盘ID
using System.IO;
using System.Data;
using System.Diagnostics;
using System.Security.Cryptography;//支持DES加密
using Newtonsoft.Json;
using System.Net;

namespace HTTPScan
{
    class getpara
    {

        #region 声明变量
        public static string strver = "20240618";
        public static bool bencryption = false;
        public static string strServerIp = "";
        public static string strDatabase = "";
        public static string strDbUser = "";
        public static string strDbPass = "";
        public static string SaveScanUserPass = "";
        public static string ScanUserPass = "";
        public static string ScanUser = "";
        public static string stoken = "";
        public static string sslid = "";
        public static bool bsjsb = false;
        public static bool bgsdy =false;
        public static bool bsjsm = false;
        public static bool bstsc = false;

        public static bool bsbksh = true;
        public static bool bsbkshtmp = true;
        public static bool bfilenamekey = false;
        public static bool bcheckdog = false;
        public static bool bconerr = false;
        public static bool byddl = false;
        public static bool bjs = false;
        public static bool bscanning = false;
        public static bool bclring = false;
        public static bool bmfrmshow = false;
        public static bool bserverdown = false;

        public static bool bxsyjy = true;

        public static List<string> kmdm = new List<string>();
        public static List<string> kmmc = new List<string>();
        public static List<string> zzdm = new List<string>();
        public static List<string> zzmc = new List<string>();
        public static List<string> zzdmofxq = new List<string>();
        public static List<string> zzmcofxq = new List<string>();
        public static List<string> lksdm = new List<string>();
        public static List<string> lksmc = new List<string>();
        public static List<int> lksrow = new List<int>();
        public static List<string> lcurkmdm = new List<string>();
        public static List<string> lcurkmmc = new List<string>();

        public static string slzxms = "1";
        public static string txfwqdz = "";
        public static string txfwqip = "";
        public static string txfwqdk = "";

        public static string scurkmdm = "";//当前科目代码
        public static string scurkmmc = "";//当前科目名称
        public static string scurksdm = "";//当前科目所属考试
        public static string scurksmc = "";//当前科目所属考试
        public static string scurkc = "";//当前科目开场时间
        public static string scurkssj = "";//当前科目考试时间
        public static string scurzzdm = "";//当前阅卷组织代码
        public static string scuzzmc = "";//当前阅卷组织名称
        public static string scuruser = "";//当前操作员账号
        public static string scurpass = "";//当前操作员密码
        public static string scurdlbz = "0";//当前登录标志
        public static string scuruserzzdm = "";//操作员拥有权限区域
        public static string ScanFilePath = "";//扫描路径
        public static int ibzxk = 0;
        public static int imathinetype = 2;//扫描机类型
        public static int imathine2 = 1;//扫描机2合成一模式
        public static int ismkzfw = 3;//首页定位
        /// <summary>
        /// GetIni reads this from [SCAN] sbksh only when flag is 0. On every call it then forces
        /// the value to 1 when ssllx is "3", so the file value loses in that mode.
        /// </summary>
        public static int isbksh = 1;//是否开启功能
        /// <summary>
        /// These four defaults are used only until GetIni(0) finds the matching [SCAN] keys
        /// iangleA, iangleB, dpi and filter.
        /// </summary>
        public static int iangleA = 270;//A面旋转
        public static int iangleB = 90;//B面选转
        public static int iscandpi = 150;//扫描DPI
        public static int iscanfilter = 1;//扫描过滤

        /// <summary>
        /// Refreshed from the [z2000] section on every GetIni call, whatever the flag.
        /// </summary>
        public static int iangleA_z2000 = 270;//A面旋转Z2000
        public static int iangleB_z2000 = 90;//B面选转Z2000
        public static int iscandpi_z2000 = 150;//扫描DPIZ2000
        public static int iscanfilter_z2000 = 1;//扫描过滤

        /// <summary>
        /// Refreshed from the [i200] section on every GetIni call; the defaults differ from the
        /// [SCAN] ones.
        /// </summary>
        public static int iangleA_i200 = 0;//A面旋转I200
        public static int iangleB_i200 = 0;//B面选转I200
        public static int iscandpi_i200 = 150;//扫描DPII200
        public static int iscanfilter_i200 = 1;//扫描过滤

        public static int iparaset = 0;
        public static int iRotateImg = 0;//0--只竖边  1--横边局部控制  2--竖边局部控制  3--全部容错控制
        public static int iaotoa3a4 = 1;//气动转pc对应A3与A4纸规格
        public static int iaotomp = 1;//气动宽高与pc扫描分辨率一致
        public static int ihdksk = 1;//缺考生禁止修改
        public static int ibjws = 0;//条码位数
        public static int ibjs = 0;//区分加载页面
        public static int ibje = 0;//区分加载页面
        /// <summary>
        /// This field also gates its own reload: GetIni reads [SCAN] omrdtk only while the value is
        /// not negative. Once a negative value has been loaded, later calls keep it.
        /// </summary>
        public static int iomrdtk = 0;//客观题是否重扫
        public static string sfomfile = "";//客观题识别模板

        public static bool bregomrdtk = false;//客观题是否重扫
        public static bool bwjmwjdc = false;//读入封面时进行文件名检测
        public static bool bkmhs = false;
        public static int icurkmsheetcnt = 1;
        public static int icurkmkeycnt = 1;
        public static int ierrshowflag = 1;
        public static int iadmin = 1;
        public static int icurtxsl = 2;
        public static int xxindex = 0;
        public static int iselcol = 0;
        public static int its1 = 0;
        public static int iscanlistcnt = 0;
        public static int errkeypaperindex = 0;
        public static string errkeykmdm = "";

        /// <summary>
        /// Starts as an unstarted Process object. stopNamedProcess overwrites it with what
        /// Process.Start returns, and leaves it unchanged when the start throws.
        /// </summary>
        public static Process process_EasyChat = new Process();
        public static string sqyyhms = "0";
        /// <summary>
        /// GetIni never reads this from db.ini. It only checks it: the value "3" forces isbksh to
        /// 1.
        /// </summary>
        public static string ssllx = "1";
        public static string sZGTPYFS = "";
        public static string sRWFSFS = "1";
        public static string stxdir="";
        public static bool bkodakopen=false;

        public static bool btjflag = false;
        public static bool bmain2tjflag = false;

        public static int iwdy = 0;//维电压
        public static int iysb = 0;//压偏斜度
        public static int icjbjs = 0;//采集不可靠试列
        public static int ismbjs_ysc = 0;//扫描不可靠试列
        public static int ismsl = 0;//扫描试列
        public static int ismbjs = 0;//扫描不可靠

        public static List<string> pstrSqls = new List<string>();

        public static bool burlstart = false;
        public static string surlserver = "";
        public static string surluser = "";
        public static string surlpwd = "";
        public static string surlksdm = "";
        public static string surlkmdm = "";
        public static string surlgndm = "";
        public static string stydkt = "1";//上云图像
        public static string sdtkid = "";//答题卡ID
        public static string sdtkewm = "";//答题卡二维码代码
        public static string sdtkxx = "";//答题卡区域坐标
        public static int isjzstmp = 1;//首选条码
        public static int sybdgs = 0;//阅卷卷维护对象
        public static string sybdgskm = "";//阅卷卷维护对象科目
        public static string sybdgsks = "";//阅卷卷维护对象题目科室
        public static string subfile = "";//对应http开通的subdir由sublyb配置的科目库
        public static string fjgk = "0";//考场
        public static string sysno = "";
        public static int ikhqz = 0;//客户取证
        public static string skhqz = "";//客户取证科室
        public static string glyqrqs = "";//管理员确认监考教师
        public static bool bscansec = false;//启用二次扫描
        #endregion

        #region 声明缺考变量
        public static int tyjzs = 0;//跳页找首
        /// <summary>
        /// GetIni recomputes this as tyjzs &gt; 0 on every call, so it follows tyjzs even when the
        /// key is absent and tyjzs keeps an earlier value.
        /// </summary>
        public static bool btyjzs = false;//跳页找首

        public static int iscwjjls = 0;//删除文件时是否清ocr文件夹
        public static string SMSBCWYXTJ = "1";//扫描设备成为有效条件
        public static string SMQZTJGLYQR = "0";//扫描设备取证后项目容错
        public static string SMFBL = "";//扫描文件分辨率
        public static string TXSCGS = "";

        public static int iautozgt = 0;//自动找学号缺扫考
        #endregion

        #region 声明dll变量
        /// <summary>
        /// The Win32 profile read copies at most size minus one characters into retVal, and returns
        /// def when the file, section or key is missing.
        /// </summary>
        [DllImport("kernel32")]
        private static extern long GetPrivateProfileString(string section,
    string key, string def, StringBuilder retVal, int size, string filePath);
        /// <summary>
        /// The Win32 profile write creates the file, section or key as needed. A null val deletes
        /// the key instead of writing it.
        /// </summary>
        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section,
            string key, string val, string filePath);

        /// <summary>
        /// Native scanner entry points. Strings are passed with the default ANSI marshalling, and
        /// each int result goes back to the caller unchanged.
        /// </summary>
        [DllImport("ScanDll.dll")]
        public static extern int SetTwainScaner();

        [DllImport("ScanDll.dll")]
        public static extern int Scan();

        [DllImport("ScanDll.dll")]
        public static extern int GetScanState();

        [DllImport("ScanDll.dll")]
        public static extern int GetJpgFile(string sbfilename, char face, int angle);

        [DllImport("ScanDll.dll")]
        public static extern int RotateImages(string sfilename, string dfilename, int angle);

        [DllImport("ScanDll.dll")]
        public static extern int CloseScanner();

        [DllImport("ScanDll.dll")]
        public static extern int SetMathine(int itype);

        [DllImport("ScanDll.dll")]
        public static extern int SetScanPara(int filter, int dpi, int iRotateImg);



        [DllImport("ScanDll.dll")]
        public static extern int CheckDog_et199();

        /// <summary>
        /// The library writes into the StringBuilder's buffer, so the caller must give it enough
        /// capacity before the call.
        /// </summary>
        [DllImport("ScanDll.dll")]
        public static extern int GetSno_et199(StringBuilder sno);


        /// <summary>
        /// Asks WMI Win32_Process for processes named processName plus ".exe". It reports true only
        /// when the first one found has a command line containing the full path of the executable
        /// in this program's startup folder. With no matching process the list stays empty and the
        /// result is false. A null CommandLine also counts as false.
        /// </summary>
        private static bool GetCommandLines(string processName)
        {
            bool bstart = false;
            string curwordfile = System.Windows.Forms.Application.StartupPath + "\\" + "EasyChat.exe";
            List<string> lwordFiles = new List<string>();
            // Doubles backslashes and escapes single quotes so the name stays inside the WQL
            // string literal. A null name becomes an empty string instead of throwing.
            string safeName = (processName ?? "").Replace("\\", "\\\\").Replace("'", "\\'");
            string sql = string.Format("select CommandLine from Win32_Process where Name='{0}.exe'", safeName);
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(sql))
            {
                using (ManagementObjectCollection queryCollection = searcher.Get())
                {
                    foreach (ManagementObject mo in queryCollection)
                    {
                        lwordFiles.Add((string)mo["CommandLine"]);
                    }
                }
            }
            if (lwordFiles.Count > 0)
            {
                // Only the first result is checked. If several instances run, one started from
                // elsewhere can hide one started from this folder, or the other way round.
                bstart = lwordFiles[0] != null && lwordFiles[0].Contains(curwordfile);
            }
            return bstart;
        }
        /// <summary> 
        /// 得到指定名称的进程，比如传递的参数是 test，则会 
        /// 杀掉名称是 test.exe 的进程 
        /// </summary> 
        /// <param name="name">欲杀掉进程的名字</param> 
        public static void stopNamedProcess(string name)
        {
            // When the first matching process already runs from this folder's executable, nothing
            // is killed or started. Otherwise every process with that name is killed and the
            // executable in the startup folder is launched with a fixed argument, whatever name
            // was passed. Example: with none running, the kill loop does nothing and only the
            // start happens.
            bool bstart = GetCommandLines(name);
            if (!bstart)
            {
                foreach (Process _Process in Process.GetProcessesByName(name))
                {
                    try
                    {
                        _Process.Kill();
                        // Waiting here makes sure each killed instance is gone before the new one
                        // is launched below. A process that already exited, or cannot be killed,
                        // throws and is only logged.
                        _Process.WaitForExit();
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                        System.Diagnostics.EventLog.WriteEntry("AlchemySearch:KillProcess", ex.Message, System.Diagnostics.EventLogEntryType.Error);
                    }
                }
                string spath = Application.StartupPath + "\\" + "EasyChat.exe";
                string sarg = "CloudMarking";
                try
                {
                    // A failed start shows the error text and leaves process_EasyChat as it was.
                    process_EasyChat = Process.Start(spath, sarg);
                }
                catch (SystemException ex)
                {
                    string stmp = "启动程序EasyChat错误码: " + ex.Message;
                    MessageBox.Show(stmp);
                }
            }
        }
        #endregion

        #region 读取客观题ini文件
        /// <summary>
        /// Fills twelve integers from the section named fomfile in omrgswj\FOM.ini under the
        /// startup folder. A missing key leaves its ref argument unchanged. The first value that is
        /// not an integer makes Convert.ToInt32 throw, and the method returns false, keeping the
        /// values already assigned before that key. Example: a section holding only kshws=14 sets
        /// kshws to 14, leaves the other eleven alone, and returns true.
        /// </summary>
        public static bool GetOmrFomXx(string fomfile, ref int kshws, ref int ksh1, ref int ksh2,
                                ref int kgtws, ref int kgt1, ref int kgt2,
                                ref int zgtws, ref int zgt1, ref int zgt2,
                                ref int zgtxsws, ref int zgtxs1, ref int zgtxs2)
        {
            StringBuilder temp = new StringBuilder(500);
            try
            {
                // The "false" default marks a missing key, so a key whose value is literally false
                // is skipped as well.
                GetPrivateProfileString(fomfile, "kshws", "false", temp, 500, Application.StartupPath + "\\omrgswj\\FOM.ini");
                if (temp.ToString() != "false")
                {
                    kshws = Convert.ToInt32(temp.ToString());
                }
                GetPrivateProfileString(fomfile, "ksh1", "false", temp, 500, Application.StartupPath + "\\omrgswj\\FOM.ini");
                if (temp.ToString() != "false")
                {
                    ksh1 = Convert.ToInt32(temp.ToString());
                }
                GetPrivateProfileString(fomfile, "ksh2", "false", temp, 500, Application.StartupPath + "\\omrgswj\\FOM.ini");
                if (temp.ToString() != "false")
                {
                    ksh2 = Convert.ToInt32(temp.ToString());
                }

                GetPrivateProfileString(fomfile, "kgtws", "false", temp, 500, Application.StartupPath + "\\omrgswj\\FOM.ini");
                if (temp.ToString() != "false")
                {
                    kgtws = Convert.ToInt32(temp.ToString());
                }
                GetPrivateProfileString(fomfile, "kgt1", "false", temp, 500, Application.StartupPath + "\\omrgswj\\FOM.ini");
                if (temp.ToString() != "false")
                {
                    kgt1 = Convert.ToInt32(temp.ToString());
                }
                GetPrivateProfileString(fomfile, "kgt2", "false", temp, 500, Application.StartupPath + "\\omrgswj\\FOM.ini");
                if (temp.ToString() != "false")
                {
                    kgt2 = Convert.ToInt32(temp.ToString());
                }

                GetPrivateProfileString(fomfile, "zgtws", "false", temp, 500, Application.StartupPath + "\\omrgswj\\FOM.ini");
                if (temp.ToString() != "false")
                {
                    zgtws = Convert.ToInt32(temp.ToString());
                }
                GetPrivateProfileString(fomfile, "zgt1", "false", temp, 500, Application.StartupPath + "\\omrgswj\\FOM.ini");
                if (temp.ToString() != "false")
                {
                    zgt1 = Convert.ToInt32(temp.ToString());
                }
                GetPrivateProfileString(fomfile, "zgt2", "false", temp, 500, Application.StartupPath + "\\omrgswj\\FOM.ini");
                if (temp.ToString() != "false")
                {
                    zgt2 = Convert.ToInt32(temp.ToString());
                }

                GetPrivateProfileString(fomfile, "zgtxsws", "false", temp, 500, Application.StartupPath + "\\omrgswj\\FOM.ini");
                if (temp.ToString() != "false")
                {
                    zgtxsws = Convert.ToInt32(temp.ToString());
                }
                GetPrivateProfileString(fomfile, "zgtxs1", "false", temp, 500, Application.StartupPath + "\\omrgswj\\FOM.ini");
                if (temp.ToString() != "false")
                {
                    zgtxs1 = Convert.ToInt32(temp.ToString());
                }
                GetPrivateProfileString(fomfile, "zgtxs2", "false", temp, 500, Application.StartupPath + "\\omrgswj\\FOM.ini");
                if (temp.ToString() != "false")
                {
                    zgtxs2 = Convert.ToInt32(temp.ToString());
                }
            }
            catch
            {
                return false;
            }
            return true;
        }
        #endregion


        #region 读取db ini文件相关
        /// <summary>
        /// Overwrites any existing db.ini.bak. File.Copy throws if db.ini is missing, so a true
        /// result only follows a successful copy.
        /// </summary>
        public static bool bakIni()
        {
            string sdbfile = Application.StartupPath + "\\" + "db.ini";
            string sdbfilebak = Application.StartupPath + "\\" + "db.ini.bak";
            File.Copy(sdbfile, sdbfilebak, true);
            return true;
        }
        /// <summary>
        /// Copies the backup over db.ini and deletes it, so each backup is applied once. With no
        /// backup this does nothing. The result is always true.
        /// </summary>
        public static bool recoveryIni()
        {
            string sdbfile = Application.StartupPath + "\\" + "db.ini";
            string sdbfilebak = Application.StartupPath + "\\" + "db.ini.bak";
            if (File.Exists(sdbfilebak))
            {
                File.Copy(sdbfilebak, sdbfile,true);
                File.Delete(sdbfilebak);
            }
            return true;
        }

        /// <summary>
        /// These two lists run in parallel: entry i of lsseversname pairs with entry i of
        /// lsseversnaip. GetIni(0) rebuilds both, and every GetIni call empties them first.
        /// </summary>
        public static List<string> lsseversname = new List<string>();
        public static List<string> lsseversnaip = new List<string>();
        /// <summary>
        /// Read from [SERVERS] serversindex and not checked here against the length of
        /// lsseversname.
        /// </summary>
        public static int serversindex = 0;
        /// <summary>
        /// With flag 0, used at startup, it reads connection, scan and server settings and then the
        /// scan-screen block. Any other flag reads only the scan-screen block but still clears the
        /// two server lists. A non-integer value for the integer keys throws out of the method;
        /// only serversindex is guarded. It returns true whenever it returns.
        /// </summary>
        public static bool GetIni(int flag)
        {
            lsseversname.Clear();
            lsseversnaip.Clear();
            StringBuilder temp = new StringBuilder(500);
            // This runs before any read, so when db.ini.bak exists every value below comes from
            // the restored file.
            recoveryIni();
            if (flag == 0)
            {
                //数据库连接
                GetPrivateProfileString("CONNECTION", "server", "false", temp, 500, Application.StartupPath + "\\" + "db.ini");
                // Stored without the missing-key check, so an absent server key leaves strServerIp
                // as the text "false". SaveScanUserPass and ScanFilePath below behave the same
                // way.
                strServerIp = temp.ToString();
                GetPrivateProfileString("CONNECTION", "ScanUser", "false", temp, 500, Application.StartupPath + "\\" + "db.ini");
                // ScanUser and ScanUserPass change only when their keys exist, so values set
                // earlier survive a db.ini that lacks them.
                if (temp.ToString() != "false")
                {
                    ScanUser = temp.ToString();
                }
                GetPrivateProfileString("CONNECTION", "ScanUserPass", "false", temp, 500, Application.StartupPath + "\\" + "db.ini");
                if (temp.ToString() != "false")
                {
                    ScanUserPass = temp.ToString();
                }
                GetPrivateProfileString("CONNECTION", "SaveScanUserPass", "false", temp, 500, Application.StartupPath + "\\" + "db.ini");
                SaveScanUserPass = temp.ToString();


                GetPrivateProfileString("SCAN", "ScanFilePath", "false", temp, 500, Application.StartupPath + "\\" + "db.ini");
                ScanFilePath = temp.ToString();

                GetPrivateProfileString("SCAN", "iangleA", "false", temp, 500, Application.StartupPath + "\\" + "db.ini");
                if (temp.ToString() != "false")
                {
                    iangleA = Convert.ToInt32(temp.ToString());
                }
                GetPrivateProfileString("SCAN", "iangleB", "false", temp, 500, Application.StartupPath + "\\" + "db.ini");
                if (temp.ToString() != "false")
                {
                    iangleB = Convert.ToInt32(temp.ToString());
                }

                GetPrivateProfileString("SCAN", "mathine", "false", temp, 500, Application.StartupPath + "\\" + "db.ini");
                if (temp.ToString() != "false")
                {
                    imathinetype = Convert.ToInt32(temp.ToString());
                }

                GetPrivateProfileString("SCAN", "dpi", "false", temp, 500, Application.StartupPath + "\\" + "db.ini");
                if (temp.ToString() != "false")
                {
                    iscandpi = Convert.ToInt32(temp.ToString());
                }
                GetPrivateProfileString("SCAN", "filter", "false", temp, 500, Application.StartupPath + "\\" + "db.ini");
                if (temp.ToString() != "false")
                {
                    iscanfilter = Convert.ToInt32(temp.ToString());
                }
                GetPrivateProfileString("SCAN", "iRotateImg", "false", temp, 500, Application.StartupPath + "\\" + "db.ini");
                if (temp.ToString() != "false")
                {
                    iRotateImg = Convert.ToInt32(temp.ToString());
                }
                GetPrivateProfileString("SCAN", "iadmin", "false", temp, 500, Application.StartupPath + "\\" + "db.ini");
                if (temp.ToString() != "false")
                {
                    iadmin = Convert.ToInt32(temp.ToString());
                }

                GetPrivateProfileString("SCAN", "smkzfw", "false", temp, 500, Application.StartupPath + "\\" + "db.ini");
                if (temp.ToString() != "false")
                {
                    ismkzfw = Convert.ToInt32(temp.ToString());
                }

                GetPrivateProfileString("SCAN", "sbksh", "false", temp, 500, Application.StartupPath + "\\" + "db.ini");
                if (temp.ToString() != "false")
                {
                    isbksh = Convert.ToInt32(temp.ToString());
                }

                // Skipped once iomrdtk is negative. It starts at 0, so the first call always
                // reads.
                if (iomrdtk >= 0)
                {
                    GetPrivateProfileString("SCAN", "omrdtk", "false", temp, 500, Application.StartupPath + "\\" + "db.ini");
                    if (temp.ToString() != "false")
                    {
                        iomrdtk = Convert.ToInt32(temp.ToString());
                    }
                }
                GetPrivateProfileString("SCAN", "hdksk", "false", temp, 500, Application.StartupPath + "\\" + "db.ini");
                if (temp.ToString() != "false")
                {
                    ihdksk = Convert.ToInt32(temp.ToString());
                }


                GetPrivateProfileString("SCAN", "kmhs", "false", temp, 500, Application.StartupPath + "\\" + "db.ini");
                // Only the exact text True turns this on. Values such as true or 1, and a missing
                // key, all set bkmhs to false.
                if (temp.ToString() == "True")
                {
                    bkmhs = true;
                }
                else
                {
                    bkmhs = false;
                }

                GetPrivateProfileString("SCAN", "fomfile", "false", temp, 500, Application.StartupPath + "\\" + "db.ini");
                if (temp.ToString() != "false")
                {
                    sfomfile = temp.ToString();
                }
                GetPrivateProfileString("SCAN", "filenamekey", "false", temp, 500, Application.StartupPath + "\\" + "db.ini");
                if (temp.ToString() != "false")
                {
                    // A present key sets the flag only when it is exactly 1; any other present
                    // value clears it. A missing key keeps the previous value.
                    if (temp.ToString() == "1")
                    {
                        bfilenamekey = true;
                    }
                    else
                    {
                        bfilenamekey = false;
                    }

                }
                GetPrivateProfileString("SCAN", "scwjjls", "false", temp, 500, Application.StartupPath + "\\" + "db.ini");
                if (temp.ToString() != "false")
                {
                    iscwjjls = Convert.ToInt32(temp.ToString());//删除文件时是否清ocr文件夹
                }


                GetPrivateProfileString("SERVERS", "serverdown", "false", temp, 500, Application.StartupPath + "\\" + "db.ini");
                if (temp.ToString() != "false")
                {
                    // Same rule as filenamekey: "1" gives true, any other present value false, and
                    // an absent key changes nothing.
                    if (temp.ToString() == "1")
                    {
                        bserverdown = true;
                    }
                    else
                    {
                        bserverdown = false;
                    }

                }
                GetPrivateProfileString("SERVERS", "servers", "false", temp, 500, Application.StartupPath + "\\" + "db.ini");
                if (temp.ToString() != "false")
                {
                    // Entries are separated by ';', and a name and an address inside an entry by
                    // one space. Only entries that split into exactly two parts are kept. Example:
                    // "srv1 host1;srv2 host2;" gives two pairs. The empty piece after the trailing
                    // ';' splits into one part and is dropped, and so would an entry containing
                    // two spaces.
                    string[] arrserverstring = temp.ToString().Split(';');

                    for (int i = 0; i < arrserverstring.Count(); i++)
                    {
                        string[] sarr = arrserverstring[i].Split(' ');
                        if (sarr.Count() == 2)
                        {
                            lsseversname.Add(sarr[0]);
                            lsseversnaip.Add(sarr[1]);
                        }
                    }
                }
                GetPrivateProfileString("SERVERS", "serversindex", "false", temp, 500, Application.StartupPath + "\\" + "db.ini");
                if (temp.ToString() != "false")
                {
                    try
                    {
                        // A non-integer value is ignored, leaving serversindex at its previous
                        // value.
                        serversindex = Convert.ToInt32(temp.ToString());
                    }
                    catch
                    {

                    }
                }

            }

            #region 在扫描界面读数据

            // From here on the keys are read on every call, whatever flag is, so the scan screen
            // can refresh them without touching the connection settings.
            GetPrivateProfileString("SCAN", "ikhqz", "false", temp, 500, Application.StartupPath + "\\" + "db.ini");
            if (temp.ToString() != "false")
            {
                ikhqz = Convert.ToInt32(temp.ToString());
            }
            GetPrivateProfileString("SCAN", "skhqz", "false", temp, 500, Application.StartupPath + "\\" + "db.ini");
            if (temp.ToString() != "false")
            {
                skhqz = temp.ToString();//客户端取证科室
            }
            GetPrivateProfileString("SCAN", "fjgk", "false", temp, 500, Application.StartupPath + "\\" + "db.ini");
            if (temp.ToString() != "false")
            {
                fjgk = temp.ToString();

            }
            // Settings for the z2000 scanner type live in their own section, so they can differ
            // from the [SCAN] angles, dpi and filter.
            GetPrivateProfileString("z2000", "iangleA", "false", temp, 500, Application.StartupPath + "\\" + "db.ini");
            if (temp.ToString() != "false")
            {
                iangleA_z2000 = Convert.ToInt32(temp.ToString());
            }
            GetPrivateProfileString("z2000", "iangleB", "false", temp, 500, Application.StartupPath + "\\" + "db.ini");
            if (temp.ToString() != "false")
            {
                iangleB_z2000 = Convert.ToInt32(temp.ToString());
            }
            GetPrivateProfileString("z2000", "dpi", "false", temp, 500, Application.StartupPath + "\\" + "db.ini");
            if (temp.ToString() != "false")
            {
                iscandpi_z2000 = Convert.ToInt32(temp.ToString());
            }
            GetPrivateProfileString("z2000", "filter", "false", temp, 500, Application.StartupPath + "\\" + "db.ini");
            if (temp.ToString() != "false")
            {
                iscanfilter_z2000 = Convert.ToInt32(temp.ToString());
            }


            GetPrivateProfileString("i200", "iangleA", "false", temp, 500, Application.StartupPath + "\\" + "db.ini");
            if (temp.ToString() != "false")
            {
                iangleA_i200 = Convert.ToInt32(temp.ToString());
            }
            GetPrivateProfileString("i200", "iangleB", "false", temp, 500, Application.StartupPath + "\\" + "db.ini");
            if (temp.ToString() != "false")
            {
                iangleB_i200 = Convert.ToInt32(temp.ToString());
            }
            GetPrivateProfileString("i200", "dpi", "false", temp, 500, Application.StartupPath + "\\" + "db.ini");
            if (temp.ToString() != "false")
            {
                iscandpi_i200 = Convert.ToInt32(temp.ToString());
            }
            GetPrivateProfileString("i200", "filter", "false", temp, 500, Application.StartupPath + "\\" + "db.ini");
            if (temp.ToString() != "false")
            {
                iscanfilter_i200 = Convert.ToInt32(temp.ToString());
            }




            GetPrivateProfileString("SCAN", "bjws", "false", temp, 500, Application.StartupPath + "\\" + "db.ini");
            if (temp.ToString() != "false")
            {
                ibjws = Convert.ToInt32(temp.ToString()); //条码位数
            }
            GetPrivateProfileString("SCAN", "bjs", "false", temp, 500, Application.StartupPath + "\\" + "db.ini");
            if (temp.ToString() != "false")
            {
                ibjs = Convert.ToInt32(temp.ToString());//区分加载页面
            }
            GetPrivateProfileString("SCAN", "bje", "false", temp, 500, Application.StartupPath + "\\" + "db.ini");
            if (temp.ToString() != "false")
            {
                ibje = Convert.ToInt32(temp.ToString());//区分加载页面              
            }
            GetPrivateProfileString("SCAN", "tyjzs", "false", temp, 500, Application.StartupPath + "\\" + "db.ini");
            if (temp.ToString() != "false")
            {
                tyjzs = Convert.ToInt32(temp.ToString()); //跳页找首              
            }
            // Derived after tyjzs is read, so a missing tyjzs key keeps both fields consistent
            // with the previous value.
            if (tyjzs > 0)
            {
                btyjzs = true;
            }
            else
            {
                btyjzs = false;
            }

            // This is placed after every read of sbksh, so in mode "3" the forced value always
            // wins over db.ini.
            if (ssllx == "3")
            {//自动模式禁用
                isbksh = 1;
            }
            GetPrivateProfileString("SCAN", "mathine2", "false", temp, 500, Application.StartupPath + "\\" + "db.ini");
            if (temp.ToString() != "false")
            {
                //扫描机2单面模式
                imathine2 = Convert.ToInt32(temp.ToString());
            }
            GetPrivateProfileString("SCAN", "bzxk", "false", temp, 500, Application.StartupPath + "\\" + "db.ini");
            if (temp.ToString() != "false")
            {
                ibzxk = Convert.ToInt32(temp.ToString());//是否班走行控
            }
            GetPrivateProfileString("SCAN", "autozgt", "false", temp, 500, Application.StartupPath + "\\" + "db.ini");
            if (temp.ToString() != "false")
            {
                iautozgt = Convert.ToInt32(temp.ToString());
            }





            #endregion


            return true;
        }
        /// <summary>
        /// Writes one key into db.ini: sduan is the section, sscr the key and sdr the value. No
        /// backup is taken here, so pair it with bakIni when a later recoveryIni rollback is
        /// wanted.
        /// </summary>
        public static void WriteIni(string sduan, string sscr, string sdr)
        {
            WritePrivateProfileString(sduan, sscr, sdr, Application.StartupPath + "\\" + "db.ini");
        }

        /// <summary>
        /// Saves the image-server address and port and the aloss storage fields into the [connect]
        /// section of para.ini. This is a different file from db.ini, and GetIni never reads it.
        /// </summary>
        public static void WriteIni2()
        {
            WritePrivateProfileString("connect", "ip", txfwqip, Application.StartupPath + "\\" + "para.ini");
            WritePrivateProfileString("connect", "port", txfwqdk, Application.StartupPath + "\\" + "para.ini");

            // These values come straight from aloss. Because of the Win32 rule, any of them that
            // is null removes its key from para.ini instead of writing it.
            WritePrivateProfileString("connect", "endpoint", aloss.endpoint, Application.StartupPath + "\\" + "para.ini");
            WritePrivateProfileString("connect", "innerendpoint", aloss.innerendpoint, Application.StartupPath + "\\" + "para.ini");
            WritePrivateProfileString("connect", "bucketName", aloss.bucketName, Application.StartupPath + "\\" + "para.ini");
            WritePrivateProfileString("connect", "ossprename", aloss.ossprename, Application.StartupPath + "\\" + "para.ini");
            WritePrivateProfileString("connect", "accessKeyId", aloss.accessKeyId, Application.StartupPath + "\\" + "para.ini");
            WritePrivateProfileString("connect", "accessKeySecretm", aloss.accessKeySecretm, Application.StartupPath + "\\" + "para.ini");
            WritePrivateProfileString("connect", "fwqlx", aloss.sfwqlx, Application.StartupPath + "\\" + "para.ini");
        }


        #endregion

        #region 数量加磁盘相关
        /// <summary>
        /// Returns the root name, such as C:\, of the ready drive with the largest TotalFreeSpace.
        /// If no drive is ready, the result is an empty string. Drives that are not ready, such as
        /// an empty optical drive, are skipped before their space is queried.
        /// </summary>
        public static string getdriverinfo()
        {
            string sdriver = "";
            ulong iFreeBytesAvailable = 0;
            DriveInfo[] drives = DriveInfo.GetDrives();
            foreach (DriveInfo drive in drives)
            {
                if (drive.IsReady == true)
                {
                    ulong tempdr = System.Convert.ToUInt64(drive.TotalFreeSpace.ToString());
                    // The >= means a tie goes to the later drive. Example: C: and D: with equal
                    // free space give D:\.
                    if (tempdr >= iFreeBytesAvailable)
                    {
                        sdriver = drive.Name;
                        iFreeBytesAvailable = tempdr;
                    }
                }
            }

            return sdriver;
        }

        #endregion

        #region 保存文件相关
        /// <summary>
        /// Creates the folder, with any missing parents, when it does not exist. Failures show a
        /// message box and are swallowed, so callers carry on even when the folder is still absent.
        /// </summary>
        public static void checkNewTemp(string filePath)
        {
            try
            {
                if (!Directory.Exists(filePath))
                {
                    Directory.CreateDirectory(filePath);
                }
            }
            catch (Exception ex)
            {
                string s = "创建文件夹失败! 错误:" + ex;
                MessageBox.Show(s);
            }
        }
        #endregion

        #region 获取本机IP,多IP取正常因特纳地址
        /// <summary>
        /// Returns the first host address whose text splits into exactly four dot-separated parts,
        /// which is the IPv4 dotted form. IPv6 text without dots is skipped.
        /// </summary>
        public static string getIPAddress()
        {
            try
            {
                string hostName = System.Net.Dns.GetHostName();//获取本机名
                System.Net.IPHostEntry localhost = System.Net.Dns.GetHostEntry(hostName);
                System.Net.IPAddress[] localaddr = localhost.AddressList;
                string sip = "127.0.0.1";
                string[] sipt = sip.Split('.');
                for (int i = 0; i < localaddr.Length; i++)
                {
                    sip = localaddr[i].ToString();
                    sipt = sip.Split('.');
                    string sts = string.Format("{0}:{1}", sip, sipt.Count());
                    if (sipt.Count() == 4)
                    {
                        break;
                    }
                }
                if (sipt.Count() == 4)
                {
                    return sip;
                }
                else
                {
                    MessageBox.Show("获取本机IP出错");
                    return "127.0.0.1";
                }
            }
            catch
            {
                MessageBox.Show("获取本机IP出错");
                return "127.0.0.1";
            }


        }
        #endregion

        #region 通过session和index值，构建文件名
        /// <summary>
        /// 创建考生答题信息文件.sub
        /// </summary>
        /// <param name="sdtkid">答题卡id</param>
        /// <returns></returns>
        public static string GetSubFilePath(string sdir, string key, string sdtkid)
        {
            // Builds sdir + key + "\" + sdtkid + ".sub". sdir is joined without a separator, so it
            // must already end with a backslash. Every parent folder is created before the path is
            // returned, and the file itself is not created.
            string sqfilename = "";
            string newtemp = "";
            sqfilename = sdir + key + "\\" + sdtkid + ".sub";

            string[] strfilename = sqfilename.Split('\\');
            int nfiledir = strfilename.Length;

            // Each pass joins the first i+1 segments with a trailing backslash, leaving out the
            // last segment, which is the file name. Example: "D:\scan\K1\5.sub" gives "D:\", then
            // "D:\scan\", then "D:\scan\K1\". The existing drive root is found by Directory.Exists
            // and skipped.
            for (int i = 0; i < nfiledir - 1; i++)
            {
                newtemp = "";
                for (int j = 0; j < i + 1; j++)
                {
                    newtemp += strfilename[j] + "\\";
                }
                checkNewTemp(newtemp);
            }
            return sqfilename;
        }

        /// <summary>
        /// 取扫描图像文件名
        /// </summary>
        /// <param name="key">考生唯一ID,如 01002200050163</param>
        /// <param name="iPage">考生试卷页码</param>
        /// <returns></returns>
        /// 问题点：试卷之外的用此方法取试卷的情形
        public static string GetFilePath(string sdir, string key, int iPage)
        {
            // Builds sdir + key + "\" + key + "_full_" + iPage + ".jpg" and creates its parent
            // folders in the same way as GetSubFilePath. Example: key K1 and page 2 give sdir +
            // "K1\K1_full_2.jpg".
            string sqfilename = "";
            string newtemp = "";
            sqfilename = sdir + key + "\\" + key + "_full_" + iPage + ".jpg";

            string[] strfilename = sqfilename.Split('\\');
            int nfiledir = strfilename.Length;

            for (int i = 0; i < nfiledir - 1; i++)
            {
                newtemp = "";
                for (int j = 0; j < i + 1; j++)
                {
                    newtemp += strfilename[j] + "\\";
                }
                checkNewTemp(newtemp);
            }
            return sqfilename;
        }
        /// <summary>
        /// Treats the last segment as a file name and creates only the folders before it. Example:
        /// "D:\a\b" creates D:\ and D:\a\ but not b. "D:\a\b\" ends in an empty segment, so b is
        /// created too. The path is returned unchanged.
        /// </summary>
        public static string CheckFilePath(string sdir)
        {
            string sqfilename = "";
            string newtemp = "";
            sqfilename = sdir;

            string[] strfilename = sqfilename.Split('\\');
            int nfiledir = strfilename.Length;

            for (int i = 0; i < nfiledir - 1; i++)
            {
                newtemp = "";
                for (int j = 0; j < i + 1; j++)
                {
                    newtemp += strfilename[j] + "\\";
                }
                checkNewTemp(newtemp);
            }
            return sqfilename;
        }
        #endregion

        #region 客户端所需要的各种加密解密

        #region 使用了密钥算法加密
        /// <summary>
        /// 按照提供密钥对使用DES对称算法进行加密
        /// </summary>
        /// <param name="pToEncrypt">待加密的字符串</param>
        /// <param name="sKey">密钥,<br/>如果是处理密码可以加入额外盐值字符串,使用自定义密钥进行加密<br/>如:sKey=方法盐值+自定义值(可以是密码)</param>
        /// <returns>加密后的字符串</returns>
        public static string Encrypt(string pToEncrypt, string sKey)
        {
            // DES in the provider's default CBC mode with PKCS7 padding, using the ASCII bytes of
            // sKey as both key and IV. The plaintext is taken as UTF-8 and the result is Base64.
            // sKey must give exactly 8 bytes, or setting Key throws. Decrypt with the same sKey
            // reverses it.
            using (DESCryptoServiceProvider des = new DESCryptoServiceProvider())
            {
                byte[] inputByteArray = Encoding.UTF8.GetBytes(pToEncrypt);//得到需要加密的字节数组   
                des.Key = System.Text.ASCIIEncoding.ASCII.GetBytes(sKey);
                des.IV = System.Text.ASCIIEncoding.ASCII.GetBytes(sKey);
                System.IO.MemoryStream ms = new System.IO.MemoryStream();
                using (CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    cs.Write(inputByteArray, 0, inputByteArray.Length);
                    cs.FlushFinalBlock();
                    // Closing the CryptoStream also closes ms. ms.ToArray is still allowed on a
                    // closed MemoryStream, which is why the bytes can be read after this block.
                    cs.Close();
                }
                string str = Convert.ToBase64String(ms.ToArray());
                ms.Close();
                return str;
            }
        }
        /// <summary>
        /// 按照提供密钥对使用DES对称算法进行解密
        /// </summary>
        /// <param name="pToDecrypt">待解密的字符串</param>
        /// <param name="sKey">密钥,注:加解密相同,解密的字符串是加密的string,密钥为salt+pwd</param>
        /// <returns>解密后的字符串</returns>
        public static string Decrypt(string pToDecrypt, string sKey)
        {
            // Throws FormatException for text that is not Base64. A wrong key or altered text
            // normally fails the padding check at FlushFinalBlock with a CryptographicException.
            byte[] inputByteArray = Convert.FromBase64String(pToDecrypt);
            using (DESCryptoServiceProvider des = new DESCryptoServiceProvider())
            {
                des.Key = System.Text.ASCIIEncoding.ASCII.GetBytes(sKey);
                des.IV = System.Text.ASCIIEncoding.ASCII.GetBytes(sKey);
                System.IO.MemoryStream ms = new System.IO.MemoryStream();
                using (CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(), CryptoStreamMode.Write))
                {
                    cs.Write(inputByteArray, 0, inputByteArray.Length);
                    cs.FlushFinalBlock();
                    cs.Close();
                }
                string str = Encoding.UTF8.GetString(ms.ToArray());
                ms.Close();
                return str;
            }
        }

        /// <summary>
        /// DES in ECB mode with the UTF-8 bytes of key, which must be exactly 8 bytes. The output
        /// is lowercase hex, two characters per byte. With PKCS7 padding a 5-byte input fills one
        /// 8-byte block, giving 16 hex characters, and an 8-byte input gets a full padding block,
        /// giving 32. DESDeCode reverses it.
        /// </summary>
        public static string DES(string str, string key)
        {
            DESCryptoServiceProvider descsp = new DESCryptoServiceProvider();//实例化加/解密类对象
            byte[] byt = Encoding.GetEncoding("UTF-8").GetBytes(str); //定义字节数组，用来存储要加密的字符串
            descsp.Mode = CipherMode.ECB;
            descsp.Key = System.Text.Encoding.UTF8.GetBytes(key);//定义密钥
            descsp.IV = System.Text.Encoding.UTF8.GetBytes(key); //定义向量
            MemoryStream ms = new MemoryStream(); //实例化内存流对象
            CryptoStream cs = new CryptoStream(ms, descsp.CreateEncryptor(), CryptoStreamMode.Write); //定义加密流

            cs.Write(byt, 0, byt.Length);
            cs.FlushFinalBlock();
            StringBuilder ret = new StringBuilder();
            // X2 writes each byte as two uppercase hex digits, and the lowercase conversion below
            // sets the final case.
            foreach (byte b in ms.ToArray())
            {
                ret.AppendFormat("{0:X2}", b);
            }
            ret.ToString();
            return ret.ToString().ToLower();
        }
        /// <summary>
        /// Reverses DES: it parses hex pairs into bytes, then decrypts with ECB and the same 8-byte
        /// UTF-8 key. The result is read as UTF-8.
        /// </summary>
        public static string DESDeCode(string pToDecrypt, string key)
        {
            DESCryptoServiceProvider descsp = new DESCryptoServiceProvider();


            int iz, len;
            // Length / 2 drops an odd final character. A pair that is not hex throws
            // FormatException out of the method.
            byte[] buff = new byte[pToDecrypt.Length / 2];
            for (iz = 0; iz < pToDecrypt.Length / 2; iz++)
            {
                len = Convert.ToInt32(pToDecrypt.Substring(iz * 2, 2), 16);
                buff[iz] = (byte)len;
            }

            descsp.Mode = CipherMode.ECB;
            descsp.Key = System.Text.Encoding.UTF8.GetBytes(key);//定义密钥
            descsp.IV = System.Text.Encoding.UTF8.GetBytes(key); //定义向量
            MemoryStream ms = new MemoryStream(); //实例化内存流对象
            CryptoStream cs = new CryptoStream(ms, descsp.CreateDecryptor(), CryptoStreamMode.Write); //定义解密流

            cs.Write(buff, 0, buff.Length);
            cs.FlushFinalBlock();
            StringBuilder ret = new StringBuilder();
            return Encoding.UTF8.GetString(ms.ToArray());
        }

        /**
     * aes解密
     * @param content 内容
     * @param key
     * @return
     */
        public static string DeAES(byte[] content, string key)
        {
            //获取KeyGenerator实例(获取生成器)
            javax.crypto.KeyGenerator kgen = javax.crypto.KeyGenerator.getInstance("AES");
            //获取随机数生成器的实例
            java.security.SecureRandom sr = java.security.SecureRandom.getInstance("SHA1PRNG");
            //设置seed
            sr.setSeed(Encoding.ASCII.GetBytes(key));
            //设置长度,生成器初始化
            kgen.init(128, sr);
            //随机生成秘钥
            javax.crypto.SecretKey skey = kgen.generateKey();
            // raw is the 16-byte key that Java's KeyGenerator gives after init(128) with a
            // SHA1PRNG seeded only by the ASCII bytes of key. Seeded before its first use, that
            // generator is deterministic, so the same key text always yields the same AES key. It
            // is not the key text's own bytes.
            byte[] raw = skey.getEncoded();

            using (AesCryptoServiceProvider aesProvider = new AesCryptoServiceProvider())
            {
                aesProvider.Key = raw;
                aesProvider.Mode = CipherMode.ECB;
                // ECB with PKCS7 needs no IV. The content length must be a whole number of 16-byte
                // blocks.
                aesProvider.Padding = PaddingMode.PKCS7;

                using (ICryptoTransform cTransform = aesProvider.CreateDecryptor())
                {
                    byte[] bEncrypted = content;
                    // A wrong key or a bad length makes this throw a CryptographicException.
                    // DeAESStr turns that into an empty string.
                    byte[] hexBytes = cTransform.TransformFinalBlock(bEncrypted, 0, bEncrypted.Length);
                    aesProvider.Clear();
                    return Encoding.UTF8.GetString(hexBytes);
                }
            }
        }

        /// <summary>
        /// Converts hex text to bytes and decrypts it with DeAES. Hex parsing runs outside the try,
        /// so non-hex characters throw FormatException to the caller, while any failure inside
        /// DeAES returns an empty string.
        /// </summary>
        public static string DeAESStr(string str, string key)
        {
            byte[] byte1 = new byte[str.Length / 2];
            for (int i = 0; i < str.Length / 2; i++)
            {
                int high = Int32.Parse(str.Substring(i * 2, 1), System.Globalization.NumberStyles.HexNumber);
                int low = Int32.Parse(str.Substring(i * 2 + 1, 1), System.Globalization.NumberStyles.HexNumber);
                // Builds each byte from its two hex digits. Example: "3f" gives 3 * 16 + 15 = 63.
                // An odd final character is ignored.
                byte1[i] = (byte)(high * 16 + low);
            }
            try
            {
                return DeAES(byte1, key);
            }
            catch
            {
                return "";
            }
        }
        #endregion


        #endregion
    }
}

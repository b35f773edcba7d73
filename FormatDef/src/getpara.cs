/*
 * Static settings and helpers shared by the program. GetIni(0) fills the connection fields from
 * db.ini and the HTTPScan.aloss settings from para.ini, both in the startup folder; WriteIni
 * writes db.ini back. DES returns lowercase hex cipher text. GetSubFilePath builds a .sub path and
 * creates its folders through checkNewTemp.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace FormatDef
{
    class getpara
    {
        [System.Runtime.InteropServices.DllImport("kernel32")]
        private static extern long GetPrivateProfileString(string section,
        string key, string def, StringBuilder retVal,int size, string filePath);
        [System.Runtime.InteropServices.DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section,
            string key, string val, string filePath);

        /// <summary>
        /// strServerIp, strDatabase, strDbUser and stoken stay empty until GetIni(0) runs; a key
        /// missing from db.ini then gives the text "false", not an empty string.
        /// </summary>
        public static string strServerIp = "";
        public static string strDatabase = "";
        public static string strDbUser = "";
        public static string strDbPass = "";
        public static string stoken = "";
        public static string sslid = "";
        public static List<string> kmdm=new List<string>();
        public static List<string> kmmc = new List<string>();

        public static string scurkmdm = "";
        public static string scurkmmc = "";
        public static string scurksdm = "";
        public static string scurksmc = "";

        public static int istxsl = 1;
        public static bool bopen=false;
        public static string sqyyhms = "0";
        public static string slzxms = "0";
        
        public static string ScanFilePath = "";
        /// <summary>
        /// ReviseOcr's OK handler overwrites ocrused and ocrscore with the values it just saved;
        /// ocrscore is 0 whenever ocrused is not 1.
        /// </summary>
        public static byte ocrregcnt=1;
        public static byte ocrused=1;
        public static byte ocrscore=1;
        public static int OcrId=-1;

        public static bool bdykzyq = false;
        public static bool btime1 = false;
        public static bool byzxml = false;

        public static int idtkh = 1754;
        public static int idtkw = 2479;
        public static int iomrdylx = 0;
        public static string NOMAX_def="0";
        
        /// <summary>
        /// Only flag 0 reads anything. Other flags do nothing, and the result is always true, so a
        /// missing ini file is not reported.
        /// </summary>
        public static bool GetIni(int flag)
        {
            // One 500-character buffer is reused by every read; each call overwrites it, and
            // longer values come back truncated.
            StringBuilder str = new StringBuilder(500);
            if (flag == 0)
            {
                GetPrivateProfileString("CONNECTION",
                "stoken", "false", str, 500, Application.StartupPath + "\\db.ini");
                stoken = str.ToString();

                GetPrivateProfileString("CONNECTION",
                "strDbUser", "false", str, 500, Application.StartupPath + "\\db.ini");
                strDbUser = str.ToString();

                GetPrivateProfileString("CONNECTION",
                "strDatabase", "false", str, 500, Application.StartupPath + "\\db.ini");
                strDatabase = str.ToString();

                GetPrivateProfileString("CONNECTION",
                "server", "false", str, 500, Application.StartupPath + "\\db.ini");
                strServerIp = str.ToString();
                // An https server address sets the process-wide ServicePointManager protocol list
                // to the four listed versions.
                if (strServerIp.Contains("https:"))
                    System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Ssl3 | System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;

                GetPrivateProfileString("NOMAX",
                "def", "false", str, 500, Application.StartupPath + "\\db.ini");
                NOMAX_def = str.ToString();

                //图像服务器类型与对象存储参数: 扫描程序写在 para.ini 的 [connect]
                string spara = Application.StartupPath + "\\para.ini";
                // Each para.ini read defaults to the field's current value, so a missing key
                // leaves the existing HTTPScan.aloss setting unchanged.
                GetPrivateProfileString("connect", "fwqlx", HTTPScan.aloss.sfwqlx, str, 500, spara);
                HTTPScan.aloss.sfwqlx = str.ToString();
                GetPrivateProfileString("connect", "endpoint", HTTPScan.aloss.endpoint, str, 500, spara);
                HTTPScan.aloss.endpoint = str.ToString();
                GetPrivateProfileString("connect", "innerendpoint", HTTPScan.aloss.innerendpoint, str, 500, spara);
                HTTPScan.aloss.innerendpoint = str.ToString();
                GetPrivateProfileString("connect", "bucketName", HTTPScan.aloss.bucketName, str, 500, spara);
                HTTPScan.aloss.bucketName = str.ToString();
                GetPrivateProfileString("connect", "ossprename", HTTPScan.aloss.ossprename, str, 500, spara);
                HTTPScan.aloss.ossprename = str.ToString();
                GetPrivateProfileString("connect", "accessKeyId", HTTPScan.aloss.accessKeyId, str, 500, spara);
                HTTPScan.aloss.accessKeyId = str.ToString();
                GetPrivateProfileString("connect", "accessKeySecretm", HTTPScan.aloss.accessKeySecretm, str, 500, spara);
                HTTPScan.aloss.accessKeySecretm = str.ToString();
                // accessKeyId is read first because DeAESStr takes it with the stored cipher text.
                // An empty entry skips the call and leaves accessKeySecret as it was.
                if (HTTPScan.aloss.accessKeySecretm != "")
                    HTTPScan.aloss.accessKeySecret = HTTPScan.aloss.DeAESStr(HTTPScan.aloss.accessKeySecretm, HTTPScan.aloss.accessKeyId);
            }
            return true;
        }
        /// <summary>
        /// Encrypts str with DES in ECB mode, using the UTF-8 bytes of key, and returns lowercase
        /// hex. The default PKCS7 padding makes an 8-byte input 16 cipher bytes, or 32 hex
        /// characters. The key must be exactly 8 bytes or the Key assignment throws.
        /// </summary>
        public static string DES(string str,string key)
        {
            System.Security.Cryptography.DESCryptoServiceProvider des = new System.Security.Cryptography.DESCryptoServiceProvider();
            byte[] inputByteArray = Encoding.GetEncoding("UTF-8").GetBytes(str);
            des.Mode = System.Security.Cryptography.CipherMode.ECB;
            des.Key = UTF8Encoding.UTF8.GetBytes(key);
            des.IV = UTF8Encoding.UTF8.GetBytes(key);
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            System.Security.Cryptography.CryptoStream cs = new System.Security.Cryptography.CryptoStream(ms, des.CreateEncryptor(), System.Security.Cryptography.CryptoStreamMode.Write);
            cs.Write(inputByteArray, 0, inputByteArray.Length);
            cs.FlushFinalBlock();
            StringBuilder ret = new StringBuilder();
            foreach (byte b in ms.ToArray())
            {
                ret.AppendFormat("{0:X2}", b);
            }
            ret.ToString();
            return ret.ToString().ToLower();
        }

        /// <summary>
        /// Creates filePath if absent. A failure is shown in a message box and swallowed, so
        /// callers carry on without the folder.
        /// </summary>
        public static void checkNewTemp(string filePath)
        {
            try
            {
                if (!System.IO.Directory.Exists(filePath))
                    System.IO.Directory.CreateDirectory(filePath);
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("创建文件夹失败! 错误:" + ex);
            }
        }
        /// <summary>
        /// Returns sdir + key + \ + sdtkid + .sub, so sdir must end with a backslash. For example,
        /// C:\f\, k and 7 give C:\f\k\7.sub. The loop creates C:\, C:\f\ and C:\f\k\ when missing
        /// and skips the last piece, the file name.
        /// </summary>
        public static string GetSubFilePath(string sdir,string key,string sdtkid)
        {
            string spath = "";
            string tempstr = "";
            spath = sdir + key + "\\" + sdtkid+".sub";
            string[] list = spath.Split('\\');
            for (int i = 0; i < list.Length - 1; i++)
            {
                tempstr = "";
                for (int j = 0; j < i+1; j++)
                {
                    tempstr = tempstr + list[j] + "\\";
                }
                checkNewTemp(tempstr);
            }
            return spath;
        }
        public static string ssubfilename="";
        public static string sdtkid = "";
        public static string sdtkewm = "";
        public static string sdtkxx = "";
        public static string sdtklx = "";
        /// <summary>
        /// Writes sdr under key sscr in section sduan of db.ini in the startup folder; failures are
        /// not reported.
        /// </summary>
        public static void WriteIni(string sduan, string sscr, string sdr)
        {
            WritePrivateProfileString(sduan,
                    sscr, sdr, Application.StartupPath + "\\db.ini");
        }
    }
}

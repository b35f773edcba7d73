using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace HTTPScan
{
    public partial class FormMain : Form
    {
        private static JObject postsql(string sservice, string smysql)
        {
            string surl = string.Format("{0}/CloudMarking/{1}", getpara.strServerIp, sservice);
            string spostString = string.Format("yhzh={0}&token={1}&sql={2}", getpara.strDbUser, getpara.stoken, smysql);
            if (getpara.bencryption)
            {
                smysql = getpara.DES(smysql, "YOUR_KEY");
                spostString = string.Format("yhzh={0}&token={1}&sql={2}&encryption=1", getpara.strDbUser, getpara.stoken, smysql);
            }
            byte[] bpostData = Encoding.UTF8.GetBytes(spostString);
            WebClient webClient = new WebClient();
            webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
            byte[] bresponseData = webClient.UploadData(surl, "POST", bpostData);
            JObject JO = JsonConvert.DeserializeObject(Encoding.UTF8.GetString(bresponseData)) as JObject;
            if ((string)JO["res"] != "True")
            {
                MessageBox.Show((string)JO["msg"]);
                return null;
            }
            return JO;
        }

        private static int getjs(string smysql)
        {
            JObject JO = postsql("webService_select.do", smysql);
            if (JO == null) return 0;
            JArray resultarr = (JArray)JO["result"];
            if (resultarr.Count == 0) return 0;
            return Convert.ToInt32(resultarr[0]["JS"].ToString());
        }

        //扫描表记录数(不含作废和样张)
        public static int getsmbsl(string sksdm, string skmdm)
        {
            return getjs(string.Format("select count(*) as JS from {0}.t_{1}_{2}_smb where sbbz < '3'", getpara.strDatabase, sksdm, skmdm));
        }

        //成绩表已扫描考生数
        public static int getkmcjbyssl(string sksdm, string skmdm)
        {
            return getjs(string.Format("select count(*) as JS from {0}.t_{1}_{2}_kmcjb where smzt <> '0'", getpara.strDatabase, sksdm, skmdm));
        }

        //当前科目已有的格式图像数，0表示还未上传格式
        public static int getgsxx()
        {
            return getjs(string.Format("select IFNULL(MAX(TXSL),0) as JS from {0}.t_{1}_gsdyxxb where KMDM = '{2}'", getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm.Replace("\\", "\\\\").Replace("'", "''")));
        }

        public static bool executesqls(List<string> ssqls)
        {
            string smysql = "";
            foreach (string s in ssqls)
            {
                smysql += s + "@#$#@";
            }
            return postsql("webService_updates.do", smysql) != null;
        }
    }
}

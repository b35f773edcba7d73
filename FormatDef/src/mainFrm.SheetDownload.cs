/*
 * Looks up an answer-sheet record on the server by its QR-code string. When flag is not 0, it also
 * downloads every page image and passes the sheet description to DefDll.readjson. The SELECT is
 * DES-encrypted through getpara.DES and posted with encryption=1 to webService_select.do through
 * the shared webClient, and the res, msg and result fields of the JSON reply decide the outcome.
 * The record's id, QR string and description are stored in getpara before any download starts, so
 * they stay set even if a later step fails. Returns -1 when the lookup fails, -2 when a download
 * or readjson fails, and otherwise twice the DTKZS value.
 */
using System;
using System.IO.Ports;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using System.Text;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace FormatDef
{
	public partial class mainFrm : Form
	{ 

        //--根据二维码获取答题卡数量信息 flag=0 只获取答题卡张数信息  flag=1 下载答题卡图像 并获取答题卡尺寸信息
        private int getdtkysbyewm(string sewm, int flag)
        {
            int num = 2, kwmawxh = 0, ndtksbfs = 0;
            string stpath;
            string sdtkid = "";
            string sgjzwzxx = "";
            string sdtkxx = "";
            string skgtwzxx = "";
            string szgtwzxx = "";
            string sxzbz = "";

            try
            {
                // Backslashes and single quotes are doubled so the QR text can sit inside the
                // quoted literal of the query.
                string sewmsql = (sewm ?? "").Replace("\\", "\\\\").Replace("'", "''");
                smysql = string.Format("select * from db_master.t_dtkxxb  where EWM = '{0}'", sewmsql);
                surl = string.Format("{0}/CloudMarking/webService_select.do", getpara.strServerIp);
                spostString = string.Format("yhzh={0}&token={1}&sql={2}", getpara.strDbUser, getpara.stoken, smysql);
                smysql = getpara.DES(smysql, "KEY_HERE");
                spostString = string.Format("yhzh={0}&token={1}&sql={2}&encryption=1", getpara.strDbUser, getpara.stoken, smysql);
                bpostData = System.Text.Encoding.UTF8.GetBytes(spostString);
                webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                
                bresponseData = webClient.UploadData(surl, "POST", bpostData);
                srcString = System.Text.Encoding.UTF8.GetString(bresponseData);
                jsonStr = srcString;
                JO = JsonConvert.DeserializeObject(jsonStr) as JObject;
                resultarr = (JArray)JO["result"];
                sres = (string)JO["res"];
                smsg = (string)JO["msg"];

                // The server reports success as the text "True"; any other value shows msg and
                // returns -1. An empty result array throws at the index below, and the catch also
                // turns that into -1.
                if (sres != "True")
                {
                    MessageBox.Show(smsg);
                    return -1;
                }
                else
                {
                    JObject jo = (JObject)resultarr[0];
                    skgtwzxx = jo["KGTWZXX"].ToString();
                    szgtwzxx = jo["ZGTWZXX"].ToString();
                    sgjzwzxx = jo["GJZWZXX"].ToString();
                    // num is DTKZS doubled, e.g. DTKZS = 2 gives 4. It is both the return value
                    // and the number of pages to download.
                    num = Convert.ToInt32(jo["DTKZS"].ToString()) * 2;
                    Convert.ToInt32(jo["DTKYS"].ToString());
                    kwmawxh = Convert.ToInt32(jo["KHWS"].ToString());
                    ndtksbfs = Convert.ToInt32(jo["DTKSBFS"].ToString()); //答题卡纠偏描点数
                    // KHWS and DTKSBFS are appended to the GJZWZXX text as "khws,dtksbfs|".
                    sgjzwzxx = string.Format("{0}{1},{2}|", sgjzwzxx, kwmawxh, ndtksbfs);
                    sdtkxx = jo["DTKXX"].ToString();
                    sxzbz = jo["XZBZ"].ToString();
                    getpara.sdtkid = jo["DTKID"].ToString();
                    getpara.sdtkewm = sewm;
                    getpara.sdtkxx = sdtkxx;
                    sdtkid = getpara.sdtkid;
                }

            }
            catch
            {
                return -1;
            }
            // With flag 0 the method stops after the lookup: no image download and no readjson
            // call.
            if (flag == 0) 
            {
                return num;
            }

            // num is always even here, so (num + 1) / 2 * 2 equals num; with num = 4, pages 1 to 4
            // are requested. An exception on any page shows a message and abandons the remaining
            // pages with -2.
            for (int i = 0; i < ((num + 1) / 2 * 2); i++)
            {
                surl = string.Format("{0}/CloudMarking/getDtkImage.do", getpara.strServerIp);
                spostString = string.Format("yhzh={0}&token={1}&dtkid={2}&&pagenum={3}", getpara.strDbUser,
                                            getpara.stoken, sdtkid, i+ 1);
                try
                {
                    bpostData = System.Text.Encoding.UTF8.GetBytes(spostString);
                    webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                    bresponseData = webClient.UploadData(surl, "POST", bpostData);
                    // Each page is saved twice under tmpimg in the startup folder: once named by
                    // sheet id and page number, once as tmp_<page>.jpg.
                    stpath = String.Format(@"{0}\tmpimg\{1}_{2}.jpg", Application.StartupPath, sdtkid, i+1);
                    LoadDll.Save_File(stpath, bresponseData, bresponseData.Length);
                    stpath = String.Format(@"{0}\tmpimg\tmp_{1}.jpg", Application.StartupPath, i + 1);
                    LoadDll.Save_File(stpath, bresponseData, bresponseData.Length);
                }
                catch (Exception)
                {
                    MessageBox.Show("下载制卡图像失败");
                    return -2;
                }
            }
            string filmgname = Application.StartupPath + @"\tmpimg\tmp.sub";
            // Passes the description, the sheet id and the tmp.sub path to readjson; a negative
            // result is treated as a failed parse.
            int res = DefDll.readjson(sdtkxx, sdtkid, filmgname);
            if (res < 0)
            {
                MessageBox.Show("解析答题卡信息失败!");
                return -2;
            }

            return num;
        }

    }
}

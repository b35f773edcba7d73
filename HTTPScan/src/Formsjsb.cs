/*
 * Runs SQL queries against a remote marking service over HTTP, shows recognition records for the
 * current exam and subject in two grids, and lets the user correct a record's candidate key
 * through an ErrKeyImg dialog. Every query method takes the same path: it formats SQL with
 * getpara.strDatabase, scurksdm and scurkmdm, POSTs it as a form to
 * /CloudMarking/webService_select.do on the shared webClient, parses the JSON reply and, when res
 * is "True", adds one grid row per result element. The request and reply fields are scratch state
 * that each call overwrites. ErrKeyImgShow reads the columns a loader filled, so a loader must run
 * first, and it only appends SQL to pstrSqls. getkmxx pushes subject settings into getpara and
 * other shared classes and saves them with getpara.WriteIni2.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows.Forms;

namespace HTTPScan
{
	public partial class Formsjsb : Form
	{
		private string stxdir = "";

		/// <summary>
		/// Scratch state for the current request: the SQL text, the service URL, the form body, the
		/// raw reply, the parsed reply and its res, msg and result parts. Every query method
		/// overwrites these, so they hold only the latest call's values.
		/// </summary>
		private string smysql = "";

		private string surl = "";

		private string spostString = "";

		/// <summary>
		/// One WebClient serves every request of the form, and UploadData blocks until the reply
		/// arrives.
		/// </summary>
		private WebClient webClient = new WebClient();

		private string srcString = "";

		private string jsonStr = "";

		private string sres = "";

		private string smsg = "";

		/// <summary>
		/// SQL statements that ErrKeyImgShow appends, in the order it builds them.
		/// </summary>
		private List<string> pstrSqls = new List<string>();

		/// <summary>
		/// Value that getkmxx returns. Because it is a field, it keeps the last value read, so a
		/// later call that fails returns that earlier value.
		/// </summary>
		private string sdtklx = "";

		/// <summary>
		/// Image-server address, IP and port that getkmxx reads and copies into getpara.
		/// </summary>
		private string skmtxdz = "";

		private string skmtxfwqip = "";

		private string skmtxfwqdk = "";

		private List<string> zgtstbh = new List<string>();

		private List<string> zgtstmc = new List<string>();

		private List<string> zgtstfs = new List<string>();

		private List<string> zgtstqy = new List<string>();

		private List<string> zgtstwz = new List<string>();

		private List<string> zgtstqys = new List<string>();

		private string sbdgsname = "";

		private byte[] bpostData;

		private byte[] bresponseData;

		private JObject JO;

		private JArray resultarr;

		private bool btjflag = false;

		/// <summary>
		/// Holds errKeyImg.iqbqx, read both before and after the dialog runs.
		/// </summary>
		private int issqx = 0;

		/// <summary>
		/// The vvalue and hvalue of the last ErrKeyImg dialog are handed to the next one, so each
		/// dialog starts where the previous one ended. Both start at 0.
		/// </summary>
		private int ipavval = 0;

		private int ipahval = 0;

		/// <summary>
		/// Result of gettxsl, reset to 0 at the start of each call.
		/// </summary>
		private int itxsl = 0;

		private List<System.Drawing.Imaging.PixelFormat> indexedPixelFormats = new List<System.Drawing.Imaging.PixelFormat> { System.Drawing.Imaging.PixelFormat.Undefined, System.Drawing.Imaging.PixelFormat.DontCare, System.Drawing.Imaging.PixelFormat.Format16bppArgb1555, System.Drawing.Imaging.PixelFormat.Format1bppIndexed, System.Drawing.Imaging.PixelFormat.Format4bppIndexed, System.Drawing.Imaging.PixelFormat.Format8bppIndexed };

		public Formsjsb()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Doubles every backslash and every single quote so a value can sit inside a '...' SQL
		/// literal. For example, O'Neil\x becomes O''Neil\\x. Null comes back as null, which
		/// string.Format renders as an empty string, giving ''.
		/// </summary>
		private static string EscapeSqlValue(string value)
		{
			if (value == null)
			{
				return value;
			}
			return value.Replace("\\", "\\\\").Replace("'", "''");
		}

		/// <summary>
		/// Adds a dataGridView1 row for every smb record with sbbz = '2' and dybz = '0'. Only the
		/// BMH value is shown.
		/// </summary>
		private void getsbcwjl()
		{
			smysql = string.Format("select * from {0}.t_{1}_{2}_smb where sbbz = '2' and dybz = '0'  ", getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm);
			surl = string.Format("{0}/CloudMarking/webService_select.do", getpara.strServerIp);
			spostString = string.Format("yhzh={0}&token={1}&sql={2}", getpara.strDbUser, getpara.stoken, smysql);
			// When getpara.bencryption is set, the SQL text is passed through getpara.DES and the
			// body is rebuilt with encryption=1, replacing the plain body built just above.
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
			// The reply must be a JSON object with res, msg and result. The explicit string cast
			// turns a JSON true into "True", so either a boolean or the text "True" passes the
			// check below.
			JO = JsonConvert.DeserializeObject(jsonStr) as JObject;
			resultarr = (JArray)JO["result"];
			sres = (string)JO["res"];
			smsg = (string)JO["msg"];
			// On failure the server message is shown and no rows are added; rows already in the
			// grid stay.
			if (sres != "True")
			{
				MessageBox.Show(smsg);
				return;
			}
			// Each element of result must be an object with a BMH field.
			for (int i = 0; i < resultarr.Count; i++)
			{
				JObject val = (JObject)resultarr[i];
				string sbh = val["BMH"].ToString();
				val["SBKSH"].ToString();
				val["SBOMR"].ToString();
				val["SBQK"].ToString();
				int aa = dataGridView1.Rows.Add();
				dataGridView1.Rows[aa].Cells[0].Value = sbh;
				// Columns 1 to 8 get empty strings instead of staying null because ErrKeyImgShow
				// calls ToString on cells 0 to 8 of the row it opens.
				dataGridView1.Rows[aa].Cells[1].Value = "";
				dataGridView1.Rows[aa].Cells[2].Value = "";
				dataGridView1.Rows[aa].Cells[3].Value = "";
				dataGridView1.Rows[aa].Cells[4].Value = "";
				dataGridView1.Rows[aa].Cells[5].Value = "";
				dataGridView1.Rows[aa].Cells[6].Value = "";
				dataGridView1.Rows[aa].Cells[7].Value = "";
				dataGridView1.Rows[aa].Cells[8].Value = "";
			}
		}

		/// <summary>
		/// Lists smb records with dybz = '0'. They are limited to sbbz = '1' unless getpara.bsbksh
		/// is set; then any sbbz below '3' in text order is included, which for single-character
		/// codes means '0', '1' and '2'.
		/// </summary>
		private void getwdyjl()
		{
			smysql = ((!getpara.bsbksh) ? string.Format("select * from {0}.t_{1}_{2}_smb where dybz = '0' and sbbz = '1'", getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm) : string.Format("select * from {0}.t_{1}_{2}_smb where dybz = '0' and sbbz < '3'", getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm));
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
			JO = JsonConvert.DeserializeObject(jsonStr) as JObject;
			resultarr = (JArray)JO["result"];
			sres = (string)JO["res"];
			smsg = (string)JO["msg"];
			if (sres != "True")
			{
				MessageBox.Show(smsg);
				return;
			}
			for (int i = 0; i < resultarr.Count; i++)
			{
				JObject val = (JObject)resultarr[i];
				string sbh = val["BMH"].ToString();
				string sksh = val["SBKSH"].ToString();
				string spj = val["SBOMR"].ToString();
				string sqk = val["SBQK"].ToString();
				string omrh = "";
				string omrkxd = "";
				// SBOCR and SBOCRKXD may be absent. The indexer then yields null, ToString throws
				// and the catch leaves the remaining values empty. If SBOCR exists but SBOCRKXD
				// does not, omrh keeps its value and omrkxd stays empty. SMYH is read outside the
				// try, so a record without it stops the loop with an exception.
				try
				{
					omrh = val["SBOCR"].ToString();
					omrkxd = val["SBOCRKXD"].ToString();
				}
				catch
				{
				}
				// Only columns 0 to 6 are set here.
				int aa = dataGridView1.Rows.Add();
				dataGridView1.Rows[aa].Cells[0].Value = sbh;
				dataGridView1.Rows[aa].Cells[1].Value = sksh;
				dataGridView1.Rows[aa].Cells[2].Value = spj;
				dataGridView1.Rows[aa].Cells[3].Value = sqk;
				dataGridView1.Rows[aa].Cells[4].Value = val["SMYH"].ToString();
				dataGridView1.Rows[aa].Cells[5].Value = omrh;
				dataGridView1.Rows[aa].Cells[6].Value = omrkxd;
			}
		}

		/// <summary>
		/// Lists smb records with sbbz = '3' other than bmh 'sample' and fills all nine columns,
		/// with SBBZ in column 7 and SBSJLX in column 8.
		/// </summary>
		private void getyzf()
		{
			smysql = string.Format("select * from {0}.t_{1}_{2}_smb where sbbz = '3'  and bmh not in ('sample') ", getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm);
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
			JO = JsonConvert.DeserializeObject(jsonStr) as JObject;
			resultarr = (JArray)JO["result"];
			sres = (string)JO["res"];
			smsg = (string)JO["msg"];
			if (sres != "True")
			{
				MessageBox.Show(smsg);
				return;
			}
			for (int i = 0; i < resultarr.Count; i++)
			{
				JObject val = (JObject)resultarr[i];
				string sbh = val["BMH"].ToString();
				string sksh = val["SBKSH"].ToString();
				string spj = val["SBOMR"].ToString();
				string sqk = val["SBQK"].ToString();
				string sbbz = val["SBBZ"].ToString();
				string omrh = "";
				string omrkxd = "";
				string omrlx = "";
				// The optional fields are read in order, so one missing field leaves itself and
				// every later field empty. For example, with SBOCRKXD absent, omrlx stays empty
				// even if SBSJLX is present.
				try
				{
					omrh = val["SBOCR"].ToString();
					omrkxd = val["SBOCRKXD"].ToString();
					omrlx = val["SBSJLX"].ToString();
				}
				catch
				{
				}
				int aa = dataGridView1.Rows.Add();
				dataGridView1.Rows[aa].Cells[0].Value = sbh;
				dataGridView1.Rows[aa].Cells[1].Value = sksh;
				dataGridView1.Rows[aa].Cells[2].Value = spj;
				dataGridView1.Rows[aa].Cells[3].Value = sqk;
				dataGridView1.Rows[aa].Cells[4].Value = val["SMYH"].ToString();
				dataGridView1.Rows[aa].Cells[5].Value = omrh;
				dataGridView1.Rows[aa].Cells[6].Value = omrkxd;
				dataGridView1.Rows[aa].Cells[7].Value = sbbz;
				dataGridView1.Rows[aa].Cells[8].Value = omrlx;
			}
		}

		/// <summary>
		/// Refills dataGridView2 from a join of kmcjb and smb on bmh, keeping rows whose smb.sbbz_h
		/// is '2' or whose omr_h is '*'.
		/// </summary>
		private void omr_h_js()
		{
			dataGridView2.Rows.Clear();
			// When the user has no zzdm of their own but getpara.zzdmofxq is not empty, rows are
			// limited to FormMain2.szzdmofxq. That value is pasted directly after "in", so it must
			// already be a parenthesized, quoted list.
			if (getpara.scuruserzzdm == "" && getpara.zzdmofxq.Count > 0)
			{
				smysql = string.Format("select a.ksh,a.bmh,a.xm ,a.kc,a.zh,a.zzdm,a.smzt,a.bj from {0}.t_{1}_{2}_kmcjb a, {0}.t_{1}_{2}_smb b where a.bmh = b.bmh and (b.sbbz_h ='2' or omr_h = '*') and a.zzdm in {3} ", getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, FormMain2.szzdmofxq);
			}
			else
			{
				smysql = string.Format("select a.ksh,a.bmh,a.xm ,a.kc,a.zh,a.zzdm,a.smzt,a.bj from {0}.t_{1}_{2}_kmcjb a, {0}.t_{1}_{2}_smb b where a.bmh = b.bmh and (b.sbbz_h ='2' or omr_h = '*') ", getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm);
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
			JO = JsonConvert.DeserializeObject(jsonStr) as JObject;
			resultarr = (JArray)JO["result"];
			sres = (string)JO["res"];
			smsg = (string)JO["msg"];
			if (sres != "True")
			{
				MessageBox.Show(smsg);
				return;
			}
			for (int i = 0; i < resultarr.Count; i++)
			{
				JObject val = (JObject)resultarr[i];
				// bmh is always read. The other candidate fields are filled only when
				// getpara.bsbksh is set; otherwise those cells stay empty and the checkbox is
				// false.
				string sbmh = val["bmh"].ToString();
				string sksh = "";
				string sxm = "";
				string skc = "";
				string szh = "";
				string szzdm = "";
				string sbj = "";
				string szzmc = "";
				string ssmzt = "";
				if (getpara.bsbksh)
				{
					sksh = val["ksh"].ToString();
					sxm = val["xm"].ToString();
					skc = val["kc"].ToString();
					szh = val["zh"].ToString();
					szzdm = val["zzdm"].ToString();
					szzmc = getzzmc(szzdm);
					sbj = val["bj"].ToString();
					ssmzt = val["smzt"].ToString();
				}
				int aa = dataGridView2.Rows.Add();
				dataGridView2.Rows[aa].Cells[0].Value = sksh;
				dataGridView2.Rows[aa].Cells[1].Value = sxm;
				dataGridView2.Rows[aa].Cells[2].Value = sbmh;
				// An smzt of '1' checks column 3; any other value, including empty, leaves it
				// unchecked.
				if (ssmzt == "1")
				{
					dataGridView2.Rows[aa].Cells[3].Value = true;
				}
				else
				{
					dataGridView2.Rows[aa].Cells[3].Value = false;
				}
				dataGridView2.Rows[aa].Cells[4].Value = szzmc;
				dataGridView2.Rows[aa].Cells[5].Value = sbj;
				dataGridView2.Rows[aa].Cells[6].Value = skc;
				dataGridView2.Rows[aa].Cells[7].Value = szh;
				dataGridView2.Rows[aa].Cells[8].Value = "";
			}
		}

		/// <summary>
		/// Lists smb records with sbbz below '3' whose bmh has no kmcjb row with smzt above '0'. It
		/// fills the same nine columns as getyzf.
		/// </summary>
		private void getwdyjl2()
		{
			smysql = string.Format("select * from {0}.t_{1}_{2}_smb where sbbz < '3'   and bmh not in (select bmh from {0}.t_{1}_{2}_kmcjb where smzt >'0') ", getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm);
			if (getpara.scuruserzzdm == "")
			{
				smysql = string.Format("select * from {0}.t_{1}_{2}_smb where sbbz < '3'  and bmh not in (select bmh from {0}.t_{1}_{2}_kmcjb where smzt >'0') ", getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm);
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
			JO = JsonConvert.DeserializeObject(jsonStr) as JObject;
			resultarr = (JArray)JO["result"];
			sres = (string)JO["res"];
			smsg = (string)JO["msg"];
			if (sres != "True")
			{
				MessageBox.Show(smsg);
				return;
			}
			for (int i = 0; i < resultarr.Count; i++)
			{
				JObject val = (JObject)resultarr[i];
				string sbh = val["BMH"].ToString();
				string sksh = val["SBKSH"].ToString();
				string spj = val["SBOMR"].ToString();
				string sqk = val["SBQK"].ToString();
				string sbbz = val["SBBZ"].ToString();
				string omrh = "";
				string omrkxd = "";
				string omrlx = "";
				try
				{
					omrh = val["SBOCR"].ToString();
					omrkxd = val["SBOCRKXD"].ToString();
					omrlx = val["SBSJLX"].ToString();
				}
				catch
				{
				}
				int aa = dataGridView1.Rows.Add();
				dataGridView1.Rows[aa].Cells[0].Value = sbh;
				dataGridView1.Rows[aa].Cells[1].Value = sksh;
				dataGridView1.Rows[aa].Cells[2].Value = spj;
				dataGridView1.Rows[aa].Cells[3].Value = sqk;
				dataGridView1.Rows[aa].Cells[4].Value = val["SMYH"].ToString();
				dataGridView1.Rows[aa].Cells[5].Value = omrh;
				dataGridView1.Rows[aa].Cells[6].Value = omrkxd;
				dataGridView1.Rows[aa].Cells[7].Value = sbbz;
				dataGridView1.Rows[aa].Cells[8].Value = omrlx;
			}
		}

		/// <summary>
		/// Opens an ErrKeyImg dialog for row i of dataGridView1. On OK it writes the returned key
		/// into column 1 and appends the matching SQL updates to pstrSqls; it always returns 0.
		/// Every cell from 0 to 8 must hold a value, which the rows from getsbcwjl, getyzf and
		/// getwdyjl2 provide.
		/// </summary>
		public int ErrKeyImgShow(int i)
		{
			string[] kshParts = null;
			string ksh = "";
			// Only the part before the first ':' of column 1 goes to the dialog as errkey; a value
			// without ':' is passed whole.
			kshParts = dataGridView1.Rows[i].Cells[1].Value.ToString().Split(':');
			string sbh = dataGridView1.Rows[i].Cells[0].Value.ToString();
			string spjzd = dataGridView1.Rows[i].Cells[2].Value.ToString();
			string qkzl = dataGridView1.Rows[i].Cells[3].Value.ToString();
			string smyh = dataGridView1.Rows[i].Cells[4].Value.ToString();
			string omrh = dataGridView1.Rows[i].Cells[5].Value.ToString();
			string omrkxd = dataGridView1.Rows[i].Cells[6].Value.ToString();
			string sbbz = dataGridView1.Rows[i].Cells[7].Value.ToString();
			string timgttshbz = dataGridView1.Rows[i].Cells[8].Value.ToString();
			string smzt = "";
			// The kmcjb smzt is '1' when the smb sbbz is '1', and '2' for every other value.
			if (sbbz == "1")
			{
				smzt = "1";
			}
			else
			{
				smzt = "2";
			}
			// The image address is getpara.txfwqdz, a slash, and the relative path
			// sslid\ksdm\kmdm\sbh\sbh_full_1.jpg, so getkmxx must have set txfwqdz first.
			string StrPath = string.Format("{0}\\{1}\\{2}\\{3}\\{4}_full_1.jpg", getpara.sslid, getpara.scurksdm, getpara.scurkmdm, sbh, sbh);
			surl = string.Format("{0}/{1}", getpara.txfwqdz, StrPath);
			ErrKeyImg errKeyImg = new ErrKeyImg(sbh, surl);
			errKeyImg.errkey = kshParts[0];
			errKeyImg.vvalue = ipavval;
			errKeyImg.hvalue = ipahval;
			errKeyImg.Height = SystemInformation.PrimaryMonitorSize.Height - 100;
			errKeyImg.Width = SystemInformation.PrimaryMonitorSize.Width - 100;
			errKeyImg.iinsertflag = 0;
			// somrzjbz becomes '1' when any comma-separated item of the OMR string is exactly ".".
			// For example, "A,.,C" gives '1', while "A,B" and "A.,B" give '0'.
			string[] omrParts = spjzd.Split(',');
			string somrzjbz = "0";
			for (int n = 0; omrParts.Count() > n; n++)
			{
				if (omrParts[n] == ".")
				{
					somrzjbz = "1";
					break;
				}
			}
			issqx = errKeyImg.iqbqx;
			if (errKeyImg.ShowDialog() == DialogResult.OK)
			{
				ksh = errKeyImg.key;
				ipavval = errKeyImg.vvalue;
				ipahval = errKeyImg.hvalue;
				dataGridView1.Rows[i].Cells[1].Value = ksh;
				// Every value placed inside quotes is escaped. somrzjbz and smzt are fixed digits
				// and go in as they are.
				string sqlksh = EscapeSqlValue(ksh);
				string sqlsbh = EscapeSqlValue(sbh);
				string sqlspjzd = EscapeSqlValue(spjzd);
				string sqlqkzl = EscapeSqlValue(qkzl);
				string sqlsmyh = EscapeSqlValue(smyh);
				string sqlomrh = EscapeSqlValue(omrh);
				string sqlomrkxd = EscapeSqlValue(omrkxd);
				// When the dialog sets iinsertflag, a kmcjb row is inserted first, with the key as
				// both KSID and KSH, so the update below that matches on ksh has a row to change.
				if (errKeyImg.iinsertflag == 1)
				{
					smysql = string.Format("insert {0}.t_{1}_{2}_kmcjb (KSID,KSH,XM,ZZDM,BJ) values ('{3}','{4}','{5}','{6}','{7}')", getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, sqlksh, sqlksh, EscapeSqlValue(errKeyImg.xm), EscapeSqlValue(errKeyImg.xxdm), EscapeSqlValue(errKeyImg.bjdm));
					pstrSqls.Add(smysql);
				}
				// The scanned record is marked dybz = '1'.
				smysql = string.Format("Update {0}.t_{1}_{2}_smb set dybz = '1' where bmh = '{3}'", getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, sqlsbh);
				pstrSqls.Add(smysql);
				// Without an OCR value the update leaves ocr and ocrkxd untouched; with one, both
				// are written too. gjzzjbz is always set to '1'.
				if (omrh == "")
				{
					smysql = string.Format("Update {0}.t_{1}_{2}_kmcjb set bmh = '{3}',omr = '{4}',qkbz = '{5}',gjzzjbz = '1',omrzjbz ='{7}',smyh = '{8}' ,smzt = '{9}' where ksh = '{6}'", getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, sqlsbh, sqlspjzd, sqlqkzl, sqlksh, somrzjbz, sqlsmyh, smzt);
				}
				else
				{
					smysql = string.Format("Update {0}.t_{1}_{2}_kmcjb set bmh = '{3}',omr = '{4}',ocr = '{9}',ocrkxd = '{10}',qkbz = '{5}',gjzzjbz = '1',omrzjbz ='{7}',smyh = '{8}',smzt = '{11}' where ksh = '{6}'", getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, sqlsbh, sqlspjzd, sqlqkzl, sqlksh, somrzjbz, sqlsmyh, sqlomrh, sqlomrkxd, smzt);
				}
				pstrSqls.Add(smysql);
				// When the dialog reports smzt '1', the record under errKeyImg.ybmh gets dybz =
				// '0' again. When sqyyhms is also '0', that record's pyrw ksh is cleared as well.
				if (errKeyImg.smzt == "1")
				{
					smysql = string.Format("Update {0}.t_{1}_{2}_smb set dybz = '0' where bmh = '{3}'", getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, EscapeSqlValue(errKeyImg.ybmh));
					pstrSqls.Add(smysql);
					if (getpara.sqyyhms == "0")
					{
						smysql = string.Format("update {0}.t_{1}_{2}_pyrw set ksh = '' where bmh = '{3}'", getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, EscapeSqlValue(errKeyImg.ybmh));
						pstrSqls.Add(smysql);
					}
				}
				// pyrw gets the new key for any sqyyhms other than '1'. getkmxx sets sqyyhms to
				// '1' when ZGTPYFS is 3.
				if (getpara.sqyyhms != "1")
				{
					smysql = string.Format("update {0}.t_{1}_{2}_pyrw set ksh = '{3}' where bmh = '{4}'", getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, sqlksh, sqlsbh);
					pstrSqls.Add(smysql);
				}
				// sjlx is written only when column 8 holds a value.
				if (timgttshbz != "")
				{
					smysql = string.Format("Update {0}.t_{1}_{2}_kmcjb set sjlx = '{3}' where ksh = '{4}' ", getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, EscapeSqlValue(timgttshbz), sqlksh);
					pstrSqls.Add(smysql);
				}
			}
			else
			{
				// On cancel nothing is queued; only the two carried values are kept.
				ipavval = errKeyImg.vvalue;
				ipahval = errKeyImg.hvalue;
			}
			issqx = errKeyImg.iqbqx;
			return 0;
		}

		/// <summary>
		/// Opens an ErrKeyImg dialog to view the image for the bmh in row i of dataGridView2.
		/// Nothing is written back to the grid or queued, and it always returns 0.
		/// </summary>
		public int ErrKeyImgShow2(int i)
		{
			string[] kshParts = null;
			string sxm = "";
			kshParts = dataGridView2.Rows[i].Cells[0].Value.ToString().Split(':');
			// Column 1 may be null, so its read is guarded and sxm stays empty in that case.
			try
			{
				sxm = dataGridView2.Rows[i].Cells[1].Value.ToString();
			}
			catch (Exception)
			{
			}
			string rowvalue = dataGridView2.Rows[i].Cells[2].Value.ToString();
			// A row without a bmh has no image to open, so the method returns at once.
			if (rowvalue == "")
			{
				return 0;
			}
			string StrPath = string.Format("{0}\\{1}\\{2}\\{3}\\{4}_full_1.jpg", getpara.sslid, getpara.scurksdm, getpara.scurkmdm, rowvalue, rowvalue);
			surl = string.Format("{0}/{1}", getpara.txfwqdz, StrPath);
			ErrKeyImg errKeyImg = new ErrKeyImg(rowvalue, surl);
			errKeyImg.errkey = kshParts[0];
			errKeyImg.xm = sxm;
			errKeyImg.vvalue = ipavval;
			errKeyImg.hvalue = ipahval;
			issqx = errKeyImg.iqbqx;
			// Unlike ErrKeyImgShow, this keeps the carried values only when the dialog ends with
			// something other than OK.
			if (errKeyImg.ShowDialog() != DialogResult.OK)
			{
				ipavval = errKeyImg.vvalue;
				ipahval = errKeyImg.hvalue;
			}
			issqx = errKeyImg.iqbqx;
			return 0;
		}

		/// <summary>
		/// Reads TXSL from the gsdyxxb rows of the current subject. With several rows the last one
		/// wins, and with no rows or a failed reply it returns 0. A non-numeric TXSL throws from
		/// Convert.ToInt32.
		/// </summary>
		private int gettxsl()
		{
			itxsl = 0;
			smysql = string.Format("select * from {0}.t_{1}_gsdyxxb  where KMDM = '{2}'", getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm);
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
			JO = JsonConvert.DeserializeObject(jsonStr) as JObject;
			resultarr = (JArray)JO["result"];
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
					JObject val = (JObject)resultarr[i];
					itxsl = Convert.ToInt32(val["TXSL"].ToString());
				}
			}
			return itxsl;
		}

		/// <summary>
		/// Loads the current subject's kskm row, spreads its settings into getpara, gvar, aloss and
		/// FormScan, and saves them through getpara.WriteIni2. It returns the DTKGS value, or PYFS
		/// when DTKGS is missing.
		/// </summary>
		internal string getkmxx()
		{
			// Any exception, from the network call or from a missing required field, is shown in a
			// message box. The method then returns sdtklx as it stood, which may come from an
			// earlier call.
			try
			{
				smysql = string.Format("select * from {0}.t_{1}_kskm  where KMDM = '{2}'", getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm);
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
				JO = JsonConvert.DeserializeObject(jsonStr) as JObject;
				resultarr = (JArray)JO["result"];
				sres = (string)JO["res"];
				smsg = (string)JO["msg"];
				if (sres != "True")
				{
					MessageBox.Show(smsg);
				}
				else
				{
					// Each row overwrites the same settings, so with several rows the last one
					// wins, and WriteIni2 runs once per row.
					for (int i = 0; i < resultarr.Count; i++)
					{
						JObject val = (JObject)resultarr[i];
						skmtxdz = val["TXDZ"].ToString();
						skmtxfwqip = val["TXFWQIP"].ToString();
						skmtxfwqdk = val["TXFWQDK"].ToString();
						getpara.txfwqdz = skmtxdz;
						getpara.txfwqip = skmtxfwqip;
						getpara.txfwqdk = skmtxfwqdk;
						gvar.gip = getpara.txfwqip;
						gvar.gport = getpara.txfwqdk;
						try
						{
							// A missing DTKGS makes ToString throw on null, and the catch falls
							// back to PYFS.
							sdtklx = val["DTKGS"].ToString();
						}
						catch
						{
							sdtklx = val["PYFS"].ToString();
						}
						getpara.sZGTPYFS = val["ZGTPYFS"].ToString();
						// A ZGTPYFS of '3' sets sqyyhms to '1', '4' leaves it as it was, and any
						// other value sets it to '0'; for example, '2' gives '0'.
						if (val["ZGTPYFS"].ToString() == "3")
						{
							getpara.sqyyhms = "1";
						}
						else if (val["ZGTPYFS"].ToString() != "4")
						{
							getpara.sqyyhms = "0";
						}
						try
						{
							getpara.sRWFSFS = val["RWFPFS"].ToString();
						}
						catch
						{
						}
						// A TXFWQLX of '2' loads the storage settings and decrypts OSS_SECRET with
						// getpara.DeAESStr, using the access key id; any other value blanks them
						// all. A missing field abandons the rest of this block but keeps the
						// values already set.
						try
						{
							aloss.sfwqlx = val["TXFWQLX"].ToString();
							if (aloss.sfwqlx == "2")
							{
								aloss.endpoint = val["OSS_ENDPOINT"].ToString();
								aloss.innerendpoint = val["OSS_INNER_ENDPOINT"].ToString();
								aloss.bucketName = val["OSS_BUCKET"].ToString();
								aloss.ossprename = val["OSS_PRENAME"].ToString();
								aloss.accessKeyId = val["OSS_ACCESSKEY"].ToString();
								aloss.accessKeySecretm = val["OSS_SECRET"].ToString();
								aloss.accessKeySecret = getpara.DeAESStr(aloss.accessKeySecretm, aloss.accessKeyId);
							}
							else
							{
								aloss.endpoint = "";
								aloss.innerendpoint = "";
								aloss.bucketName = "";
								aloss.ossprename = "";
								aloss.accessKeyId = "";
								aloss.accessKeySecretm = "";
								aloss.accessKeySecret = "";
							}
						}
						catch
						{
						}
						// A missing field skips the rest of this block, so a missing SMFBL also
						// leaves TXSCGS and KGTSBFS unchanged.
						try
						{
							getpara.SMFBL = val["SMFBL"].ToString();
							getpara.TXSCGS = val["TXSCGS"].ToString();
							FormScan.KGTSBFS = val["KGTSBFS"].ToString();
						}
						catch
						{
						}
						getpara.WriteIni2();
					}
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
			return sdtklx;
		}
	}
}

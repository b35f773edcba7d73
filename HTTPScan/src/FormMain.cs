/*
 * Loads organisations and exams from the server for the selection window, and loads the chosen
 * exam's subjects. Each choice is stored in the shared getpara fields and the FormMain2 statics
 * before the buttons open the scan, record and image-check windows or start FormatDef.exe with
 * command-line arguments. The selection cascades: each list selects its first entry, which fires
 * the next handler. The static helpers send SQL text with the session account and token to the
 * server's select or update service and reduce single-value queries to an integer.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace HTTPScan
{
    //主界面：选择考试及科目，打开扫描答卷、扫描记录管理、图像检查及格式定义
    public partial class FormMain : Form
    {
        private Label label1;
        private Label label2;
        private ComboBox comboBox1;
        private ComboBox comboBox2;
        private Button button1;
        private Button button2;
        private Button button3;
        private Button button4;
        private Process pformatdef;

        public FormMain()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.label2 = new Label();
            this.comboBox1 = new ComboBox();
            this.comboBox2 = new ComboBox();
            this.button1 = new Button();
            this.button2 = new Button();
            this.button3 = new Button();
            this.button4 = new Button();
            this.SuspendLayout();
            this.label1.Location = new Point(20, 23);
            this.label1.Size = new Size(50, 20);
            this.label1.Text = "考试：";
            this.comboBox1.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBox1.Location = new Point(75, 20);
            this.comboBox1.Size = new Size(300, 20);
            this.comboBox1.SelectedIndexChanged += new EventHandler(this.comboBox1_SelectedIndexChanged);
            this.label2.Location = new Point(20, 58);
            this.label2.Size = new Size(50, 20);
            this.label2.Text = "科目：";
            this.comboBox2.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBox2.Location = new Point(75, 55);
            this.comboBox2.Size = new Size(300, 20);
            this.comboBox2.SelectedIndexChanged += new EventHandler(this.comboBox2_SelectedIndexChanged);
            this.button1.Location = new Point(20, 100);
            this.button1.Size = new Size(80, 30);
            this.button1.Text = "扫描答卷";
            this.button1.Click += new EventHandler(this.button1_Click);
            this.button2.Location = new Point(110, 100);
            this.button2.Size = new Size(80, 30);
            this.button2.Text = "扫描记录";
            this.button2.Click += new EventHandler(this.button2_Click);
            this.button3.Location = new Point(200, 100);
            this.button3.Size = new Size(80, 30);
            this.button3.Text = "图像检查";
            this.button3.Click += new EventHandler(this.button3_Click);
            this.button4.Location = new Point(290, 100);
            this.button4.Size = new Size(85, 30);
            this.button4.Text = "扫描格式定义";
            this.button4.Click += new EventHandler(this.button4_Click);
            this.ClientSize = new Size(400, 150);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.comboBox1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.comboBox2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button3);
            this.Controls.Add(this.button4);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "考试科目选择";
            this.Load += new EventHandler(this.FormMain_Load);
            this.ResumeLayout(false);
        }

        //组织机构及考试列表
        private void FormMain_Load(object sender, EventArgs e)
        {
            this.Text = string.Format("考试科目选择 - {0} V{1}", getpara.strDbUser, getpara.strver);
            getpara.zzdm.Clear();
            getpara.zzmc.Clear();
            // Organisation codes and names are kept as parallel lists, and a failed query leaves
            // both empty.
            JObject JO = postsql("webService_select.do", string.Format("select ZZDM,ZZMC from {0}.t_zzjgb order by ZZDM", getpara.strDatabase));
            if (JO != null)
            {
                foreach (JObject jo2 in (JArray)JO["result"])
                {
                    getpara.zzdm.Add(jo2["ZZDM"].ToString());
                    getpara.zzmc.Add(jo2["ZZMC"].ToString());
                }
            }
            getpara.lksdm.Clear();
            getpara.lksmc.Clear();
            comboBox1.Items.Clear();
            JO = postsql("webService_select.do", string.Format("select KSDM,KSMC from {0}.td_ksdm order by KSDM", getpara.strDatabase));
            if (JO != null)
            {
                foreach (JObject jo2 in (JArray)JO["result"])
                {
                    getpara.lksdm.Add(jo2["KSDM"].ToString());
                    getpara.lksmc.Add(jo2["KSMC"].ToString());
                    // Items are added in the same order as lksdm and lksmc, so the combo's
                    // SelectedIndex indexes those lists directly.
                    comboBox1.Items.Add(jo2["KSDM"].ToString() + "_" + jo2["KSMC"].ToString());
                }
            }
            if (comboBox1.Items.Count > 0)
            {
                // Setting the index raises comboBox1_SelectedIndexChanged, which loads the first
                // exam's subjects and in turn selects the first subject. With no exams, nothing is
                // selected and the current exam stays unset.
                comboBox1.SelectedIndex = 0;
            }
        }

        //选择考试：列出其科目
        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            getpara.scurksdm = getpara.lksdm[comboBox1.SelectedIndex];
            getpara.scurksmc = getpara.lksmc[comboBox1.SelectedIndex];
            getpara.kmdm.Clear();
            getpara.kmmc.Clear();
            comboBox2.Items.Clear();
            // The subject table name embeds the exam code, so exam 101 reads t_101_kskm.
            JObject JO = postsql("webService_select.do", string.Format("select KMDM,KMMC from {0}.t_{1}_kskm order by KMDM", getpara.strDatabase, getpara.scurksdm));
            if (JO != null)
            {
                foreach (JObject jo2 in (JArray)JO["result"])
                {
                    getpara.kmdm.Add(jo2["KMDM"].ToString());
                    getpara.kmmc.Add(jo2["KMMC"].ToString());
                    comboBox2.Items.Add(jo2["KMDM"].ToString() + "_" + jo2["KMMC"].ToString());
                }
            }
            if (comboBox2.Items.Count > 0)
            {
                comboBox2.SelectedIndex = 0;
            }
        }

        //选择科目：当前科目及其管理范围
        private void comboBox2_SelectedIndexChanged(object sender, EventArgs e)
        {
            // kmdm is filled in step with comboBox2's items, so the same index picks the matching
            // code and name.
            getpara.scurkmdm = getpara.kmdm[comboBox2.SelectedIndex];
            getpara.scurkmmc = getpara.kmmc[comboBox2.SelectedIndex];
            FormMain2.scurkmdm = getpara.scurkmdm;
            FormMain2.scurkmmc = getpara.scurkmmc;
            // Builds an SQL IN-list from zzdmofxq: codes a and b give ('a','b'), and an empty list
            // gives ('').
            FormMain2.szzdmofxq = "('" + string.Join("','", getpara.zzdmofxq) + "')";
        }

        private void button1_Click(object sender, EventArgs e)
        {
            new FormScan().Show();
        }

        private void button2_Click(object sender, EventArgs e)
        {
            new Formsjsb().Show();
        }

        private void button3_Click(object sender, EventArgs e)
        {
            new Formtxjc().Show();
        }

        //格式定义：考试id 考试代码 科目代码 科目名称 答题卡张数 流程模式
        private void button4_Click(object sender, EventArgs e)
        {
            // The subject name is quoted so that a name with spaces stays one argument. The fifth
            // argument is MAX(TXZS) for the subject, or 0 when no format has been defined.
            pformatdef = Process.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FormatDef.exe"), string.Format("{0} {1} {2} \"{3}\" {4} {5}",
                getpara.sslid, getpara.scurksdm, getpara.scurkmdm, getpara.scurkmmc, getjs(string.Format("select IFNULL(MAX(TXZS),0) as JS from {0}.t_{1}_gsdyxxb where KMDM = '{2}'", getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm.Replace("\\", "\\\\").Replace("'", "''"))), getpara.slzxms));
        }

        private static JObject postsql(string sservice, string smysql)
        {
            string surl = string.Format("{0}/CloudMarking/{1}", getpara.strServerIp, sservice);
            string spostString = string.Format("yhzh={0}&token={1}&sql={2}", getpara.strDbUser, getpara.stoken, smysql);
            byte[] bpostData = Encoding.UTF8.GetBytes(spostString);
            WebClient webClient = new WebClient();
            webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
            byte[] bresponseData = webClient.UploadData(surl, "POST", bpostData);
            JObject JO = JsonConvert.DeserializeObject(Encoding.UTF8.GetString(bresponseData)) as JObject;
            // A reply whose res is not "True" shows msg and yields null, and every caller treats
            // null as failure.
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
            // 0 is returned both for a failed request and for an empty result, so callers cannot
            // tell the two apart.
            if (resultarr.Count == 0) return 0;
            return Convert.ToInt32(resultarr[0]["JS"].ToString());
        }

        //扫描表记录数(不含作废和样张)
        public static int getsmbsl(string sksdm, string skmdm)
        {
            // sbbz is compared as text against '3', so the count covers rows whose flag sorts
            // below '3'.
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
                // Each statement is followed by the @#$#@ separator, so ["a","b"] is sent as
                // a@#$#@b@#$#@ in one request, and success depends on that single reply.
                smysql += s + "@#$#@";
            }
            return postsql("webService_updates.do", smysql) != null;
        }
    }
}

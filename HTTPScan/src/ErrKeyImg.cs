/*
 * Modal dialog that shows a scanned answer-sheet image, from an http URL or a local file, so an
 * operator can type or confirm the examinee number. Before showing it, the caller sets errkey, xm
 * and the scroll offsets. Afterwards it reads key, the looked-up details (xm, xxdm, bjdm, smzt,
 * ybmh), iinsertflag, iqbqx and the scroll position saved on closing. Confirming posts a query to
 * the server's select service for the current exam and subject, and the dialog closes only if
 * confirmkey returns true. Skip and cancel-all both return Cancel, and iqbqx tells them apart.
 */
using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace HTTPScan
{
    //显示答卷图像，人工输入考生号
    public partial class ErrKeyImg : Form
    {
        public string errkey = "";
        public string key = "";
        public string xm = "";
        public string xxdm = "";
        public string bjdm = "";
        public string smzt = "";
        public string ybmh = "";
        /// <summary>
        /// The scroll offsets are positive pixel values; they are restored on Shown and saved on
        /// FormClosing, so the caller can reuse them for the next sheet.
        /// </summary>
        public int vvalue = 0;
        public int hvalue = 0;
        public int iinsertflag = 0;
        public int iqbqx = 0;
        protected string sbmh = "";
        protected string simgurl = "";
        private int ipage = 1;

        private Panel panel1;
        private PictureBox pictureBox1;
        private Label label1;
        private Label label2;
        protected TextBox textBox1;
        private Button button1;
        private Button button2;
        private Button button3;
        private Button button4;

        public ErrKeyImg(string bmh, string imgurl)
        {
            sbmh = bmh;
            simgurl = imgurl;
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.panel1 = new Panel();
            this.pictureBox1 = new PictureBox();
            this.label1 = new Label();
            this.label2 = new Label();
            this.textBox1 = new TextBox();
            this.button1 = new Button();
            this.button2 = new Button();
            this.button3 = new Button();
            this.button4 = new Button();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            this.panel1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.panel1.AutoScroll = true;
            this.panel1.Location = new Point(0, 40);
            this.panel1.Size = new Size(900, 620);
            this.panel1.Controls.Add(this.pictureBox1);
            this.pictureBox1.Location = new Point(0, 0);
            this.pictureBox1.SizeMode = PictureBoxSizeMode.AutoSize;
            this.label1.Location = new Point(10, 12);
            this.label1.Size = new Size(60, 20);
            this.label1.Text = "考生号：";
            this.textBox1.Location = new Point(70, 9);
            this.textBox1.Size = new Size(160, 21);
            this.label2.Location = new Point(240, 12);
            this.label2.Size = new Size(200, 20);
            this.button1.Location = new Point(450, 7);
            this.button1.Size = new Size(75, 25);
            this.button1.Text = "确定";
            this.button1.Click += new EventHandler(this.button1_Click);
            this.button2.Location = new Point(535, 7);
            this.button2.Size = new Size(75, 25);
            this.button2.Text = "跳过";
            this.button2.Click += new EventHandler(this.button2_Click);
            this.button3.Location = new Point(620, 7);
            this.button3.Size = new Size(75, 25);
            this.button3.Text = "全部取消";
            this.button3.Click += new EventHandler(this.button3_Click);
            this.button4.Location = new Point(705, 7);
            this.button4.Size = new Size(75, 25);
            this.button4.Text = "正/反面";
            this.button4.Click += new EventHandler(this.button4_Click);
            this.AcceptButton = this.button1;
            this.CancelButton = this.button2;
            this.ClientSize = new Size(900, 660);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button3);
            this.Controls.Add(this.button4);
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "考生号确认";
            this.Load += new EventHandler(this.ErrKeyImg_Load);
            this.Shown += new EventHandler(this.ErrKeyImg_Shown);
            this.FormClosing += new FormClosingEventHandler(this.ErrKeyImg_FormClosing);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void ErrKeyImg_Load(object sender, EventArgs e)
        {
            this.Text = string.Format("考生号确认 - {0}", sbmh);
            textBox1.Text = errkey;
            label2.Text = xm;
            //查看模式
            if (getpara.ierrshowflag == 2 || getpara.ierrshowflag == 3)
            {
                textBox1.ReadOnly = true;
                button1.Enabled = false;
            }
            showimg();
        }

        private void ErrKeyImg_Shown(object sender, EventArgs e)
        {
            // Setting AutoScrollPosition takes positive offsets, while reading it returns negative
            // ones, so the values are negated again on closing.
            panel1.AutoScrollPosition = new Point(hvalue, vvalue);
            textBox1.Focus();
            textBox1.SelectAll();
        }

        private void ErrKeyImg_FormClosing(object sender, FormClosingEventArgs e)
        {
            vvalue = -panel1.AutoScrollPosition.Y;
            hvalue = -panel1.AutoScrollPosition.X;
        }

        //网址或本地文件
        private void showimg()
        {
            // The page is chosen by rewriting the file suffix, so "a_full_1.jpg" becomes
            // "a_full_2.jpg" for page 2; a path without that suffix shows the same image on both
            // pages.
            string sfile = simgurl.Replace("_full_1.jpg", string.Format("_full_{0}.jpg", ipage));
            try
            {
                byte[] bimg;
                if (sfile.StartsWith("http", StringComparison.OrdinalIgnoreCase))
                {
                    WebClient webClient = new WebClient();
                    webClient.Proxy = null;
                    // Backslashes are turned into forward slashes so that paths built for Windows
                    // work as URL paths.
                    bimg = webClient.DownloadData(sfile.Replace("\\", "/"));
                }
                else
                {
                    bimg = File.ReadAllBytes(sfile);
                }
                pictureBox1.Image = new Bitmap(Image.FromStream(new MemoryStream(bimg)));
            }
            catch (Exception)
            {
                pictureBox1.Image = null;
                label2.Text = "图像加载失败";
            }
        }

        private void button4_Click(object sender, EventArgs e)
        {
            // Toggles between page 1 and page 2 and reloads the image.
            ipage = ipage == 1 ? 2 : 1;
            showimg();
        }

        //从成绩表查考生
        protected JObject findks(string sksh)
        {
            // The table name is built from the database name and the current exam and subject
            // codes, so each exam-subject pair has its own score table.
            string smysql = string.Format("select KSH,XM,ZZDM,BJ,SMZT,BMH from {0}.t_{1}_{2}_kmcjb where ksh = '{3}'", getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, sksh.Replace("\\", "\\\\").Replace("'", "''"));
            string surl = string.Format("{0}/CloudMarking/webService_select.do", getpara.strServerIp);
            string spostString = string.Format("yhzh={0}&token={1}&sql={2}", getpara.strDbUser, getpara.stoken, smysql);
            WebClient webClient = new WebClient();
            webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
            byte[] bresponseData = webClient.UploadData(surl, "POST", Encoding.UTF8.GetBytes(spostString));
            JObject JO = JsonConvert.DeserializeObject(Encoding.UTF8.GetString(bresponseData)) as JObject;
            // When the server reports failure, its message is shown and null is returned, which
            // makes confirmkey keep the dialog open.
            if ((string)JO["res"] != "True")
            {
                MessageBox.Show((string)JO["msg"]);
                return null;
            }
            JArray resultarr = (JArray)JO["result"];
            // No matching row yields an empty object, which confirmkey treats as an examinee not
            // in the table.
            return resultarr.Count > 0 ? (JObject)resultarr[0] : new JObject();
        }

        //确认考生号，返回false则不关闭
        protected virtual bool confirmkey(string sksh)
        {
            JObject val = findks(sksh);
            if (val == null) return false;
            // For a new examinee, after a yes answer, iinsertflag is set to 1, the school code
            // comes from the current user, the class is empty and the scan status is "0".
            if (val["KSH"] == null)
            {
                if (MessageBox.Show(this, string.Format("考生号{0}不在考生库中，确定新增该考生吗？", sksh), "提示", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                    return false;
                iinsertflag = 1;
                xxdm = getpara.scuruserzzdm;
                bjdm = "";
                smzt = "0";
                return true;
            }
            xm = val["XM"].ToString();
            xxdm = val["ZZDM"].ToString();
            bjdm = val["BJ"].ToString();
            smzt = val["SMZT"].ToString();
            ybmh = val["BMH"].ToString();
            // A status of "1" with a different BMH means another sheet is already recorded for
            // this examinee, so replacing it needs confirmation; the same BMH goes through without
            // a prompt.
            if (smzt == "1" && ybmh != sbmh)
            {
                if (MessageBox.Show(this, string.Format("考生{0} {1}已有扫描记录，确定替换吗？", sksh, xm), "提示", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                    return false;
            }
            return true;
        }

        private void button1_Click(object sender, EventArgs e)
        {
            string sksh = textBox1.Text.Trim();
            if (sksh == "")
            {
                MessageBox.Show("请输入考生号！");
                return;
            }
            // A false result leaves the form open with the typed number in place.
            if (!confirmkey(sksh)) return;
            key = sksh;
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void button2_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void button3_Click(object sender, EventArgs e)
        {
            // Both skip and cancel-all return Cancel; iqbqx = 1 lets the caller stop processing
            // the remaining sheets.
            iqbqx = 1;
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }
    }
}

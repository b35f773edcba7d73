/*
 * Turns the base password form into a server login by adding a server-address box and pre-filling
 * saved values when the form loads. On confirm it posts the account and password to the login
 * service. A successful reply fills the shared getpara session fields and stores the connection
 * settings. A rejected reply shows the server's message and clears the password box.
 */
using System;
using System.Drawing;
using System.Net;
using System.Text;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace HTTPScan
{
    //登录：输入服务器、扫描用户及密码，在阅卷服务器登录
    public partial class FormLogin : FormVermm
    {
        private Label label3;
        private TextBox textBox3;

        public FormLogin()
        {
            this.label3 = new Label();
            this.textBox3 = new TextBox();
            this.label3.Location = new Point(20, 93);
            this.label3.Size = new Size(60, 20);
            this.label3.Text = "服务器：";
            this.textBox3.Location = new Point(85, 90);
            this.textBox3.Size = new Size(160, 21);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.textBox3);
            // The inherited buttons move down to make room for the server row added at y=90.
            this.button1.Top = 130;
            this.button2.Top = 130;
            this.ClientSize = new Size(280, 170);
            this.textBox1.ReadOnly = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "用户登录";
            this.Load += new EventHandler(this.FormLogin_Load);
        }

        private void FormLogin_Load(object sender, EventArgs e)
        {
            // The saved account, and the saved password when SaveScanUserPass is "1", are offered
            // only while no user is logged in this session. Once strDbUser is set, the boxes keep
            // whatever the base form put there.
            if (getpara.strDbUser == "")
            {
                textBox1.Text = getpara.ScanUser;
                if (getpara.SaveScanUserPass == "1")
                {
                    textBox2.Text = getpara.ScanUserPass;
                }
            }
            // The server address is restored from strServerIp every time, even when a user is
            // already logged in.
            textBox3.Text = getpara.strServerIp;
        }

        //登录成功后保存令牌、实例、数据库及用户的组织，并写入db.ini供格式定义使用
        protected override void button1_Click(object sender, EventArgs e)
        {
            string surl = string.Format("{0}/CloudMarking/webService_login.do", textBox3.Text);
            string spostString = string.Format("yhzh={0}&yhmm={1}", textBox1.Text, textBox2.Text);
            JObject JO;
            try
            {
                WebClient webClient = new WebClient();
                webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                byte[] bresponseData = webClient.UploadData(surl, "POST", Encoding.UTF8.GetBytes(spostString));
                JO = JsonConvert.DeserializeObject(Encoding.UTF8.GetString(bresponseData)) as JObject;
            }
            catch (Exception ex)
            {
                MessageBox.Show("联接服务器失败！" + ex.Message);
                return;
            }
            // Success is signalled by the string "True" in res. Any other value, including a
            // missing res, counts as a rejection and leaves the dialog open.
            if ((string)JO["res"] != "True")
            {
                MessageBox.Show((string)JO["msg"]);
                textBox2.Text = "";
                return;
            }
            // Session values are stored only after success, so a failed attempt leaves the
            // previous connection fields untouched. The password is kept in getpara.strDbPass but
            // is not written to the ini file.
            getpara.strServerIp = textBox3.Text;
            getpara.strDbUser = textBox1.Text;
            getpara.strDbPass = textBox2.Text;
            getpara.stoken = (string)JO["token"];
            getpara.sslid = (string)JO["slid"];
            getpara.strDatabase = (string)JO["database"];
            getpara.scuruserzzdm = (string)JO["zzdm"];
            getpara.WriteIni("CONNECTION", "server", getpara.strServerIp);
            getpara.WriteIni("CONNECTION", "strDbUser", getpara.strDbUser);
            getpara.WriteIni("CONNECTION", "stoken", getpara.stoken);
            getpara.WriteIni("CONNECTION", "strDatabase", getpara.strDatabase);
            // bLogin and DialogResult OK together tell the caller that the session fields are now
            // filled.
            bLogin = true;
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}

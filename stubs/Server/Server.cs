// Stand-in for the marking web service ({server}/CloudMarking/*.do) on loopback, running the clients' SQL on a local MariaDB.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using MySqlConnector;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Server
{
    static class Program
    {
        static readonly Dictionary<string, string> cfg = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        //getFSToken 发出的令牌: token -> (slid/ksdm/kmdm/, 到期时间)
        internal static readonly Dictionary<string, KeyValuePair<string, DateTime>> tokens = new Dictionary<string, KeyValuePair<string, DateTime>>();
        internal static string store;

        internal static string Set(string name, string def)
        {
            string v;
            return cfg.TryGetValue(name, out v) && v != "" ? v : def;
        }

        static void Main(string[] args)
        {
            string ini = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Server.ini");
            if (File.Exists(ini))
                foreach (string l in File.ReadAllLines(ini)) Put(l);
            foreach (string a in args) Put(a);
            store = Path.GetFullPath(Set("store", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "store")));
            Directory.CreateDirectory(store);

            new Thread(ImgServer.Run) { IsBackground = true }.Start();
            HttpListener hl = new HttpListener();
            hl.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", Set("httpport", "8080")));
            hl.Start();
            Console.WriteLine("web service http://127.0.0.1:{0}/CloudMarking/  image server 127.0.0.1:{1}  store {2}",
                Set("httpport", "8080"), Set("imgport", "9000"), store);
            while (true)
            {
                HttpListenerContext c = hl.GetContext();
                ThreadPool.QueueUserWorkItem(_ => Web(c));
            }
        }

        static void Put(string l)
        {
            int i = l.IndexOf('=');
            if (i > 0 && !l.StartsWith(";")) cfg[l.Substring(0, i).Trim()] = l.Substring(i + 1).Trim();
        }

        internal static MySqlConnection Db()
        {
            MySqlConnection cn = new MySqlConnection(string.Format(
                "Server=127.0.0.1;Port={0};User ID={1};Password={2};CharacterSet=utf8mb4;AllowUserVariables=true;ConvertZeroDateTime=true",
                Set("dbport", "3307"), Set("dbuser", "cm"), Set("dbpass", "cm")));
            cn.Open();
            return cn;
        }

        //实例的数据库名
        internal static string SlDb(string slid)
        {
            return string.Format(Set("slidb", "db_{0}"), slid);
        }

        static void Web(HttpListenerContext c)
        {
            try
            {
                string body = new StreamReader(c.Request.InputStream, Encoding.UTF8).ReadToEnd();
                Dictionary<string, string> f = Form(body);
                string name = Path.GetFileName(c.Request.Url.AbsolutePath);
                JObject jo;
                switch (name)
                {
                    case "webService_select.do":
                        jo = Run(Sql(f), true);
                        break;
                    case "webService_updates.do":
                    case "webService_updatesForFastServerGsdy.do":
                        jo = Run(Sql(f), false);
                        break;
                    case "webService_login.do":
                        jo = Login(f);
                        break;
                    case "webService_getFSToken.do":
                        jo = FSToken(f);
                        break;
                    case "webService_sendJxxxForYdb.do":
                        jo = SendJxxx(f);
                        break;
                    case "getDtkImage.do":
                        string dtkid = Get(f, "dtkid"), pn = Get(f, "pagenum");
                        string fn = ImgServer.StorePath("dtk/" + dtkid + "/" + dtkid + "_" + pn + ".jpg");
                        if (dtkid.IndexOfAny(new[] { '/', '\\' }) < 0 && fn != null && File.Exists(fn))
                            Send(c, 200, "image/jpeg", File.ReadAllBytes(fn));
                        else
                            Send(c, 404, "text/plain", Encoding.UTF8.GetBytes("no image"));
                        return;
                    default:
                        Send(c, 404, "text/plain", Encoding.UTF8.GetBytes("not found"));
                        return;
                }
                Send(c, 200, "application/json;charset=UTF-8", Encoding.UTF8.GetBytes(jo.ToString(Formatting.None)));
            }
            catch (Exception ex)
            {
                try { Send(c, 200, "application/json;charset=UTF-8", Encoding.UTF8.GetBytes(Res(false, ex.Message).ToString(Formatting.None))); } catch { }
            }
        }

        static void Send(HttpListenerContext c, int code, string type, byte[] b)
        {
            c.Response.StatusCode = code;
            c.Response.ContentType = type;
            c.Response.ContentLength64 = b.Length;
            c.Response.OutputStream.Write(b, 0, b.Length);
            c.Response.Close();
        }

        static string Get(Dictionary<string, string> f, string k)
        {
            string v;
            return f.TryGetValue(k, out v) ? v : "";
        }

        //表单不做URL解码; 未加密时 sql= 之后全部是SQL
        static Dictionary<string, string> Form(string body)
        {
            Dictionary<string, string> f = new Dictionary<string, string>();
            int i = body.IndexOf("&sql=");
            string head = body;
            if (i >= 0 && !body.EndsWith("&encryption=1"))
            {
                f["sql"] = body.Substring(i + 5);
                head = body.Substring(0, i);
            }
            foreach (string p in head.Split('&'))
            {
                int j = p.IndexOf('=');
                if (j > 0 && !f.ContainsKey(p.Substring(0, j))) f[p.Substring(0, j)] = p.Substring(j + 1);
            }
            return f;
        }

        static string Sql(Dictionary<string, string> f)
        {
            string s = Get(f, "sql");
            if (Get(f, "encryption") != "1") return s;
            byte[] b = new byte[s.Length / 2];
            for (int i = 0; i < b.Length; i++) b[i] = Convert.ToByte(s.Substring(i * 2, 2), 16);
            //deskey 列出客户端代码里的密钥，用能解密出文本的那个
            foreach (string k in Set("deskey", "").Split(','))
            {
                try
                {
                    DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                    des.Mode = CipherMode.ECB;
                    des.Key = Encoding.UTF8.GetBytes(k);
                    des.IV = des.Key;
                    return new UTF8Encoding(false, true).GetString(des.CreateDecryptor().TransformFinalBlock(b, 0, b.Length));
                }
                catch (Exception)
                {
                }
            }
            throw new Exception("SQL解密失败");
        }

        static JObject Res(bool ok, string msg)
        {
            return new JObject { ["res"] = ok ? "True" : "False", ["msg"] = msg, ["result"] = new JArray() };
        }

        //select 返回行; updates 按 @#$#@ 拆开在一个事务里执行
        static JObject Run(string sql, bool select)
        {
            JObject jo = Res(true, "");
            try
            {
                using (MySqlConnection cn = Db())
                {
                    if (select)
                    {
                        using (MySqlDataReader rd = new MySqlCommand(sql, cn).ExecuteReader())
                            ((JArray)jo["result"]).Merge(Rows(rd));
                        return jo;
                    }
                    using (MySqlTransaction tr = cn.BeginTransaction())
                    {
                        foreach (string s in sql.Split(new[] { "@#$#@" }, StringSplitOptions.None))
                            if (s.Trim() != "") new MySqlCommand(s, cn, tr).ExecuteNonQuery();
                        tr.Commit();
                    }
                }
            }
            catch (Exception ex)
            {
                jo = Res(false, ex.Message);
            }
            return jo;
        }

        internal static JArray Rows(MySqlDataReader rd)
        {
            JArray a = new JArray();
            while (rd.Read())
            {
                JObject r = new JObject();
                for (int i = 0; i < rd.FieldCount; i++)
                {
                    object v = rd.GetValue(i);
                    if (v is DBNull) r[rd.GetName(i)] = null;
                    else if (v is DateTime) r[rd.GetName(i)] = ((DateTime)v).ToString("yyyy-MM-dd HH:mm:ss");
                    else if (v is byte[]) r[rd.GetName(i)] = Encoding.UTF8.GetString((byte[])v);
                    else r[rd.GetName(i)] = Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture);
                }
                a.Add(r);
            }
            return a;
        }

        internal static bool Name(string s)
        {
            if (s == "") return false;
            foreach (char ch in s) if (!char.IsLetterOrDigit(ch) && ch != '_') return false;
            return true;
        }

        //科目在该实例的考试中存在?
        static bool HasKm(string db, string ksdm, string kmdm)
        {
            if (!Name(db) || !Name(ksdm)) return false;
            using (MySqlConnection cn = Db())
            {
                MySqlCommand cmd = new MySqlCommand(string.Format("select count(*) from {0}.t_{1}_kskm where KMDM = @km", db, ksdm), cn);
                cmd.Parameters.AddWithValue("@km", kmdm);
                try { return Convert.ToInt32(cmd.ExecuteScalar()) > 0; }
                catch (MySqlException) { return false; }
            }
        }

        //快速存储的上传令牌
        static JObject FSToken(Dictionary<string, string> f)
        {
            string slid = Get(f, "Slid"), ksdm = Get(f, "Ksdm"), kmdm = Get(f, "Kmdm");
            int sqsc;
            if (!int.TryParse(Get(f, "Sqsc"), out sqsc)) sqsc = 600;
            if (!HasKm(SlDb(slid), ksdm, kmdm)) return Res(false, "科目不存在");
            string tk = Guid.NewGuid().ToString("N");
            lock (tokens) tokens[tk] = new KeyValuePair<string, DateTime>(slid + "/" + ksdm + "/" + kmdm + "/", DateTime.Now.AddSeconds(sqsc));
            JObject jo = Res(true, "");
            jo["token"] = tk;
            return jo;
        }

        //登录: db_master.t_yhxxb 的用户与密码, 回答令牌、实例、数据库与用户的组织代码(空为整个实例)
        static JObject Login(Dictionary<string, string> f)
        {
            using (MySqlConnection cn = Db())
            {
                MySqlCommand cmd = new MySqlCommand("select SLID, ZZDM from db_master.t_yhxxb where YHZH = @yhzh and YHMM = @yhmm", cn);
                cmd.Parameters.AddWithValue("@yhzh", Get(f, "yhzh"));
                cmd.Parameters.AddWithValue("@yhmm", Get(f, "yhmm"));
                using (MySqlDataReader rd = cmd.ExecuteReader())
                {
                    if (!rd.Read()) return Res(false, "用户名或密码错误！");
                    JObject jo = Res(true, "");
                    jo["token"] = Guid.NewGuid().ToString("N");
                    jo["slid"] = rd.GetString(0);
                    jo["database"] = SlDb(rd.GetString(0));
                    jo["zzdm"] = rd.IsDBNull(1) ? "" : rd.GetString(1);
                    return jo;
                }
            }
        }

        static JObject SendJxxx(Dictionary<string, string> f)
        {
            string slid = "";
            using (MySqlConnection cn = Db())
            {
                MySqlCommand cmd = new MySqlCommand("select SLID from db_master.t_yhxxb where YHZH = @yhzh", cn);
                cmd.Parameters.AddWithValue("@yhzh", Get(f, "yhzh"));
                slid = Convert.ToString(cmd.ExecuteScalar());
            }
            if (slid == "") return Res(false, "用户不存在");
            if (!HasKm(SlDb(slid), Get(f, "ksdm"), Get(f, "kmdm"))) return Res(false, "科目不存在");
            return Res(true, "");
        }
    }
}

// Stand-in for the image server on loopback: TCP commands (SCANGS file upload, REG, EA, CPYSUBALL), HTTP GET of the stored images (TXDZ) and the fast-storage put_object.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using MySqlConnector;
using Newtonsoft.Json.Linq;

namespace Server
{
    static class ImgServer
    {
        public static void Run()
        {
            TcpListener tl = new TcpListener(IPAddress.Loopback, int.Parse(Program.Set("imgport", "9000")));
            tl.Start();
            while (true)
            {
                TcpClient tc = tl.AcceptTcpClient();
                new Thread(() => Client(tc)) { IsBackground = true }.Start();
            }
        }

        //图像库中的文件路径, 不许跳出根目录
        public static string StorePath(string rel)
        {
            string p = Path.GetFullPath(Path.Combine(Program.store, rel.Replace('\\', '/').TrimStart('/')));
            return p.StartsWith(Program.store + Path.DirectorySeparatorChar) ? p : null;
        }

        static void Client(TcpClient tc)
        {
            using (tc)
            {
                try
                {
                    NetworkStream ns = tc.GetStream();
                    byte[] b = new byte[4096];
                    int n = ns.Read(b, 0, b.Length);
                    string s = Encoding.ASCII.GetString(b, 0, n);
                    if (s.StartsWith("GET ") || s.StartsWith("POST ") || s.StartsWith("HEAD "))
                    {
                        Http(ns, b, n);
                        return;
                    }
                    string[] a = s.Trim('\0', ' ', '\r', '\n').Split(',');
                    bool ok = a.Length >= 4 && Program.Name(a[1]);
                    if (ok && a[0] == "SCANGS")
                    {
                        Reply(ns, "SCANGS::OK");
                        Receive(ns);
                        return;
                    }
                    if (ok && a[0] == "REG" && a.Length >= 5) ok = Reg(a[1], a[2], a[3], a[4]);
                    else if (ok && a[0] == "EA") ok = Ea(a[1], a[2].Split(':'));
                    else if (ok && a[0] == "CPYSUBALL") ok = CpySubAll(a[1], a[2], a[3]);
                    else ok = false;
                    Reply(ns, ok ? a[0] + "::OK" : "cmd::Failed");
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                }
            }
        }

        static void Reply(NetworkStream ns, string s)
        {
            byte[] b = Encoding.ASCII.GetBytes(s);
            ns.Write(b, 0, b.Length);
        }

        static void Cmd(NetworkStream ns, byte c)
        {
            ns.Write(new[] { c }, 0, 1);
        }

        static byte[] ReadN(NetworkStream ns, int n)
        {
            byte[] b = new byte[n];
            for (int i = 0; i < n; )
            {
                int r = ns.Read(b, i, n - i);
                if (r <= 0) throw new IOException("closed");
                i += r;
            }
            return b;
        }

        //SCANGS 之后的收文件: 客户端 1=要下一个文件, 2=文件头, 4=结束; 服务器 1=发文件头, 2=发文件, 3=收好
        static void Receive(NetworkStream ns)
        {
            while (true)
            {
                int c = ns.ReadByte();
                if (c == 1) Cmd(ns, 1);
                else if (c == 2)
                {
                    int len = BitConverter.ToInt32(ReadN(ns, 4), 0);
                    string[] h = Encoding.Unicode.GetString(ReadN(ns, len)).Split(';');
                    Cmd(ns, 2);
                    byte[] data = ReadN(ns, int.Parse(h[1]));
                    string fn = StorePath(UpPath(h[0], h[2], h[3], h[4]));
                    if (fn == null) { Cmd(ns, 7); continue; }
                    Directory.CreateDirectory(Path.GetDirectoryName(fn));
                    File.WriteAllBytes(fn, data);
                    Cmd(ns, 3);
                }
                else return;
            }
        }

        //客户端路径里 slid\ksdm\kmdm 之后的部分照存, 否则存到 slid/ksdm/kmdm/sample/
        static string UpPath(string path, string slid, string ksdm, string kmdm)
        {
            string[] p = path.Split('\\', '/');
            for (int i = p.Length - 4; i >= 0; i--)
                if (p[i] == slid && p[i + 1] == ksdm && p[i + 2] == kmdm)
                    return string.Join("/", p, i, p.Length - i);
            return string.Join("/", slid, ksdm, kmdm, "sample", p[p.Length - 1]);
        }

        static int Exec(MySqlConnection cn, string sql, params object[] ps)
        {
            MySqlCommand cmd = new MySqlCommand(sql, cn);
            for (int i = 0; i < ps.Length; i++) cmd.Parameters.AddWithValue("@p" + i, ps[i]);
            return cmd.ExecuteNonQuery();
        }

        //REG: 3 清空本科目扫描; 6 格式已上传; 其余 按识别的考号匹配待识别(sbbz='0')的答卷
        static bool Reg(string slid, string ksdm, string kmdm, string n)
        {
            if (!Program.Name(ksdm) || !Program.Name(kmdm)) return false;
            string t = string.Format("{0}.t_{1}_{2}_", Program.SlDb(slid), ksdm, kmdm);
            using (MySqlConnection cn = Program.Db())
            {
                if (n == "3")
                {
                    Exec(cn, "update " + t + "kmcjb p," + t + "smb pp set p.smzt = '0' where p.bmh = pp.bmh and pp.sbbz < '3'");
                    Exec(cn, "update " + t + "smb set sbbz = '3' where sbbz < '3' and bmh <> 'sample'");
                }
                else if (n != "6")
                {
                    //5 全部重新识别; 7 未对应的答卷重新匹配考号
                    if (n == "5") Exec(cn, "update " + t + "smb set sbbz = '0' where sbbz < '3' and bmh <> 'sample'");
                    if (n == "7") Exec(cn, "update " + t + "smb set sbbz = '0' where sbbz = '2' and dybz = '0'");
                    Exec(cn, "update " + t + "kmcjb p," + t + "smb pp set p.bmh = pp.bmh,p.smzt = '1',pp.sbbz = '1',pp.dybz = '1' where pp.sbbz = '0' and pp.sbksh = p.ksh");
                    Exec(cn, "update " + t + "smb set sbbz = '2' where sbbz = '0' and bmh <> 'sample'");
                    Exec(cn, "update " + t + "kmcjb p," + t + "smb pp set p.smzt = '1' where p.bmh = pp.bmh and p.smzt = '2' and pp.sbbz = '1'");
                }
            }
            return true;
        }

        //EA: 给 DZDABZ='1' 的考生生成电子档案 dzda/slid/ksdm/kmdm/{ksh}_{n}.jpg, 带标记时在第1页写上成绩
        static bool Ea(string slid, string[] km)
        {
            if (km.Length < 2 || !Program.Name(km[0]) || !Program.Name(km[1])) return false;
            bool mark = !(km.Length > 2 && km[2] == "0");
            string t = string.Format("{0}.t_{1}_{2}_kmcjb", Program.SlDb(slid), km[0], km[1]);
            using (MySqlConnection cn = Program.Db())
            {
                JArray rows;
                using (MySqlDataReader rd = new MySqlCommand("select KSH,BMH,KMCJ from " + t + " where DZDABZ = '1'", cn).ExecuteReader())
                    rows = Program.Rows(rd);
                foreach (JObject r in rows)
                {
                    string ksh = (string)r["KSH"], bmh = (string)r["BMH"] ?? "";
                    int k = 0;
                    string src;
                    while (Program.Name(bmh) && File.Exists(src = StorePath(string.Format("{0}/{1}/{2}/{3}/{4}_full_{5}.jpg", slid, km[0], km[1], bmh, bmh, k + 1))))
                    {
                        k++;
                        string dst = StorePath(string.Format("dzda/{0}/{1}/{2}/{3}_{4}.jpg", slid, km[0], km[1], ksh, k));
                        Directory.CreateDirectory(Path.GetDirectoryName(dst));
                        if (mark && k == 1)
                            using (Image im = Image.FromFile(src))
                            using (Bitmap bm = new Bitmap(im.Width, im.Height))
                            using (Graphics g = Graphics.FromImage(bm))
                            {
                                g.DrawImage(im, 0, 0, im.Width, im.Height);
                                g.DrawString("总分：" + r["KMCJ"], new Font("宋体", 24), Brushes.Red, 20, 20);
                                bm.Save(dst, System.Drawing.Imaging.ImageFormat.Jpeg);
                            }
                        else
                            File.Copy(src, dst, true);
                    }
                    Exec(cn, "update " + t + " set DZDABZ = @p0 where KSH = @p1", k > 0 ? "2" : "5", ksh);
                }
            }
            return true;
        }

        //CPYSUBALL: 把本科目的格式(图像库 sample 目录和格式表的行)复制到本考试的其它科目
        static bool CpySubAll(string slid, string ksdm, string kmdm)
        {
            if (!Program.Name(ksdm)) return false;
            string db = Program.SlDb(slid);
            using (MySqlConnection cn = Program.Db())
            {
                List<string> kms = new List<string>();
                MySqlCommand cmd = new MySqlCommand(string.Format("select KMDM from {0}.t_{1}_kskm where KMDM <> @km", db, ksdm), cn);
                cmd.Parameters.AddWithValue("@km", kmdm);
                using (MySqlDataReader rd = cmd.ExecuteReader())
                    while (rd.Read()) kms.Add(rd.GetString(0));
                string src = StorePath(string.Format("{0}/{1}/{2}/sample", slid, ksdm, kmdm));
                foreach (string km in kms)
                {
                    if (src != null && Directory.Exists(src) && Program.Name(km))
                    {
                        string dst = StorePath(string.Format("{0}/{1}/{2}/sample", slid, ksdm, km));
                        Directory.CreateDirectory(dst);
                        foreach (string f in Directory.GetFiles(src))
                            File.Copy(f, Path.Combine(dst, Path.GetFileName(f).Replace(ksdm + "_" + kmdm + ".", ksdm + "_" + km + ".")), true);
                    }
                    using (MySqlTransaction tr = cn.BeginTransaction())
                    {
                        foreach (string tb in new[] { "gsdyxxb", "kgtxxb", "zgtxxb", "txqyxxb" })
                        {
                            string tn = string.Format("t_{0}_{1}", ksdm, tb);
                            List<string> cols = new List<string>();
                            cmd = new MySqlCommand("select COLUMN_NAME from information_schema.COLUMNS where TABLE_SCHEMA = @db and TABLE_NAME = @tn order by ORDINAL_POSITION", cn, tr);
                            cmd.Parameters.AddWithValue("@db", db);
                            cmd.Parameters.AddWithValue("@tn", tn);
                            using (MySqlDataReader rd = cmd.ExecuteReader())
                                while (rd.Read()) cols.Add("`" + rd.GetString(0) + "`");
                            string sel = string.Join(",", cols).Replace("`KMDM`", "@k2");
                            foreach (string q in new[] { "delete from {0}.{1} where KMDM = @k2", "insert into {0}.{1} ({2}) select {3} from {0}.{1} where KMDM = @k1" })
                            {
                                cmd = new MySqlCommand(string.Format(q, db, tn, string.Join(",", cols), sel), cn, tr);
                                cmd.Parameters.AddWithValue("@k1", kmdm);
                                cmd.Parameters.AddWithValue("@k2", km);
                                cmd.ExecuteNonQuery();
                            }
                        }
                        tr.Commit();
                    }
                }
            }
            return true;
        }

        //图像端口上的HTTP: GET 取图像库文件, POST put_object 存 base64 文件
        static void Http(NetworkStream ns, byte[] b, int n)
        {
            MemoryStream ms = new MemoryStream();
            ms.Write(b, 0, n);
            int he;
            while ((he = Encoding.ASCII.GetString(ms.ToArray()).IndexOf("\r\n\r\n")) < 0)
            {
                n = ns.Read(b, 0, b.Length);
                if (n <= 0) return;
                ms.Write(b, 0, n);
            }
            byte[] all = ms.ToArray();
            string[] lines = Encoding.UTF8.GetString(all, 0, he).Split(new[] { "\r\n" }, StringSplitOptions.None);
            string[] rl = lines[0].Split(' ');
            int clen = 0;
            foreach (string l in lines)
            {
                if (l.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase)) clen = int.Parse(l.Substring(15).Trim());
                if (l.StartsWith("Expect:", StringComparison.OrdinalIgnoreCase) && l.Contains("100")) Reply(ns, "HTTP/1.1 100 Continue\r\n\r\n");
            }
            byte[] body = new byte[clen];
            int got = Math.Min(clen, all.Length - he - 4);
            Array.Copy(all, he + 4, body, 0, got);
            if (got < clen) Array.Copy(ReadN(ns, clen - got), 0, body, got, clen - got);

            string path = Uri.UnescapeDataString(rl[1].Split('?')[0]);
            if (rl[0] == "POST" && path == "/api/cm/upload/smtx/put_object")
            {
                Answer(ns, 200, "application/json", Encoding.UTF8.GetBytes(PutObject(Encoding.UTF8.GetString(body)).ToString()));
                return;
            }
            string fn = StorePath(path);
            if (rl[0] != "POST" && fn != null && File.Exists(fn))
                Answer(ns, 200, "image/jpeg", rl[0] == "HEAD" ? new byte[0] : File.ReadAllBytes(fn));
            else
                Answer(ns, 404, "text/plain", Encoding.UTF8.GetBytes("not found"));
        }

        static void Answer(NetworkStream ns, int code, string type, byte[] b)
        {
            Reply(ns, string.Format("HTTP/1.1 {0} {1}\r\nContent-Type: {2}\r\nContent-Length: {3}\r\nConnection: close\r\n\r\n",
                code, code == 200 ? "OK" : "Not Found", type, b.Length));
            ns.Write(b, 0, b.Length);
        }

        static JObject PutObject(string json)
        {
            JObject jo = JObject.Parse(json);
            string tk = (string)jo["token"] ?? "", obj = (string)jo["objectName"] ?? "";
            KeyValuePair<string, DateTime> t;
            bool ok;
            lock (Program.tokens) ok = Program.tokens.TryGetValue(tk, out t);
            if (!ok || t.Value < DateTime.Now || !obj.StartsWith(t.Key))
                return new JObject { ["code"] = "1", ["msg"] = "token无效" };
            string fn = StorePath(obj);
            if (fn == null) return new JObject { ["code"] = "2", ["msg"] = "objectName无效" };
            Directory.CreateDirectory(Path.GetDirectoryName(fn));
            File.WriteAllBytes(fn, Convert.FromBase64String((string)jo["localFile"] ?? ""));
            return new JObject { ["code"] = "0", ["msg"] = "" };
        }
    }
}

using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Tests.HTTPScan
{
    public class Forms
    {
        private static void Set(string name, object value)
        {
            typeof(global::HTTPScan.FormScan).Assembly.GetType("HTTPScan.getpara").GetField(name).SetValue(null, value);
        }

        // The three windows open on a subject, their Load handlers asking a loopback web service that has no rows yet.
        [Fact]
        public void ThreeWindowsOpenOnASubject()
        {
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            HttpListener http = new HttpListener();
            http.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
            http.Start();
            int asked = 0;
            new Thread(() =>
            {
                while (http.IsListening)
                {
                    HttpListenerContext c;
                    try { c = http.GetContext(); } catch (Exception) { return; }
                    Interlocked.Increment(ref asked);
                    byte[] b = Encoding.UTF8.GetBytes("{\"res\":\"True\",\"msg\":\"\",\"result\":[]}");
                    c.Response.OutputStream.Write(b, 0, b.Length);
                    c.Response.Close();
                }
            }) { IsBackground = true }.Start();
            Set("strServerIp", string.Format("http://127.0.0.1:{0}", port));
            Set("strDatabase", "db_1");
            Set("scurksdm", "1001");
            Set("scurkmdm", "01");
            try
            {
                Ui.Run(() =>
                {
                    Form scan = new global::HTTPScan.FormScan();
                    scan.Show();
                    Assert.Equal("扫描答卷", scan.Text);
                    Assert.Equal(19, Ui.Get<DataGridView>(scan, "dataGridView1").ColumnCount);
                    scan.Dispose();

                    Form sjsb = new global::HTTPScan.Formsjsb();
                    sjsb.Show();
                    Assert.Equal("已扫", Ui.Get<ComboBox>(sjsb, "comboBox2").Text);
                    Assert.Equal("全部", Ui.Get<ComboBox>(sjsb, "comboBox1").Items[0]);
                    sjsb.Dispose();

                    Form txjc = new global::HTTPScan.Formtxjc();
                    txjc.Show();
                    Assert.StartsWith("云阅卷foross V", Ui.Get<ToolStripStatusLabel>(txjc, "toolStripStatusLabel1").Text);
                    Assert.False(Ui.Get<DataGridView>(txjc, "dataGridView2").Visible);
                    txjc.Dispose();
                });
                Assert.True(asked > 0);
            }
            finally
            {
                http.Stop();
            }
        }
    }
}

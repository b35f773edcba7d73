/*
 * Keeps process-wide static state and helpers for uploading scanned image files to a server over
 * TCP. This covers INI-based connection settings, connection setup, a receive loop that drives the
 * file transfer, Base64 helpers and WM_COPYDATA messages to other windows. GetIni(0) fills gip and
 * gport, which connectserver or sendcmdtoserver validate before opening _tcpc. ReceiveMsg reads
 * one-byte commands from _nws and answers them through the shared _cmdBuff. It takes files from
 * the end of filepaths and removes each one once the server confirms it. All state lives in public
 * static fields, so every caller shares one connection, one file buffer and one queue.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Runtime.InteropServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace HTTPScan
{
    /// <summary>
    /// Static-only class. _cmdBuff (1024 bytes) is the single outgoing buffer, with the command
    /// byte at index 0. _maxPacket (2048) sizes each receive read. filepaths is used as a stack
    /// whose last element is the file being sent.
    /// </summary>
    class gvar
    {
        ///保存各种用户选项

        ///用户名        
        public static string guser;

        ///服务器IP地址
        public static string gip;

        ///服务器端口
        public static string gport;

        ///程序启动目录
        public static string gdir;    

        ///答题卡二维码
        public static string skmewm = "";

        ///当前文件
        public static string curbmh = ""; 
      
        ///当前文件夹
        public static string curfilename = "";

        ///tcp客户
        public static TcpClient _tcpc = null;

        ///文件是否发送的标志
        public static int ihih = 1;
   
        ///以前文件发送的标志
        public static int ihihtmp = 0; 

        ///图像大小
        public static int len = 0;

        ///图像缓存
        public static byte[] buffer = null;

        ///缓存最大值
        public static int _maxPacket = 2048;

        ///连接
        public static NetworkStream _nws = null;

        ///文件列表
        public static List<string> filepaths = new List<string>();

        ///指令缓存
        public static byte[] _cmdBuff = new byte[1024];

        ///服务器IP
        public static IPAddress _ipAddr;

        ///网络连接
        public static NetworkStream netstream ;

        ///线程
        public static Thread _receiveThread = null;

        /// <summary>
        /// Sequential layout mirrors the Win32 COPYDATASTRUCT, so it can be passed by reference to
        /// SendMessage with WM_COPYDATA.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct COPYDATASTRUCT
        {
            /// <summary>
            /// Caller-defined tag passed through to the receiving window. Both senders below set it
            /// to 100.
            /// </summary>
            public IntPtr dwData;
            /// <summary>
            /// Byte count of the data, including the terminating NUL that the senders count in.
            /// </summary>
            public int cbData;
            /// <summary>
            /// Marshaled as a NUL-terminated ANSI string, so the receiver gets bytes in the system
            /// default code page.
            /// </summary>
            [MarshalAs(UnmanagedType.LPStr)]
            public string lpData;

        }


        [DllImport("MOmrComU2.dll")]
        public static extern int LoadFormFile(string FileName);

        [DllImport("MOmrComU2.dll")]
        public static extern int LoadOmrJpgFile(string FileName);

        [DllImport("MOmrComU2.dll")]
        public static extern int LoadOmrJpgFileA(string FileName, int index);

        [DllImport("MOmrComU2.dll")]
        public static extern int GetOmrResult(StringBuilder regresult);

        [DllImport("User32.dll")]
        private static extern int SendMessage(int hWnd, int Msg, int wParam, ref COPYDATASTRUCT lParam);

        [DllImport("User32.dll")]
        private static extern int FindWindow(string lpClassName, string lpWindowName);

        /// <summary>
        /// Reads a key from an INI file into retVal, up to size characters, and returns def when
        /// the key is absent.
        /// </summary>
        [DllImport("kernel32")]
        private static extern long GetPrivateProfileString(string section, string key,
                                                           string def, StringBuilder retVal,
                                                           int size, string filePath);

        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key,
                                                             string val, string filePath);

        private const int WM_COPYDATA = 0x4A;


        //获取ini文件
        public static bool GetIni(int flag)      
        {
            // One buffer serves both reads. Each GetPrivateProfileString call overwrites it, so
            // each value is copied out with ToString before the next read.
            StringBuilder temp = new StringBuilder(500);
            if (flag == 0) //读取参数文件
            {
                // A missing key yields the default text false. That text later fails the IP and
                // port parsing in connectserver and sendcmdtoserver.
                GetPrivateProfileString("connect", "ip", "false", temp, 500, Application.StartupPath + "\\para.ini");
                gip = temp.ToString();
                GetPrivateProfileString("connect", "port", "false", temp, 500, Application.StartupPath + "\\para.ini");
                gport = temp.ToString();

                gdir = Application.StartupPath;
            }
            else if (flag == 1) //写
            {
                // Writes gip and gport back to para.ini in the startup folder. Flags other than 0
                // and 1 do nothing and still return true.
                WritePrivateProfileString("connect", "ip", gip, Application.StartupPath + "\\para.ini");
                WritePrivateProfileString("connect", "port", gport, Application.StartupPath + "\\para.ini");
            }

            return true;
        }

        //整数转换成byte数组
        public static bool ConvertIntToByteArray(int m, ref byte[] arry)        
        {
            // Returns false without writing anything when the target is null or shorter than 4
            // bytes.
            if (arry == null)
            {
                return false;
            }
            if (arry.Length < 4)
            {
                return false;
            }
            // Little-endian order: 0x12345678 becomes 78 56 34 12. ReceiveMsg builds its length
            // prefix in this order.
            arry[0] = (byte)(m & 0xFF);
            arry[1] = (byte)((m & 0xFF00) >> 8);
            arry[2] = (byte)((m & 0xFF0000) >> 16);
            arry[3] = (byte)((m >> 24) & 0xFF);
            return true;
        }

        //发送指令至服务器
        public static bool sendcmdtoserver(string scmd)
        {            
            // Same steps as connectserver, except that scmd is sent as the first message instead
            // of guser.
            writelog("正在连接服务器...");

            int iport = 0;
            if (!int.TryParse(gport, out iport))
            {
                writelog("端口号不合法");
                return false;
            }
            // Port 0 passes this check.
            if (iport < 0 || iport > 65535)
            {
                writelog("端口号不合法");
                return false;
            }          

            if (!IPAddress.TryParse(gip, out _ipAddr))
            {
                writelog("IP地址不合法");
                return false;
            }

            try
            {
                // Any previous client is closed first, so _tcpc holds only one connection at a
                // time.
                if (_tcpc != null)
                {
                    _tcpc.Close();
                    _tcpc = null;
                }
                _tcpc = new TcpClient();
                _tcpc.Connect(_ipAddr, iport);
            }
            catch (Exception ex)
            {
                writelog("无法连接到服务器" + ex.Message);                
                return false;
            }           

            // The stream is kept in netstream. The write below is outside any try, so a failed
            // send throws to the caller.
            netstream = _tcpc.GetStream();

            //发送指令
            netstream.Write(Encoding.ASCII.GetBytes(scmd), 0, Encoding.ASCII.GetBytes(scmd).Length);
            // The reply is taken from one Read of up to 1024 bytes, decoded as ASCII and stripped
            // of trailing NULs. Only the exact text cmd::Failed counts as a rejection; any other
            // reply, including an empty one, counts as success.
            byte[] bUser = new byte[1024];

            try
            {
                //判断服务端返回的用户名是否可用，不可用则说明用户名重复
                netstream.Read(bUser, 0, bUser.Length);
                string str = Encoding.ASCII.GetString(bUser);
                string msg = str.TrimEnd('\0');
                if (msg.Equals("cmd::Failed"))  //用户名被占用
                {                    
                    writelog("用户名已经被使用");
                    return false;
                }
            }
            catch (Exception ex)
            {
                writelog("读数据失败" + ex.Message);
                return false;
            }
            writelog("连接服务器成功");            

            return true;
        }

        //连接到服务器
        public static bool connectserver()
        {            
            // Sends guser as the first message, and the server's reply decides whether the name is
            // accepted.
            writelog("正在连接服务器...");

            int iport=0;
            if(!int.TryParse(gport,out iport))
            {
                writelog("端口号不合法");
                return false;
            }
            if(iport<0||iport>65535)
            {
                writelog("端口号不合法");
                return false;
            }
            
            if (!IPAddress.TryParse(gip, out _ipAddr))
            {
                writelog("IP地址不合法");
                return false;
            }

            try
            {
                if (_tcpc != null)
                {
                    _tcpc.Close();
                    _tcpc = null;
                }
                _tcpc = new TcpClient();
                _tcpc.Connect(_ipAddr,iport);
            }
            catch (Exception ex)
            {
                writelog("无法连接到服务器" + ex.Message);
                return false;
            }

            netstream = _tcpc.GetStream();

            //发送用户名
            netstream.Write(Encoding.ASCII.GetBytes(guser), 0, Encoding.ASCII.GetBytes(guser).Length);
            byte[] bUser = new byte[1024];
            
            try
            {
                //判断服务端返回的用户名是否可用，不可用则说明用户名重复
                netstream.Read(bUser, 0, bUser.Length);
                string str = Encoding.ASCII.GetString(bUser);
                string msg = str.TrimEnd('\0');
                if (msg.Equals("cmd::Failed"))  //用户名被占用
                {                    
                    writelog("用户名已经被使用");
                    return false;
                }
            }
            catch (Exception ex)
            {
                writelog("读数据失败" + ex.Message);
                return false;
            }
            writelog("连接服务器成功");           

            return true;
        }

        //读文件
        public static byte[] ReadImageFile(string img)
        {

            // Sizes the array from the file length, fills it with a single Read and then closes
            // the stream.
            FileInfo fi = new FileInfo(img);
            byte[] data = new byte[fi.Length];
            FileStream fs = new FileStream(img, FileMode.Open, FileAccess.Read);
            fs.Read(data, 0, data.Length);
            fs.Close();

            GC.ReRegisterForFinalize(fi);
            GC.ReRegisterForFinalize(fs);

            return data;
        }

        //发送指令
        public static bool senddata(byte[] data, int len)        
        {
            // Writes through _nws, which must already be assigned. Any write error, including a
            // null stream, returns false instead of throwing.
            try
            {
                _nws.Write(data, 0, len);
            }
            catch (Exception )
            {                
                return false;
            }
            return true;
        }

        //接收线程
        public static void ReceiveMsg()
        {
            // Turns off the WinForms cross-thread call checks for the whole process before the
            // loop starts.
            Control.CheckForIllegalCrossThreadCalls = false;
            byte[] bytlen = new byte[4];
            int i = 0;
            bool isok = false;
            // Runs until the last queued file is acknowledged or the connection fails. Each Read
            // is one reply, and only its first byte selects the command.
            while (true)
            {                
                if(isok==true)
                {
                    break;
                }
                try
                {
                    // A fresh zeroed buffer is used for each read, so the default case's ASCII
                    // dump shows only this reply followed by zeros.
                    byte[] cmd = new byte[_maxPacket];                    

                    try
                    {
                        i = _nws.Read(cmd, 0, cmd.Length);
                        // Zero bytes means the peer closed, so the loop ends.
                        if (i == 0)
                        {                            
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        // A read error ends the loop.
                        string msg = "读数据失败" + ex.Message;
                        writelog(msg);
                        break;
                    }

                    // Unknown values fall to the default case, which logs the reply and still asks
                    // the server for the next file.
                    switch (cmd[0])
                    {
                        case (int)commands.dsizefilename:   //服务器请求开始传送图像文件
                            {
                                // Reply layout is byte 0 for the command, bytes 1-4 for the
                                // message's byte length in little-endian order, then the UTF-16
                                // message. For a 10-character message the prefix is 20,0,0,0 and
                                // 25 bytes are sent.
                                _cmdBuff[0] = (int)commands.timagefileready;  //开始传文件

                                if (filepaths.Count > 0)
                                {
                                    string str = filepaths[filepaths.Count - 1]; //取最后一个文件

                                    string[] strinfo = str.Split(' ');  //格式：准考证 dt5文件名 科目编号
                                    
                                    str = "";
                                    int j;
                                    // Tokens from index 3 onward are rejoined with single spaces,
                                    // which rebuilds a path that contains spaces. For example, "A
                                    // B C D:\x y.jpg" splits into five tokens and rebuilds "D:\x
                                    // y.jpg". With fewer than four tokens, strinfo[j] throws and
                                    // the outer catch logs it.
                                    for (j = 3; j < strinfo.Length - 1; j++)
                                    {
                                        str += strinfo[j] + " ";
                                    }

                                    str += strinfo[j];

                                    if (File.Exists(str))
                                    {
                                        // buffer and len hold this file until the server sends
                                        // fileready.
                                        buffer = ReadImageFile(str);
                                        len = buffer.Length;
                                        string msg = string.Format("{0};{1};{2};{3};{4};", str, len.ToString(), strinfo[0], strinfo[1],strinfo[2]);//文件名，文件大小,准考证号，日期,科目编号 
                                        byte[] b = Encoding.Unicode.GetBytes(msg);
                                        int len1 = b.Length;
                                        ConvertIntToByteArray(len1, ref bytlen);
                                        Array.Copy(bytlen, 0, _cmdBuff, 1, 4);
                                        // A message longer than 1019 bytes does not fit in
                                        // _cmdBuff after the 5-byte header, so Array.Copy throws
                                        // into the outer catch.
                                        Array.Copy(b, 0, _cmdBuff, 5, len1);

                                        senddata(_cmdBuff, 5 + len1);                              
                                    }
                                    else
                                    {
                                        writelog(str + "文件不存在");

                                        //这张图片传输错误，从图片文件列表中去掉这张图片信息，取下一张图片
                                        if (filepaths.Count > 0)
                                        {
                                            // A missing file is dropped from the queue, and the
                                            // server is asked for the next one.
                                            int t = filepaths.Count - 1;
                                            filepaths.RemoveAt(t);
                                            _cmdBuff[0] = (int)commands.tsendnextfile;
                                            senddata(_cmdBuff, 1);
                                        }

                                    }

                                    // Runs whether or not the file existed, storing the third
                                    // token and the rebuilt path as the current item.
                                    curbmh = strinfo[2];
                                    curfilename = str;
                                }
                            }
                            break;

                        case (int)commands.fileready:   //服务器准备接收数据，开始发送数据
                            {

                                // Sends the whole buffer filled by the dsizefilename case. If that
                                // case has not run yet, buffer is null and the outer catch logs
                                // the error.
                                _nws.Write(buffer, 0, buffer.Length);

                            }
                            break;

                        case (int)commands.filetranok:  //这张图片传输成功，开始传输下一张

                            string info1 = "文件传输成功：" + curfilename;   
                            // Example with two queued files: the first success removes one entry
                            // and sends tsendnextfile. The second success empties the list, sends
                            // tclosefiletrans, closes _nws and sets isok. The continue then
                            // reaches the isok check at the top of the loop, which exits.
                            if (filepaths.Count > 0)
                            {
                                int t = filepaths.Count - 1;
                                filepaths.RemoveAt(t);

                                if (filepaths.Count == 0)
                                {
                                    _cmdBuff[0] = (int)commands.tclosefiletrans;
                                    senddata(_cmdBuff, 1);
                                    _nws.Close();
                                    isok = true;
                                    continue;
                                }
                                _cmdBuff[0] = (int)commands.tsendnextfile;
                                senddata(_cmdBuff, 1);
                            }                            
                            break;

                        case (int)commands.filetranbad:  //这张图片传输错误，重新传输
                            writelog( "数据发送失败，重新发送");
                            // The entry is not removed, so the next dsizefilename request picks
                            // the same last file again.
                            if (filepaths.Count > 0)
                            {
                                int t = filepaths.Count;

                                _cmdBuff[0] = (int)commands.tsendnextfile;
                                senddata(_cmdBuff, 1);
                            }
                            break;                      

                        case (int)commands.updateinfobad:    //服务器更新记录错误
                            {
                                string msg = "服务器更新记录有误";
                                writelog(msg);
                            }
                            break;

                        case (int)commands.filesbad:  //传输文件的数量不正确
                            {
                                string msg = "服务器接收文件数有误";
                                writelog(msg);
                            }
                            break;

                        case (int)commands.ok:   //每个命令执行成功，do nothing
                            break;

                        default:
                            {
                                string msgss = "从服务器接收不识别的数据";
                                // The whole 2048-byte buffer is decoded as ASCII and its trailing
                                // NULs are trimmed for the log line.
                                string infos = Encoding.ASCII.GetString(cmd);
                                string msgs = msgss + infos.TrimEnd('\0');

                                writelog(msgs);

                                // As with filetranbad, the queue is left unchanged and the server
                                // is asked to continue.
                                if (filepaths.Count > 0)
                                {
                                    int t = filepaths.Count;
                                    _cmdBuff[0] = (int)commands.tsendnextfile;
                                    senddata(_cmdBuff, 1);
                                }

                            }
                            break;
                    }
                    
                                      
                   
                }
                catch (Exception ex)
                {
                    // Other errors in a round are logged, and the loop goes on reading.
                    writelog("接收线程出错"+ex.Message);                    
                }

            }
        }
      
        //写日志
        public static bool writelog(string slog)
        {

            // Returns true without recording slog anywhere.
            return true;            
        }

        //base64编码
        public static string EncodeBase64(string code_type, string code)
        {
            // code_type is an encoding name passed to Encoding.GetEncoding, and an unknown name
            // throws from GetBytes before the try. For example, ("utf-8", "ab") gives "YWI=".
            string encode = "";
            byte[] bytes = Encoding.GetEncoding(code_type).GetBytes(code);
            try
            {
                encode = Convert.ToBase64String(bytes);
            }
            catch
            {
                encode = code;
            }
            return encode;
        }

        //解码base64
        public static string DecodeBase64(string code_type, string code)
        {
            string decode = "";
            // Invalid Base64 throws from FromBase64String to the caller. Only a failure in
            // GetEncoding or GetString returns the input unchanged.
            byte[] bytes = Convert.FromBase64String(code);
            try
            {
                decode = Encoding.GetEncoding(code_type).GetString(bytes);
            }
            catch
            {
                decode = code;
            }

            return decode;

        }

        //自定义消息发送
        public static bool SendMessageString(string smsg)
        {
            //获取目标程序暴露的句柄
            int nc = FindWindow(null, "图像上传");
            // FindWindow matches the exact window title with any class. A result of 0 means no
            // such window exists, and nothing is sent.
            if (nc == 0)
            {
                return false;
            }

            //向目标程序发送消息
            byte[] sarr = System.Text.Encoding.Default.GetBytes(smsg);

            // cbData is the byte count in the system default code page plus one for the NUL that
            // LPStr marshaling appends.
            gvar.COPYDATASTRUCT mystruct;
            int len = sarr.Length;
            mystruct.dwData = (IntPtr)100;
            mystruct.lpData = smsg;
            mystruct.cbData = len + 1;
            // SendMessage blocks until the target window's procedure returns. Its result is
            // ignored, and true is returned once the window has been found.
            SendMessage(nc, WM_COPYDATA, 0, ref mystruct);
            return true;

        }

        //自定义消息发送
        public static bool SendMsmg2Scan(string smsg)
        {
            //获取目标程序暴露的句柄
            int nc = FindWindow(null, "扫描答卷");
            // Same steps as SendMessageString, but aimed at a window with a different title.
            if (nc == 0)
            {
                return false;
            }

            //向目标程序发送消息
            byte[] sarr = System.Text.Encoding.Default.GetBytes(smsg);

            gvar.COPYDATASTRUCT mystruct;
            int len = sarr.Length;
            mystruct.dwData = (IntPtr)100;
            mystruct.lpData = smsg;
            mystruct.cbData = len + 1;
            SendMessage(nc, WM_COPYDATA, 0, ref mystruct);
            return true;

        }
    }
}

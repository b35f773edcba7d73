/*
 * Appends one timestamped UTF-8 line per call to the file given at construction, creating its
 * folder first.
 */
using System;
using System.IO;
using System.Text;

namespace HTTPScan
{
    //日志文件，每次追加一行
    class Log
    {
        public static string logfilename = "";
        private string sfile;

        public Log(string sfilename)
        {
            sfile = sfilename;
        }

        public void log(string smsg)
        {
            // This is repeated on every call, so a deleted folder is recreated.
            Directory.CreateDirectory(Path.GetDirectoryName(sfile));
            File.AppendAllText(sfile, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + smsg + "\r\n", Encoding.UTF8);
        }
    }
}

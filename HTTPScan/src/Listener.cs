/*
 * Reads [SCAN] gdir from db.ini beside the executable once, on first use of the class, into a
 * static string.
 */
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace HTTPScan
{
    class Listener
    {
        [DllImport("kernel32")]
        private static extern long GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        //图像服务器本机存放图像的根目录(db.ini [SCAN] gdir)，空表示不在图像服务器上运行
        public static string gdir = getgdir();

        private static string getgdir()
        {
            StringBuilder temp = new StringBuilder(500);
            // A missing key or file yields an empty string; later edits to db.ini go unseen.
            GetPrivateProfileString("SCAN", "gdir", "", temp, 500, Application.StartupPath + "\\" + "db.ini");
            return temp.ToString();
        }
    }
}

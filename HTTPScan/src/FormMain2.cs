/*
 * Static fields that FormMain sets when a subject is chosen; szzdmofxq holds a quoted SQL IN-list
 * and defaults to ('').
 */
using System.Windows.Forms;

namespace HTTPScan
{
    public partial class FormMain2 : Form
    {
        //当前科目
        public static string scurkmdm = "";
        public static string scurkmmc = "";
        //当前区县及其组织代码列表 ('a','b')
        public static string szzdmofxq = "('')";
        public static string sxqmc = "";
        //未对应记录数
        public static int iwdy = 0;
    }
}

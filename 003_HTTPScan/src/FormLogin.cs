using System;
using System.Windows.Forms;

namespace HTTPScan
{
    //登录：输入扫描用户及密码
    public partial class FormLogin : FormVermm
    {
        public FormLogin()
        {
            this.textBox1.ReadOnly = false;
            this.Text = "用户登录";
        }
    }
}

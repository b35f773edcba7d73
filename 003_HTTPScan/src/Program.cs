using System;
using System.Windows.Forms;

namespace HTTPScan
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new FormLogin());
        }
    }
}

/*
 * Loads db.ini settings, shows the login dialog modally, and starts the main form only if login
 * returns OK; any other result exits.
 */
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
            getpara.GetIni(0);
            FormLogin fl = new FormLogin();
            if (fl.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            Application.Run(new FormMain());
        }
    }
}

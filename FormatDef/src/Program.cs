/*
 * Starts the application: loads settings with getpara.GetIni, lets up to seven positional
 * arguments override getpara fields, copies scurksdm to HTTPScan.getpara and runs mainFrm.
 */
using System;
using System.Windows.Forms;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]

namespace FormatDef
{
    static class Program
    {
        //参数(可选, 依次): 考试id 考试代码 科目代码 科目名称 答题卡张数 流程模式 评阅模式(sqyyhms)
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            getpara.GetIni(0);
            if (args.Length > 0) getpara.sslid = args[0];
            if (args.Length > 1) getpara.scurksdm = args[1];
            if (args.Length > 2) getpara.scurkmdm = args[2];
            if (args.Length > 3) getpara.scurkmmc = args[3];
            // int.Parse throws on a non-numeric fifth argument.
            if (args.Length > 4) getpara.istxsl = int.Parse(args[4]);
            if (args.Length > 5) getpara.slzxms = args[5];
            if (args.Length > 6) getpara.sqyyhms = args[6];
            // Copied after parsing, so HTTPScan sees the command-line value when one was given.
            HTTPScan.getpara.scurksdm = getpara.scurksdm;
            Application.Run(new mainFrm());
        }
    }
}

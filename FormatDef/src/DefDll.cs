/*
 * Turns answer-sheet text into a format: readjson builds pages and images from downloaded JPEGs
 * and saves a format file, while readdtkxx fills mainFrm's pending SQL lists for objective and
 * subjective questions. Lines are split on '|' into items and on ';' into fields, and regions
 * carry page fractions that are scaled by the page size from LoadDll.GetPageWH. Both rely on the
 * getpara subject and database values being set first.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace FormatDef
{
    //答题卡信息(dtkxx)转格式文件: 四行文本 客观题 | 主观题 | 关键字区 | 标记点数, 坐标为页面宽高的比例
    public class DefDll
    {
        //由答题卡信息和下载的页面图像 tmpimg\{dtkid}_{n}.jpg 生成格式文件 outSubPath,
        //并写出格式定义读取的 tmpimg\dtkxx.tmp 和制卡样张 dtk_sample_full_{n}.jpg(没有扫描样张 sample_full_{n}.jpg 时也作样张); <0 失败
        public static int readjson(string dtkxxJson, string dtkid, string outSubPath)
        {
            // Null input becomes empty; carriage returns are removed so both CRLF and LF text
            // split the same way.
            string[] lines = (dtkxxJson ?? "").Replace("\r", "").Split('\n');
            // Only the line count is checked here; the content is stored as-is for later reading.
            if (lines.Length < 4)
            {
                return -1;
            }
            string sdir = Application.StartupPath + "\\tmpimg\\";
            // Written with the system's ANSI code page before any image check, so the file exists
            // even when no pages are found.
            File.WriteAllText(sdir + "dtkxx.tmp", dtkxxJson, System.Text.Encoding.Default);

            LoadDll.InitDll();
            int n = 0;
            // Counts consecutive pages starting at {dtkid}_1.jpg and stops at the first gap, so _1
            // and _3 without _2 counts as one page.
            while (File.Exists(string.Format("{0}{1}_{2}.jpg", sdir, dtkid, n + 1)))
            {
                n++;
            }
            if (n == 0)
            {
                return -2;
            }
            // Two pages per sheet, rounded up: n=3 gives 2 sheets.
            byte subid = (byte)LoadDll.AddSub(getpara.scurkmdm, getpara.scurkmmc, (byte)((n + 1) / 2), 0);
            for (int i = 1; i <= n; i++)
            {
                string simg = string.Format("{0}{1}_{2}.jpg", sdir, dtkid, i);
                File.Copy(simg, string.Format("{0}dtk_sample_full_{1}.jpg", sdir, i), true);
                // An existing scanned sample is kept; only a missing one is filled from the
                // downloaded page.
                if (!File.Exists(string.Format("{0}sample_full_{1}.jpg", sdir, i)))
                {
                    File.Copy(simg, string.Format("{0}sample_full_{1}.jpg", sdir, i));
                }
                int h, w;
                // Only the dimensions are read, and the image and stream are disposed before the
                // file is read again below.
                using (FileStream fs = File.OpenRead(simg))
                using (Image img = Image.FromStream(fs))
                {
                    h = img.Height;
                    w = img.Width;
                }
                // Odd pages are side A and even pages side B of sheet (i+1)/2: i=3 gives sheet 2,
                // side A.
                byte pageid = (byte)LoadDll.AddPage(subid, (byte)((i + 1) / 2), (byte)(i % 2 == 1 ? 'A' : 'B'), (byte)i);
                // Raw file bytes go through the shared LoadDll.ImgBuf, and len tells AddImg how
                // much of it is valid.
                int len = LoadDll.Read_File(simg, LoadDll.ImgBuf);
                LoadDll.AddImg(pageid, 150, LoadDll.ImgBuf, len, 0, h, w);
            }
            // Returns the page count on success.
            return LoadDll.SaveSubFile(outSubPath) < 0 ? -3 : n;
        }

        //答题卡的客观题(已有的题只改满分)和主观题写入待保存的试题语句(mainFrm.kgt_xmlsqls/zgt_xmlsqls), 页面大小取当前格式
        public static int readdtkxx(string dtkxx)
        {
            string[] lines = (dtkxx ?? "").Replace("\r", "").Split('\n');
            // Cleared before validation, so bad input leaves both lists empty rather than holding
            // stale statements.
            mainFrm.kgt_xmlsqls.Clear();
            mainFrm.zgt_xmlsqls.Clear();
            if (lines.Length < 2)
            {
                return -1;
            }
            // Single quotes are doubled because values are spliced into SQL text.
            string skm = getpara.scurkmdm.Replace("'", "''");
            // Gives a prefix such as db.t_{ksdm}_, to which kgtxxb, txqyxxb and zgtxxb are
            // appended.
            string stb = string.Format("{0}.t_{1}_", getpara.strDatabase, getpara.scurksdm);
            int ikgt = 0;
            foreach (string line in lines[0].Split('|'))
            {
                string[] parts = line.Split(';');
                // Only six-field items count; ikgt numbers the accepted items 1,2,3 regardless of
                // their position in the line.
                if (parts.Length != 6)
                {
                    continue;
                }
                ikgt++;
                double dmf = double.Parse(parts[2], CultureInfo.InvariantCulture);
                // For a question number that already exists, only the full mark mffs is updated
                // and the other columns keep their values.
                mainFrm.kgt_xmlsqls.Add(string.Format(CultureInfo.InvariantCulture, "insert {0}kgtxxb (kmdm,kgtbh,dawz,xzlx,dtth,xtth,bzda,mffs,bff) values ('{1}','{2}','{2}','0','1','{2}','',{3},0) ON DUPLICATE KEY UPDATE mffs = {3}",
                    stb, skm, ikgt, dmf));
            }
            int iqy = 0, istbh = 0;
            foreach (string line in lines[1].Split('|'))
            {
                string[] parts = line.Split(';');
                // An item needs a name, a full mark and at least one region, each region being
                // page,x1,y1,x2,y2.
                if (parts.Length < 3)
                {
                    continue;
                }
                string qy = "";
                for (int j = 2; j < parts.Length; j++)
                {
                    string[] p = parts[j].Split(',');
                    // Malformed regions are skipped without consuming a region id.
                    if (p.Length != 5)
                    {
                        continue;
                    }
                    int page = Convert.ToInt32(p[0]), w = 0, h = 0, dpi = 0;
                    // Pixel size of that page in the currently loaded format.
                    LoadDll.GetPageWH(page, ref w, ref h, ref dpi);
                    iqy++;
                    // Comma list of this question's region ids, e.g. "3,4", stored in TXQY.
                    qy += (qy == "" ? "" : ",") + iqy;
                    // Fractions become pixels: w=2480 and x1=0.1 give 248; the value ends with the
                    // page width and height and a trailing 0.
                    string qw = string.Format("{0}:{1};{2};{3};{4};{5};{6};0", page,
                        (int)(w * double.Parse(p[1], CultureInfo.InvariantCulture)), (int)(h * double.Parse(p[2], CultureInfo.InvariantCulture)),
                        (int)(w * double.Parse(p[3], CultureInfo.InvariantCulture)), (int)(h * double.Parse(p[4], CultureInfo.InvariantCulture)), w, h);
                    mainFrm.zgt_xmlsqls.Add(string.Format("insert {0}txqyxxb (KMDM,QYID,QYMC,QYWZ) values ('{1}',{2},'{2}','{3}')", stb, skm, iqy, qw));
                }
                // The question number advances even when none of its regions were valid.
                istbh++;
                double dmf = double.Parse(parts[1], CultureInfo.InvariantCulture);
                mainFrm.zgt_xmlsqls.Add(string.Format(CultureInfo.InvariantCulture, "insert {0}zgtxxb (KMDM,STBH,STMC,STMF,TXQY,DFDSL,DFDMC,DFDFS) values ('{1}','{2}','{3}',{4},'{5}','1','{3}','{4}')",
                    stb, skm, istbh, parts[0].Replace("'", "''"), dmf, qy));
            }
            // Only the objective count is returned.
            return ikgt;
        }
    }
}

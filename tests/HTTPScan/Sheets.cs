using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;

namespace Tests.HTTPScan
{
    // Test answer sheets of one face pair: 7 key columns of bubbles 0-9, 5 questions A-D, a QR code naming the sheet; and their template,
    // written through FormatDef's template store (its LoadDll) as FormatDef saves it.
    public static class Sheets
    {
        public const int W = 600, H = 800;
        public const string Ewm = "DTK24001001";

        private static Rectangle Key(int col, int digit) { return new Rectangle(60 + col * 30, 100 + digit * 24, 18, 12); }
        private static Rectangle Ans(int q, int opt) { return new Rectangle(330 + opt * 30, 100 + q * 24, 18, 12); }
        private static readonly Rectangle Qr = new Rectangle(380, 420, 160, 160);

        // key "" draws a blank sheet (the template's image); answers one letter a question; shift moves the print right and down
        public static void Make(string path, string key, string answers = "ABCDA", int shift = 0)
        {
            using (Bitmap b = new Bitmap(W, H))
            using (Graphics g = Graphics.FromImage(b))
            {
                g.Clear(Color.White);
                g.TranslateTransform(shift, shift);
                g.FillRectangle(Brushes.Black, 20, 20, 30, 15);
                g.FillRectangle(Brushes.Black, W - 50, H - 35, 30, 15);
                for (int c = 0; c < 7; c++)
                    for (int d = 0; d < 10; d++)
                        if (c < key.Length && key[c] - '0' == d) g.FillEllipse(Brushes.Black, Key(c, d)); else g.DrawEllipse(Pens.Black, Key(c, d));
                for (int q = 0; q < 5; q++)
                    for (int o = 0; o < 4; o++)
                        if (key != "" && answers[q] - 'A' == o) g.FillEllipse(Brushes.Black, Ans(q, o)); else g.DrawEllipse(Pens.Black, Ans(q, o));
                using (Bitmap q = new ZXing.BarcodeWriter { Format = ZXing.BarcodeFormat.QR_CODE, Options = { Width = Qr.Width, Height = Qr.Height, Margin = 1 } }.Write(Ewm))
                    g.DrawImage(q, Qr);
                g.DrawRectangle(Pens.Black, 40, 620, 520, 150);
                b.Save(path, ImageFormat.Jpeg);
            }
        }

        // a sheet the recognition cannot place: the scanner's lid, dark all over
        public static void Dark(string path)
        {
            using (Bitmap b = new Bitmap(W, H))
            using (Graphics g = Graphics.FromImage(b))
            {
                g.Clear(Color.FromArgb(60, 60, 60));
                b.Save(path, ImageFormat.Jpeg);
            }
        }

        private static readonly Type L = typeof(global::FormatDef.mainFrm).Assembly.GetType("FormatDef.LoadDll");

        private static int Def(string name, params object[] args)
        {
            return Convert.ToInt32(L.GetMethod(name, BindingFlags.Public | BindingFlags.Static).Invoke(null, args));
        }

        // the template: subject 001, one sheet (pages A and B) with their two marks, key OMR (used 3), answers OMR (used 4), QR code block
        public static void Template(string subpath)
        {
            string img = Path.Combine(Path.GetTempPath(), "sheet_blank.jpg");
            Make(img, "");
            byte[] jpg = File.ReadAllBytes(img);
            Def("InitDll");
            int sub = Def("AddSub", "001", "语文", (byte)1, (byte)0);
            int pa = Def("AddPage", (byte)sub, (byte)1, (byte)'A', (byte)1), pb = Def("AddPage", (byte)sub, (byte)1, (byte)'B', (byte)2);
            foreach (int p in new[] { pa, pb })
            {
                Def("AddImg", (byte)p, 150, jpg, jpg.Length, (byte)0, H, W);
                Def("AddSynInfo", (byte)p, 20, H - 35, 50, H - 20, (byte)5);
                Def("AddSynInfo", (byte)p, W - 50, 20, W - 20, 35, (byte)5);
            }
            for (int c = 0; c < 7; c++)
            {
                ushort id = (ushort)Def("AddOmrInfo", (byte)pa, (byte)3, (byte)1);
                for (int d = 0; d < 10; d++)
                    Point(id, (byte)('0' + d), c, d, Key(c, d));
            }
            for (int q = 0; q < 5; q++)
            {
                ushort id = (ushort)Def("AddOmrInfo", (byte)pa, (byte)4, (byte)1);
                for (int o = 0; o < 4; o++)
                    Point(id, (byte)('A' + o), q, o, Ans(q, o));
            }
            Def("AddCode8Info", (byte)pa, Qr.Left, H - Qr.Bottom, Qr.Right, H - Qr.Top, (byte)0);
            Directory.CreateDirectory(Path.GetDirectoryName(subpath));
            Def("SaveSubFile", subpath);
        }

        private static void Point(ushort id, byte ch, int x, int y, Rectangle r)
        {
            Def("AddOmrPoint", id, ch, x, y, r.Left, H - r.Bottom, r.Right, H - r.Top);
        }

        // the scanner's folder: front and back of each sheet in name order; key null = a dark sheet
        public static string Batch(params string[] keys)
        {
            string dir = Path.Combine(Path.GetTempPath(), "scanbatch");
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
            Directory.CreateDirectory(dir);
            for (int i = 0; i < keys.Length; i++)
            {
                string f = Path.Combine(dir, string.Format("{0:00}a.jpg", i)), r = Path.Combine(dir, string.Format("{0:00}b.jpg", i));
                if (keys[i] == null) { Dark(f); Dark(r); }
                else { Make(f, keys[i]); Make(r, ""); }
            }
            return dir;
        }
    }
}

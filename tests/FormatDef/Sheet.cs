/*
 * Draws an answer sheet image with known content and saves it as a JPEG. The region rectangles are
 * public statics, so a test can check the same places that Make drew into. Make only reads them,
 * so they stay the same between calls.
 */
using System.Drawing;
using System.Drawing.Imaging;

namespace Tests.FormatDef
{
    // A blank answer sheet at 150 dpi: corner marks, header box, QR code, bubbles (some filled), a subjective box.
    public static class Sheet
    {
        /// <summary>
        /// 1240 by 1754 pixels is A4, about 8.27 by 11.69 inches, at the 150 dpi stated above.
        /// </summary>
        public const int W = 1240, H = 1754;
        /// <summary>
        /// Each mark is 40 by 20 and sits 60 pixels in from its corner: the right marks end at 1180
        /// = W - 60 and the bottom marks end at 1694 = H - 60.
        /// </summary>
        public static readonly Rectangle[] Marks = { new Rectangle(60, 60, 40, 20), new Rectangle(1140, 60, 40, 20), new Rectangle(60, 1674, 40, 20), new Rectangle(1140, 1674, 40, 20) };
        public static readonly Rectangle Header = new Rectangle(100, 160, 1040, 200), Qr = new Rectangle(900, 400, 200, 200), Bubbles = new Rectangle(130, 420, 260, 220), Answer = new Rectangle(100, 700, 1040, 700);

        public static void Make(string path, string qrText)
        {
            using (var bmp = new Bitmap(W, H))
            using (var g = Graphics.FromImage(bmp))
            using (var font = new Font("宋体", 16))
            {
                g.Clear(Color.White);
                foreach (var m in Marks) g.FillRectangle(Brushes.Black, m);
                g.DrawString("期末考试 答题卡", font, Brushes.Black, 500, 100);
                g.DrawRectangle(Pens.Black, Header);
                g.DrawString("姓名：            考号：", font, Brushes.Black, 130, 200);
                var qr = new ZXing.BarcodeWriter { Format = ZXing.BarcodeFormat.QR_CODE, Options = { Width = Qr.Width, Height = Qr.Height, Margin = 1 } };
                using (var q = qr.Write(qrText)) g.DrawImage(q, Qr.X, Qr.Y, Qr.Width, Qr.Height);
                for (int i = 0; i < 5; i++)
                    for (int j = 0; j < 4; j++)
                    {
                        // There are five rows 40 apart and four columns 60 apart. Row i fills
                        // column i % 4, so rows 0 to 3 fill the diagonal and row 4 fills column 0
                        // again. The last bubble ends at 360, 628, inside Bubbles.
                        var r = new Rectangle(150 + j * 60, 450 + i * 40, 30, 18);
                        if (j == i % 4) g.FillEllipse(Brushes.Black, r); else g.DrawEllipse(Pens.Black, r);
                    }
                g.DrawRectangle(Pens.Black, Answer);
                g.DrawString("主观题", font, Brushes.Black, 130, 730);
                g.DrawString("第1页", font, Brushes.Black, 580, 1600);
                bmp.Save(path, ImageFormat.Jpeg);
            }
        }
    }
}

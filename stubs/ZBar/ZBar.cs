// Stands for the ZBar .NET wrapper (ZBar.ImageScanner / ZBar.Symbol): barcodes are read by ZXing.Net, trying harder and every symbol in the image.
using System;
using System.Collections.Generic;
using System.Drawing;
using ZXing;

namespace ZBar
{
    public class Symbol
    {
        public string Data { get; set; }
    }

    public class ImageScanner : IDisposable
    {
        public List<Symbol> Scan(Image image)
        {
            BarcodeReader reader = new BarcodeReader();
            reader.Options.TryHarder = true;
            reader.Options.CharacterSet = "UTF-8";
            reader.AutoRotate = true;
            List<Symbol> symbols = new List<Symbol>();
            Result[] results = reader.DecodeMultiple(new Bitmap(image));
            if (results != null)
            {
                foreach (Result r in results)
                    symbols.Add(new Symbol { Data = r.Text });
            }
            return symbols;
        }

        void IDisposable.Dispose()
        {
        }
    }
}

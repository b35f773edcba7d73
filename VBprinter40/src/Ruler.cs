using System;
using System.Drawing;

namespace VBprinter40
{
	/// <summary>
	/// Converts between screen pixels and millimetres at the screen's DPI; horizontal selects DpiX, else DpiY.
	/// </summary>
	public class Ruler
	{
		private float dpix;
		private float dpiy;

		public Ruler()
		{
			using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
			{
				dpix = g.DpiX;
				dpiy = g.DpiY;
			}
		}

		public float ConvertToMM(float px, bool horizontal)
		{
			return (float)(px / (horizontal ? dpix : dpiy) * 2.54 * 10.0);
		}

		public float ConvertFromMM(float mm, bool horizontal)
		{
			return (float)(mm / 10f / 2.54 * (horizontal ? dpix : dpiy));
		}
	}
}

using System.Collections.Generic;
using System.Drawing.Printing;
using System.Linq;

namespace VBprinter40
{
	/// <summary>
	/// Looks up a paper of a printer ("" is the default printer) by name or by kind; null when the printer has none.
	/// </summary>
	public class definepaper
	{
		public PaperSize GetPrintForm(string printername, string papername)
		{
			foreach (PaperSize ps in GetPaperSizes(printername))
			{
				if (ps.PaperName == papername)
					return ps;
			}
			return null;
		}

		public PaperSize GetPrintForm(string printername, PaperKind kind)
		{
			foreach (PaperSize ps in GetPaperSizes(printername))
			{
				if (ps.Kind == kind)
					return ps;
			}
			return null;
		}

		/// <summary>
		/// The papers of a printer; none when no such printer is installed.
		/// </summary>
		public static IEnumerable<PaperSize> GetPaperSizes(string printername)
		{
			PrinterSettings settings = new PrinterSettings();
			if (!string.IsNullOrEmpty(printername))
				settings.PrinterName = printername;
			if (!settings.IsValid)
				return new PaperSize[0];
			return settings.PaperSizes.Cast<PaperSize>();
		}
	}
}

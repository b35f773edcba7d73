/*
 * Holds one shared Microsoft.VisualBasic.Devices.Computer instance for the program.
 */
namespace VBprinter40.My
{
	internal static class MyProject
	{
		internal static readonly Microsoft.VisualBasic.Devices.Computer Computer = new Microsoft.VisualBasic.Devices.Computer();
	}
}

/*
 * Entry point: runs frmCityView as the main window on an STA thread.
 */
using System;
using System.Windows.Forms;

namespace CityView
{
	internal static class Program
	{
		[STAThread]
		private static void Main()
		{
			Application.Run(new frmCityView());
		}
	}
}

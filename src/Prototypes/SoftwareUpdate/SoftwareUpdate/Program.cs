using System;
using System.Globalization;
using System.Windows.Forms;

namespace SoftwareUpdate
{
	// Does the native host's part: creates the host on a catalog and shows the dialog.
	static class Program
	{
		[STAThread]
		unsafe static void Main(string[] args)
		{
			ManagerInterface host = new ManagerInterface(args[0]);
			using (ManagerForm form = new ManagerForm(&host, CultureInfo.CurrentUICulture.LCID, true))
			{
				form.ShowDialog();
			}
		}
	}
}

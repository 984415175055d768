using System;
using System.Windows.Forms;

namespace GLSharp_template
{
	static class Program
	{
		/// <summary>
		/// Screen-saver start: /s (or nothing) runs the saver full screen, /c (or /c:HWND) the
		/// settings dialog, /p HWND the preview inside that window.
		/// </summary>
		[STAThread]
		static void Main (string[] args)
		{
			string mode = args.Length > 0 ? args[0].ToLowerInvariant () : "/s";
			if (mode.StartsWith ("/c"))
				Application.Run (new ConfigForm ());
			else if (mode.StartsWith ("/p") && args.Length > 1)
				Application.Run (new Form1 (new IntPtr (long.Parse (args[1]))));
			else
				Application.Run (new Form1 ());
		}
	}
}

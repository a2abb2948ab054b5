/*
 * Entry point: runs a frm window on an STA thread until it closes.
 */
using System;
using System.Windows.Forms;

namespace sqbSoftUpdae
{
	static class Program
	{
		[STAThread]
		static void Main()
		{
			// Blocks here; Main returns once the form closes.
			Application.Run(new frm());
		}
	}
}

// Stand-in for the main program that update.exe restarts at its end: it records that it started.
using System;
using System.IO;

class MainProgram
{
	static void Main()
	{
		File.AppendAllText("main-program.log", "started" + Environment.NewLine);
	}
}

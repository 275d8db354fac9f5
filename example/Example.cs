/*
 * Prints what ZenraRix reports for one installed software database: a work product's version, the
 * enabled options, the application list and, when a third argument is given, whether that manifest
 * may be installed.
 */
using System;

/// <summary>
/// Prints what ZenraRix answers a caller from an installed software database.
/// </summary>
public class Example
{
	public static void Main(string[] args)
	{
		if (args.Length < 2)
		{
			Console.WriteLine("Usage: Example.exe <ISD path> <work product name> [<SRM path>]");
			return;
		}
		// The later queries run against the database that this static names, so it has to be set
		// before any of them.
		ZenraRix.cfgFile = args[0];
		Console.WriteLine(args[1] + " version: " + ZenraRix.getVersion(args[1]));

		Console.WriteLine("Enabled options:");
		string[] options = ZenraRix.getOptionList();
		// getOptionList answers null when the database has no options, so the loop is guarded.
		if (options != null)
		{
			foreach (string option in options)
			{
				Console.WriteLine("\t" + option);
			}
		}

		Console.WriteLine("Applications (menu name, menu, target):");
		AppListEntry[] applications = ZenraRix.getApplicationList();
		if (applications != null)
		{
			foreach (AppListEntry application in applications)
			{
				Console.WriteLine("\t" + application.menuName + ", " + application.menu + ", " + application.target);
			}
		}

		if (args.Length > 2)
		{
			Console.WriteLine("Install of " + args[2] + " allowed: " + ZenraRix.isInstallAllowed(args[2]));
		}
	}
}

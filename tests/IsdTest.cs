using System;
using System.IO;
using Microsoft.Win32;
using Xunit;

// ZenraRix keeps its database path in a static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test works in a temporary folder of its own, which is also the working folder while it
/// runs (so C:\Zalrotor\ lands in it), against a registry kept in a temporary folder that has no
/// Zalrotor key when the test starts.
/// </summary>
public abstract class IsdTest : IDisposable
{
	protected readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
	readonly string oldDir = Environment.CurrentDirectory;

	static IsdTest()
	{
		string registryDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		Directory.CreateDirectory(registryDir);
		Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", registryDir);
	}

	protected IsdTest()
	{
		Directory.CreateDirectory(dir);
		Environment.CurrentDirectory = dir;
		// Each save backs the database up into C:\Zalrotor\xml.bak\, which must exist.
		Directory.CreateDirectory(Path.Combine(dir, "C:", "Zalrotor", "xml.bak"));
		// Mono keeps a key apart for each spelling of its name, so the tests spell it as ZenraRix
		// does, with the trailing backslash.
		Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Zalrotor\", false);
	}

	// The folder stays: the literal "C:\Zalrotor\xml.bak\" folder that each save makes in it
	// cannot be deleted under MONO_IOMAP.
	public void Dispose()
	{
		Environment.CurrentDirectory = oldDir;
	}

	protected string Write(string name, string xml)
	{
		string path = Path.Combine(dir, name);
		File.WriteAllText(path, xml);
		return path;
	}

	protected static string Isd(string workproducts)
	{
		return "<ZalrotorInstalledSoftwareDatabase>" + workproducts + "</ZalrotorInstalledSoftwareDatabase>";
	}

	protected static System.Xml.XmlNodeList Select(string path, string xpath)
	{
		System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
		doc.Load(path);
		return doc.SelectNodes(xpath);
	}
}

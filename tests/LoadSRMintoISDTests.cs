/*
 * Tests LoadSRMintoISD.Main in three ways. Given a manifest and a database path, it loads the
 * manifest's work product into that database and replaces any entry with the same name. Given only
 * a manifest, it writes into a new database at the path the registry names. Given "-remove" and a
 * name, it deletes that work product from the database cfgFile names.
 */
using System.IO;
using Microsoft.Win32;
using Xunit;

public class LoadSRMintoISDTests : IsdTest
{
	/// <summary>
	/// A second work product that every load must leave untouched.
	/// </summary>
	const string Other = "<WORKPRODUCT><NAME>Other</NAME><VERSION>1.0</VERSION></WORKPRODUCT>";

	string Manifest(string name, string version)
	{
		// The file is named from the name and version, so Scope 1.0 and Scope 2.0 are written to
		// separate manifests.
		return Write(name + version + ".srm", "<ZalrotorSoftwareReleaseManifest><WORKPRODUCT><NAME>" + name
			+ "</NAME><VERSION>" + version + "</VERSION></WORKPRODUCT></ZalrotorSoftwareReleaseManifest>");
	}

	[Fact]
	public void LoadsAManifestIntoTheGivenDatabaseAndReplacesAnEntryOfTheSameName()
	{
		string isd = Write("ISD.xml", Isd(Other));

		LoadSRMintoISD.Main(new string[] { Manifest("Scope", "1.0"), isd });
		Assert.Equal("1.0", Select(isd, "//WORKPRODUCT[NAME='Scope']/VERSION")[0].InnerText);

		LoadSRMintoISD.Main(new string[] { Manifest("Scope", "2.0"), isd });
		System.Xml.XmlNodeList scope = Select(isd, "//WORKPRODUCT[NAME='Scope']");
		// A count of one shows that the second load replaced the Scope entry and did not add
		// another.
		Assert.Equal(1, scope.Count);
		Assert.Equal("2.0", scope[0].SelectSingleNode("VERSION").InnerText);
		Assert.Equal("1.0", Select(isd, "//WORKPRODUCT[NAME='Other']/VERSION")[0].InnerText);

		// A key with no predicate names the element that is created when none is there.
		Assert.True(ZenraRix.replaceElement("/ZalrotorInstalledSoftwareDatabase/NOTES", scope[0]));
		// The call writes into isd, so Main left ZenraRix pointed at the database it was given.
		Assert.Equal("Scope", Select(isd, "/ZalrotorInstalledSoftwareDatabase/NOTES/NAME")[0].InnerText);
	}

	[Fact]
	public void LoadsAManifestAloneIntoANewDatabaseThatTheRegistryNames()
	{
		// The db folder does not exist yet, and the load has to create it.
		string isd = Path.Combine(dir, "db", "ISD.xml");
		using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Zalrotor\"))
		{
			key.SetValue("InstalledSoftwareDatabase", isd);
		}

		LoadSRMintoISD.Main(new string[] { Manifest("Scope", "1.0") });

		Assert.Equal("1.0", Select(isd, "//WORKPRODUCT[NAME='Scope']/VERSION")[0].InnerText);
		Assert.Contains("xsl:stylesheet", File.ReadAllText(Path.Combine(dir, "db", "stylesheets", "BeltaraISD.xsl")));
	}

	[Fact]
	public void RemovesTheNamedWorkProduct()
	{
		ZenraRix.cfgFile = Write("ISD.xml", Isd("<WORKPRODUCT><NAME>Scope</NAME></WORKPRODUCT>" + Other));

		// No database path is passed here, so the removal uses the file that cfgFile names.
		LoadSRMintoISD.Main(new string[] { "-remove", "Scope" });

		Assert.Equal(0, Select(ZenraRix.cfgFile, "//WORKPRODUCT[NAME='Scope']").Count);
		Assert.Equal(1, Select(ZenraRix.cfgFile, "//WORKPRODUCT[NAME='Other']").Count);
	}
}

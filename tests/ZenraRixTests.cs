/*
 * Tests ZenraRix queries against small databases that are built as XML strings. Each database
 * holds a firmware work product with fixed features, an APP product with the options a test
 * supplies and a CWAPP product with option 5. The tests cover path discovery, version parsing,
 * reading and writing features, option and application listing, the requirement comparators and
 * the install check for manifests.
 */
using System.IO;
using Microsoft.Win32;
using Xunit;

public class ZenraRixTests : IsdTest
{
	/// <summary>
	/// Its version 2.3, its CHANNELCOUNT 4, its MEMORY 16xL and its BUS list are the values that
	/// the requirement theory compares against.
	/// </summary>
	const string Firmware = "<WORKPRODUCT><NAME>Performance DPO Firmware</NAME><VERSION>2.3</VERSION>"
		+ "<COMPONENT><NAME>Boot</NAME><VERSION>1.4</VERSION></COMPONENT>"
		+ "<FEATURES><CHANNELCOUNT>4</CHANNELCOUNT><MEMORY>16xL</MEMORY><BUS>GPIB USB</BUS></FEATURES></WORKPRODUCT>";

	/// <summary>
	/// An OPTION; each requirement is written "FROM|COMPARATOR|FEATURENAME|FEATUREVALUE" and they
	/// are joined with ';'.
	/// </summary>
	static string Option(int number, string target, string requirements)
	{
		string option = "<OPTION><APPNUMBER>" + number + "</APPNUMBER><NOMENCLATURE>Opt" + number + "</NOMENCLATURE><NAME>" + target + "</NAME>"
			+ "<MENUENTRY><MENU>Multipurpose</MENU><MENUNAME>DPO100</MENUNAME><TARGET>" + target + "</TARGET></MENUENTRY>";
		// RemoveEmptyEntries means that an empty requirements string produces an option with no
		// RQDFEATURE.
		foreach (string requirement in requirements.Split(new char[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries))
		{
			string[] part = requirement.Split('|');
			// A two-part requirement such as "Missing|EXISTS" gets no feature name or value.
			// "Performance DPO Firmware|ATLEAST|VERSION|2.1" gets FROM, COMPARATOR ATLEAST,
			// FEATURENAME VERSION and FEATUREVALUE 2.1.
			option += "<RQDFEATURE><FROM>" + part[0] + "</FROM><COMPARATOR>" + part[1] + "</COMPARATOR>"
				+ (part.Length > 2 ? "<FEATURENAME>" + part[2] + "</FEATURENAME><FEATUREVALUE>" + part[3] + "</FEATUREVALUE>" : "")
				+ "</RQDFEATURE>";
		}
		return option + "</OPTION>";
	}

	/// <summary>
	/// Points ZenraRix at a database of the firmware, an APP work product with the given options
	/// and a CWAPP work product with option 5.
	/// </summary>
	void UseDatabase(string appOptions)
	{
		// The APP options sit inside the COMPONENT of EMC, and Logger is a CWAPP that carries
		// option 5 with no requirements.
		ZenraRix.cfgFile = Write("ISD.xml", Isd(Firmware
			+ "<WORKPRODUCT><NAME>EMC</NAME><TYPE>APP</TYPE><COMPONENT>" + appOptions + "</COMPONENT></WORKPRODUCT>"
			+ "<WORKPRODUCT><NAME>Logger</NAME><TYPE>CWAPP</TYPE><COMPONENT>" + Option(5, "Logger", "") + "</COMPONENT></WORKPRODUCT>"));
	}

	[Fact]
	public void GetISWDPathCreatesTheRegistryKeyAndTheDatabaseWhenTheKeyIsAbsent()
	{
		// The base constructor removed the registry key, so the default path is returned, stored
		// in the registry and created as a file inside the working folder.
		Assert.Equal(@"C:\Zalrotor\ISD.xml", ZenraRix.getISWDPath());

		using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Zalrotor\"))
		{
			Assert.Equal(@"C:\Zalrotor\ISD.xml", key.GetValue("InstalledSoftwareDatabase"));
		}
		Assert.True(File.Exists(Path.Combine(dir, "C:", "Zalrotor", "ISD.xml")));
	}

	[Fact]
	public void ConvertStringToVerNumberJoinsTheDigitsAfterTheSpace()
	{
		Assert.Equal("1.0.5.7", ZenraRix.ConvertStringToVerNumber("1.0.5 rc7"));
		Assert.Equal("2.1.12", ZenraRix.ConvertStringToVerNumber("2.1 rc12"));
		Assert.Equal("1.0.5.7", ZenraRix.ConvertStringToVerNumber("1.0.5 rc 7"));
		Assert.Equal("1.0.5", ZenraRix.ConvertStringToVerNumber("1.0.5"));
		Assert.Equal("1.0.5 beta", ZenraRix.ConvertStringToVerNumber("1.0.5 beta"));
	}

	[Fact]
	public void ReadsVersionsFeaturesAndFieldsAndEmptyForWhatIsNotThere()
	{
		UseDatabase("");

		Assert.Equal("2.3", ZenraRix.getVersion("Performance DPO Firmware"));
		Assert.Equal("1.4", ZenraRix.getVersion("Performance DPO Firmware", "Boot"));
		Assert.Equal("4", ZenraRix.getFeature("Performance DPO Firmware", "CHANNELCOUNT"));
		Assert.Equal("CWAPP", ZenraRix.getField("//WORKPRODUCT[NAME='Logger']/TYPE"));
		// A lookup that finds nothing returns an empty string, not null.
		Assert.Equal("", ZenraRix.getVersion("Missing"));
		Assert.Equal("", ZenraRix.getVersion("Performance DPO Firmware", "Missing"));
		Assert.Equal("", ZenraRix.getFeature("Performance DPO Firmware", "MISSING"));
		Assert.Equal("", ZenraRix.getField("//MISSING"));

		// A database file that does not exist also yields an empty string.
		ZenraRix.cfgFile = Path.Combine(dir, "Missing.xml");
		Assert.Equal("", ZenraRix.GetValue("//NAME"));
	}

	[Fact]
	public void SetFeatureChangesOrCreatesAFeatureOfAKnownWorkProduct()
	{
		UseDatabase("");

		// EMC has no FEATURES element, so LANGUAGE has to be created. An unknown work product
		// returns false.
		Assert.True(ZenraRix.setFeature("Performance DPO Firmware", "CHANNELCOUNT", "2"));
		Assert.True(ZenraRix.setFeature("EMC", "LANGUAGE", "en"));
		Assert.False(ZenraRix.setFeature("Missing", "LANGUAGE", "en"));

		Assert.Equal("2", ZenraRix.getFeature("Performance DPO Firmware", "CHANNELCOUNT"));
		Assert.Equal("en", ZenraRix.getFeature("EMC", "LANGUAGE"));
		Assert.Equal(1, Select(ZenraRix.cfgFile, "//WORKPRODUCT[NAME='Performance DPO Firmware']/FEATURES/CHANNELCOUNT").Count);

		// A database that another program holds open for reading cannot be written.
		using (new FileStream(ZenraRix.cfgFile, FileMode.Open, FileAccess.Read, FileShare.Read))
		{
			// The open read-only share blocks the write, and setFeature reports this as false
			// rather than throwing.
			Assert.False(ZenraRix.setFeature("EMC", "LANGUAGE", "de"));
		}
	}

	[Fact]
	public void GetOptionListSortsTheOptionsAndIsNullWithoutOptions()
	{
		UseDatabase(Option(3, "MaskLimit", "") + Option(1, "EmcTestBase", ""));

		// Each entry reads "APPNUMBER NOMENCLATURE: NAME". Options 3 and 1 from EMC and 5 from
		// Logger come out sorted as 1, 3, 5.
		Assert.Equal(new string[] { "1 Opt1: EmcTestBase", "3 Opt3: MaskLimit", "5 Opt5: Logger" }, ZenraRix.getOptionList());

		ZenraRix.cfgFile = Write("ISD.xml", Isd(Firmware));
		// A database without any OPTION gives null, not an empty array.
		Assert.Null(ZenraRix.getOptionList());
	}

	[Fact]
	public void GetApplicationListTakesTheAllowedOptionsOfTheTypeInAppNumberOrder()
	{
		// Option 2 requires a missing product and is left out. Options 1 and 4 share the target
		// EmcTestBase, and it appears only once. Ordering by number gives EmcTestBase (1) before
		// MaskLimit (3). Logger is left out because it is not of type APP.
		UseDatabase(Option(3, "MaskLimit", "") + Option(2, "Refused", "Missing|EXISTS")
			+ Option(1, "EmcTestBase", "") + Option(4, "EmcTestBase", ""));

		AppListEntry[] apps = ZenraRix.getApplicationList();
		Assert.Equal(new string[] { "EmcTestBase", "MaskLimit" }, System.Array.ConvertAll(apps, app => app.target));
		Assert.Equal("Multipurpose", apps[0].menu);
		Assert.Equal("DPO100", apps[0].menuName);

		// Passing true switches to the CWAPP products, which gives only Logger.
		Assert.Equal("Logger", Assert.Single(ZenraRix.getApplicationList(true)).target);
	}

	/// <summary>
	/// ATLEAST VERSION 2.1 holds against 2.3. HAS MEMORY holds for 8xL but not for 32xL against
	/// 16xL. A missing feature satisfies DOESNOTHAVE and NOTEQUAL but fails ATLEAST. In the last
	/// case one unmet requirement refuses the option.
	/// </summary>
	[Theory]
	[InlineData("Performance DPO Firmware|EXISTS", true)]
	[InlineData("Missing|EXISTS", false)]
	[InlineData("Performance DPO Firmware|ATLEAST|VERSION|2.1", true)]
	[InlineData("Performance DPO Firmware|ATLEAST|VERSION|3.0", false)]
	[InlineData("Performance DPO Firmware|ATLEAST|CHANNELCOUNT|4", true)]
	[InlineData("Performance DPO Firmware|ATMOST|CHANNELCOUNT|3", false)]
	[InlineData("Performance DPO Firmware|EQUAL|CHANNELCOUNT|4", true)]
	[InlineData("Performance DPO Firmware|NOTEQUAL|CHANNELCOUNT|4", false)]
	[InlineData("Performance DPO Firmware|LESSTHAN|CHANNELCOUNT|5", true)]
	[InlineData("Performance DPO Firmware|GREATERTHAN|CHANNELCOUNT|4", false)]
	[InlineData("Performance DPO Firmware|HAS|MEMORY|8xL", true)]
	[InlineData("Performance DPO Firmware|HAS|MEMORY|32xL", false)]
	[InlineData("Performance DPO Firmware|HAS|BUS|USB", true)]
	[InlineData("Performance DPO Firmware|DOESNOTHAVE|BUS|USB", false)]
	[InlineData("Performance DPO Firmware|DOESNOTHAVE|MISSING|USB", true)]
	[InlineData("Performance DPO Firmware|NOTEQUAL|MISSING|1", true)]
	[InlineData("Performance DPO Firmware|ATLEAST|MISSING|1", false)]
	[InlineData("Performance DPO Firmware|HAS|ENABLEDOPTIONS|99", true)]
	[InlineData("Performance DPO Firmware|EXISTS;Missing|EXISTS", false)]
	public void IsAllowedAllowsAnOptionOnlyWhenEveryRequirementIsMet(string requirements, bool allowed)
	{
		UseDatabase(Option(1, "EmcTestBase", requirements));

		// The option is looked up by its APPNUMBER.
		Assert.Equal(allowed, ZenraRix.isAllowed(1));
	}

	[Fact]
	public void IsInstallAllowedChecksTheManifestsRequirementsAgainstTheDatabase()
	{
		UseDatabase("");

		// The manifest's requirements are checked against the database in cfgFile, and
		// CHANNELCOUNT 4 meets ATLEAST 2 but not ATLEAST 8.
		Assert.True(ZenraRix.isInstallAllowed(Write("met.srm", "<ZalrotorSoftwareReleaseManifest>"
			+ Option(9, "New", "Performance DPO Firmware|ATLEAST|CHANNELCOUNT|2") + "</ZalrotorSoftwareReleaseManifest>")));
		Assert.False(ZenraRix.isInstallAllowed(Write("unmet.srm", "<ZalrotorSoftwareReleaseManifest>"
			+ Option(9, "New", "Performance DPO Firmware|ATLEAST|CHANNELCOUNT|8") + "</ZalrotorSoftwareReleaseManifest>")));
	}

	[Fact]
	public void StaticWrapperAnswersOneOrZero()
	{
		UseDatabase(Option(1, "EmcTestBase", "") + Option(2, "Refused", "Missing|EXISTS"));

		ZenraRixStaticWrapper wrapper = new ZenraRixStaticWrapper();
		// The wrapper turns the boolean answer into 1 for allowed and 0 for refused.
		Assert.Equal(1, wrapper.isAllowed(1));
		Assert.Equal(0, wrapper.isAllowed(2));
	}
}

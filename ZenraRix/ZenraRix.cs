using System;

/// <summary>
/// The AppListEntry structure contains one entry of an application
/// menu as illustrateds by the following example:
/// c:\>Dpo100MainMenu -t
/// DPO100
/// Normal
/// Multipurpose
/// 	Mask Limit Violation Messages
/// 	EMC Test Base
/// 	EMC Test Plus
/// 		Test Results
/// ...the first entry is menu: "Normal"
///                              menu name: "DPO100"
///                              target: "TestBase"
///... second entry is menu: "Multipurpose"
///                   menu name: "DPO100"
///				      target: "MaskLimit"
///...third entry is menu: "Multipurpose"
///			      menu name: "DPO100"
///			      target: "EmcTestBase"
///...fourth entry is menu: "Multipurpose"
///			      menu name: "DPO100"
///			      target: "EmcTestPlus"
///...and the sixth entry is menu: "EMC Test Plus"
///			     menu name: "DPO100"
///			     target: "TestResults"
/// </summary>
public struct AppListEntry
{
	public string menu, menuName, target;
	
	public AppListEntry(string a, string b, string c)
	{
		menu = a;
		menuName = b;
		target = c;
	}
}

/// <summary>
/// The AppListEntryWithAppNum is a class the can be
/// used to sort our applications into the proper order
/// based on their application index number which is
/// used with the application enable feature.
/// </summary>
class AppListEntryWithAppNum : System.IComparable
{
	public int appNumber;
	public AppListEntry appEntry;
	
	/// <summary>
	/// obj must be an AppListEntryWithAppNum, or the cast throws. The result orders entries by
	/// ascending appNumber.
	/// </summary>
	public int CompareTo (object obj)
	{
		AppListEntryWithAppNum other;
		
		other = (AppListEntryWithAppNum) obj;
		if (appNumber > other.appNumber) {
			return (1);
		}
		else {
			if (other.appNumber == appNumber) {
				return (0);
			}
		}
		return (-1);
	}
}

/// <summary>
/// Converts bool results to 1 or 0 for callers that take integers.
/// </summary>
public class ZenraRixStaticWrapper
{
  	public string getISWDPath()
	{
		return( ZenraRix.getISWDPath() );
	}

	public int isAllowed(int appNum)
	{
		return(ZenraRix.isAllowed(appNum) ? 1 : 0);
	}
	
	public string getVersion(string workproductName)
	{
		return(ZenraRix.getVersion(workproductName));
	}

	public string getVersion(string workproductName, string componentName)
	{
		return(ZenraRix.getVersion(workproductName, componentName));
	}
	
	public string getFeature(string workproductName, string featureName)
	{
		return(ZenraRix.getFeature(workproductName, featureName));
	}
	
	public int isInstallAllowed(string pathToSRM)
	{
		return(ZenraRix.isInstallAllowed(pathToSRM) ? 1 : 0);
	}
}

public class ZenraRix
{
  /// <summary>
  /// Variables and Properties used in this class.
  /// </summary>
  static string _cfgFile = "C:\\Zalrotor\\ISD.xml";
  static string _cfgFileBackupDir = "C:\\Zalrotor\\xml.bak\\";

  	public static string cfgFile
	{
		get { return _cfgFile; }
		set { _cfgFile = value; }
	}
  
  public static string getISWDPath()
  {
	Object isdPath = @"C:\Zalrotor\ISD.xml";
	  
	try 
	{
	// We will create the ISWD registry key if it does not exist.
		Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine;
		// Opening for write needs rights to HKLM.
		key = key.CreateSubKey(@"SOFTWARE\Zalrotor\");
		isdPath = key.GetValue("InstalledSoftwareDatabase");
		// When the value is missing, it is set to the default path, so later calls read the same
		// location.
		if( isdPath == null )
		{
			key.SetValue("InstalledSoftwareDatabase", @"C:\Zalrotor\ISD.xml");
			isdPath = key.GetValue("InstalledSoftwareDatabase");
		}
	
		string cfgFileDir = System.IO.Directory.GetParent(isdPath.ToString()).ToString();
		if ( !System.IO.Directory.Exists(cfgFileDir) )
		{
			System.IO.Directory.CreateDirectory(cfgFileDir);
		}

		// Now that we have the ISWD path (and it exists) we want to ensure we
		// have a valid xsl file for making the ISD.xml file human readable with
		// a browser such as explorer.
		string xslDir =  cfgFileDir + @"\" + "stylesheets";
		string xslFile = xslDir + @"\" + "BeltaraISD.xsl";

		if ( !System.IO.Directory.Exists(xslDir) )
		{
			System.IO.Directory.CreateDirectory(xslDir);
		}
		// The stylesheet is copied from the embedded resource only when no file exists, so an
		// edited copy on disk is kept.
		if ( !System.IO.File.Exists(xslFile) )
		{
			System.IO.FileStream xslFileStream = new System.IO.FileStream(xslFile, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite);
			System.IO.StreamWriter sw = new System.IO.StreamWriter(xslFileStream, new System.Text.UTF8Encoding());
			System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
			System.IO.Stream xslStream = assembly.GetManifestResourceStream("ZenraRix.BeltaraISD.xsl");
			System.IO.StreamReader sr = new System.IO.StreamReader(xslStream);
			string xslStyle = sr.ReadToEnd();
			sw.Write(xslStyle);
			sw.Flush();
			xslFileStream.Close();
			xslStream.Close();
		}
		// A new, empty database gets a stylesheet reference relative to its own folder. The
		// stylesheets directory created above must sit beside it for this to resolve.
		if ( !System.IO.File.Exists(isdPath.ToString())  )
		{
			System.Xml.XmlTextWriter xtw = new System.Xml.XmlTextWriter(isdPath.ToString(),System.Text.Encoding.GetEncoding("UTF-8"));
			xtw.WriteStartDocument();
			xtw.WriteProcessingInstruction("xml-stylesheet", "type='text/xsl' href='stylesheets\\BeltaraISD.xsl'");
			xtw.WriteStartElement("ZalrotorInstalledSoftwareDatabase", "");
			xtw.WriteEndElement();
			xtw.Close();
		}
	}
	catch {}
	finally {}

	// The cast throws if the registry value is not a string. This happens outside the try.
	return (string) isdPath;
  }

  /// <summary>
  /// This function takes a value of application version such as "1.0.5 rc7"
  /// and will convert it to a number such as "1.0.5.7" which we need to
  /// verify certain dependent versions of our apps during the activation process.
  /// If a value is not passed in or if an error occurs, the a blank string may be
  /// returned.
  /// </summary>
  /// <param name="theString">Input string.</param>
  /// <returns>An integer version such as "1.0.5.7" or an empty string.
  public static string ConvertStringToVerNumber( string theString )
  {
	  char[] theChars = "0123456789".ToCharArray();
	  try
	  {
		  // Let's find the first number
		  int pos = theString.IndexOf(" ");
		  if (pos < 0)
		  {
			  return theString;
		  }
		  string returnString = theString.Substring( 0, pos ) + ".";

		  // Find the second number
		  int pos2 = theString.IndexOfAny(theChars, pos + 1);
		  if (pos2 < 0)
		  {
			  return theString;
		  }

		  // This takes the text from the first digit after the first space up to the last digit in
		  // the string. A null input throws, and the catch returns it unchanged.
		  int len = theString.LastIndexOfAny(theChars) - pos2 + 1;
		  if (len < 0)
		  {
			  return theString;
		  }

		  string digits = theString.Substring(pos2, len);
		  returnString += digits;
		  return returnString;
	  }
	  catch
	  {
		  return theString;
	  }
  }

  /// <summary>
  /// This function allows you to obtain the device InnerText element
  /// associated with an XPATH expression value.  
  /// If a value is not passed in or if an error occurs, the function
  /// will return an empty string.
  /// </summary>
  /// <param name="xpath">Xpath expression that identifies the location of the key.</param>
  /// <returns>A string value represeenting the InnerText element found.</returns>
  public static string getField( string xpath )
  {
	  string returnVal = string.Empty;
	  
	  try
	  {
		  System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
		  loadDoc(doc);
		  System.Xml.XmlNode xnode = doc.SelectSingleNode( xpath );
		  if( xnode != null )
			  returnVal = xnode.InnerText;
	  }
	  catch{}
	  finally{}
      
	  return returnVal;
  }

  /// <summary>
  /// This function allows you to obtain an xmlNode object associated with
  /// an XPATH expression value.  
  /// If a value is not passed in or if an error occurs, the function
  /// will return a null value.
  /// </summary>
  /// <param name="xpath">Xpath expression that identifies the location of the node</param>
  /// <returns>An xmlNode object.</returns>
  public static System.Xml.XmlNode getNode(string xpath)
  {
	  System.Xml.XmlNode retVal = null;
	  
	  try
	  {
		  System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
		  loadDoc(doc);
		  retVal = doc.SelectSingleNode( xpath );
	  }
	  catch{}
	  finally{}

	  return retVal;
  }

  /// <summary>
  /// This function allows you to obtain device version number.
  /// If a value is not passed in or if an error occurs, the function
  /// will return an empty string.
  /// </summary>
  /// <param name="workproductName">Enter device name, eg. Performance Oscilloscope, EMC or Intelligent Sync</param>
  /// <returns>Version number of the device.</returns>
  public static string getVersion(string workproductName)
  {
	  string retVal = string.Empty;
	  
	  try
	  {
		  System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
		  loadDoc(doc);
		  // workproductName is inserted inside double quotes, so a name that contains a double
		  // quote breaks the expression. That error is caught, and an empty string is returned.
		  System.Xml.XmlNode xnode = doc.SelectSingleNode( "/ZalrotorInstalledSoftwareDatabase/WORKPRODUCT[NAME=\"" + workproductName + "\"]/VERSION" );
		  if( xnode != null )
			  retVal = xnode.InnerText;
	  }
	  catch{}
	  finally{}
      
	  return retVal;
  }

  /// <summary>
  /// This function allows you to obtain a component version of a device.
  /// If values are not passed in or if an error occurs, the function
  /// will return an empty string
  /// </summary>
  /// <param name="workproductName">Enter device name, eg. Performance Oscilloscope, EMC or Intelligent Sync</param>
  /// <param name="componentName">Enter device firmware or software component name</param>
  /// <returns>The version number of the component of the device.</returns>
  public static string getVersion( string workproductName, string componentName )
  {
	  string retVal = string.Empty;
	  
	  try
	  {
		  System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
		  loadDoc(doc);
		  System.Xml.XmlNode xnode = doc.SelectSingleNode( "/ZalrotorInstalledSoftwareDatabase/WORKPRODUCT[NAME=\""
			  + workproductName + "\"]/COMPONENT[NAME=\"" + componentName +"\"]/VERSION" );
		  if( xnode != null )
			  retVal = xnode.InnerText;
	  }
	  catch{}
	  finally{}
      
	  return retVal;
  }

  /// <summary>
  /// This function allows you to obtain the feature of a device.
  /// If values are not passed in or if an error occurs, the function
  /// will return an empty string
  /// </summary>
  /// <param name="workproductName">Enter device name, eg. Performance Oscilloscope, EMC or Intelligent Sync</param>
  /// <param name="featureName">Enter feature name, eg. MinRiseTime or ChannelCount</param>
  /// <returns></returns>
  public static string getFeature( string workproductName, string featureName )
  {
	  try
	  {
		  System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
		  loadDoc(doc);
		  System.Xml.XmlNode xnode = doc.SelectSingleNode( "/ZalrotorInstalledSoftwareDatabase/WORKPRODUCT[NAME=\""
			  + workproductName + "\"]/FEATURES/" + featureName );
		  if( xnode != null )
			  return xnode.InnerText;
	  }
	  catch{}
	  finally{}

		return string.Empty;
  }

  /// <summary>
  /// This function allows you to set a specific device feature with the provided featureValue. 
  /// If the value is not passed in, or an error occurs, the function will return false.
  /// </summary>
  /// <param name="workproductName">Enter device name, eg. Performance Oscilloscope, EMC or Intelligent Sync</param>
  /// <param name="featureName">Enter feature name, eg. MinRiseTime or ChannelCount</param>
  /// <param name="featureValue">Enter feature value, eg. 225ps or 4</param>
  /// <returns>Return true if successful otherwise false.</returns>
  public static bool setFeature(string workproductName, string featureName, string featureValue)
  {
	  try
	  {
		  System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
		  loadDoc(doc);
		  System.Xml.XmlNode workproductNode = doc.SelectSingleNode("/ZalrotorInstalledSoftwareDatabase/WORKPRODUCT[NAME=\"" + workproductName +"\"]");

		  if( workproductNode == null ) // Can't find the device
			  return false;

		  System.Xml.XmlNode featureNode = workproductNode.SelectSingleNode("FEATURES");
		  if( featureNode == null )
		  {
			  // Create the features node
			  System.Xml.XmlElement featureElement = doc.CreateElement("FEATURES");
			  featureNode = workproductNode.AppendChild( featureElement);
		  }

		  System.Xml.XmlNode deviceFeatureNode = featureNode.SelectSingleNode(featureName);
		  if( deviceFeatureNode != null )
			  deviceFeatureNode.InnerText = featureValue;
		  else
		  {
			  // Create the node, set with inner text and append to parent node
			  System.Xml.XmlElement featureElement = doc.CreateElement( featureName );
			  System.Xml.XmlText featureText = doc.CreateTextNode( featureValue );
			  featureElement.AppendChild( featureText );
			  featureNode.AppendChild( featureElement );
		  }
		  // Feature changes are saved without a backup copy.
		  saveDoc( doc, false );
		  return true;
	  }
	  catch( System.Exception ex )
	  {
		  System.Console.WriteLine("Exception caught here" + ex.ToString() );
	  }
	  finally{}

	  return false;
  }
  
  /// <summary>
  /// This function returns a list of Option name and number as a string array where
  /// an Option String format is: "<Option Number> <Nomenclature: <Option Name>"
  /// These option numbers are regarded as enabled.
  ///  </summary>
  /// <returns>The array of enabled software options.</returns>
  public static string[] getOptionList()
  {
	  try
	  {
		  System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
		  loadDoc(doc);
		  System.Collections.ArrayList list = new System.Collections.ArrayList();
		  System.Xml.XmlNodeList nodeList = doc.SelectNodes("descendant::OPTION");
		  // Returns null rather than an empty array, so callers must check for null.
		  if( 0 == nodeList.Count )
			  return null; // There where no options nodes in the document.

		  foreach( System.Xml.XmlNode theNode in nodeList )
		  {
			  // An OPTION without an APPNUMBER, NOMENCLATURE or NAME child throws here, and the
			  // method returns null.
			  string optionNum = theNode.SelectSingleNode("APPNUMBER").InnerText;
			  string optionNom = theNode.SelectSingleNode("NOMENCLATURE").InnerText;
			  string optionName = theNode.SelectSingleNode("NAME").InnerText;
			  list.Add( optionNum + " " + optionNom + ": " + optionName);
		  }

		  if( 0 == list.Count )
			  return null;

		  // This sorts the whole formatted string with the default string comparison, not by
		  // number. For example, "10 ..." comes before "9 ...".
		  list.Sort();

		  // Convert the list to an array.
		  string[] retVal = new string[list.Count];
		  int i = 0;

		  foreach( object obj in list )
			  retVal[i++] = obj.ToString();
        
		  return retVal;
	  }
	  catch( System.Exception ex )
	  {
		  System.Console.WriteLine("Exception caught here" + ex.ToString() );
	  }
	  finally{}

	  return null;
  }

  /// <summary>
  /// This function returns a list of all applications that are enabled
  /// for the oscilloscope. One of the entries in the AppListEntry struct will
  /// be the full name of the application. The base application name is the
  /// first one in the list.
  /// </summary>
  /// <returns>The array of enabled Performance software applications.</returns>
  public static AppListEntry[] getApplicationList()
  {
	return getApplicationList(false);      
  }
  
  /// <summary>
  /// This function returns a list of all CWOnly applications that are enabled
  /// for the oscilloscope. One of the entries in the AppListEntry struct will
  /// be the full name of the application. The base application name is the
  /// first one in the list.
  /// </summary>
  /// <returns>The array of enabled Performance CWApp software applications (CWOnly).</returns>
  public static AppListEntry[] getApplicationList(bool CWAppsOnly)
  {
	  try
	  {
		  string opType;
		  System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
		  loadDoc(doc);

		  // Create the XPath expression to either return CWAPP apps only or all App types.
		  if( CWAppsOnly )
		  {
			  opType = "TYPE = 'CWAPP'";
		  }
		  else
		  {
			  opType = "TYPE = 'APP'";
		  }
		  
		  System.Collections.ArrayList entryList = new System.Collections.ArrayList();
		  System.Collections.ArrayList entryListWithAppNum = new System.Collections.ArrayList();
		  System.Xml.XmlNodeList menuEntryNodeList = doc.SelectNodes("descendant::WORKPRODUCT[" + opType + "]/COMPONENT/OPTION");
		  if (0 == menuEntryNodeList.Count)
			  return null;

		  // Add the nodes that have a valid appnumber (are licenced) to an arraylist.
		  foreach( System.Xml.XmlNode theNode in menuEntryNodeList )
		  {
			  string appNum = theNode.SelectSingleNode("APPNUMBER").InnerText;
			  // A non-numeric APPNUMBER throws out of this loop, and the whole call then returns
			  // null rather than a partial list.
			  if( isAllowed( int.Parse(appNum) ) )
			  {
				  string menu, menuName, target;
				  try
				  {
					  menu = theNode.SelectSingleNode("MENUENTRY/MENU").InnerText;
				  }
				  catch(System.NullReferenceException)
				  {
					  menu = "Unknown";
				  }

				  try
				  {
					  menuName = theNode.SelectSingleNode("MENUENTRY/MENUNAME").InnerText;
				  }
				  catch(System.NullReferenceException)
				  {
					  menuName = "Unknown";
				  }

				  try
				  {
					  target = theNode.SelectSingleNode("MENUENTRY/TARGET").InnerText;
				  }
				  catch(System.NullReferenceException)
				  {
					  target = "Unknown";
				  }
				  
				  AppListEntry ale = new AppListEntry(menu, menuName, target);

				  AppListEntryWithAppNum entryWithAppNum = new AppListEntryWithAppNum();
				  entryWithAppNum.appEntry = ale;
				  entryWithAppNum.appNumber = int.Parse(appNum);
				  
				  // Contains compares the struct field by field, so an option that repeats an
				  // already listed menu, menu name and target is dropped. The first one seen keeps
				  // its app number.
				  if( !entryList.Contains(entryWithAppNum.appEntry) )
				  {
					  entryList.Add( entryWithAppNum.appEntry );
					  entryListWithAppNum.Add( entryWithAppNum );
				  }
			  }
		  }

		  if( 0 == entryListWithAppNum.Count )
			  return null;

		  // Entries are ordered by app number. ArrayList.Sort is not stable, so entries with equal
		  // numbers may come out in any order.
		  entryListWithAppNum.Sort();

		  // Convert the list to an array so we can return only the AppListEntry structure
		  AppListEntry[] retVal = new AppListEntry[entryListWithAppNum.Count];
		  int i = 0;

		  foreach( object obj in entryListWithAppNum )
		  {
			  AppListEntryWithAppNum theEntry = (AppListEntryWithAppNum)obj;
			  retVal[i++] = theEntry.appEntry;
		  }
        
		  return retVal;
	  }
	  catch( System.Exception ex )
	  {
		  System.Console.WriteLine("Exception caught here" + ex.ToString() );
	  }
	  finally{}

	  return null;
  }
  
  /// <summary>
  /// This function returns true or false as to whether an option with a
  /// particular license number should be enabled for use.
  /// </summary>
  /// <param name="appNumber">Option number to verify against Intalled Software Database.</param>
  /// <returns>true if the option is enabled otherwise false.</returns>
  public static bool isAllowed(int appNumber)
  {
	  try
      {
		  System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
		  loadDoc(doc);
		  System.Xml.XmlNodeList nodeList = doc.SelectNodes("descendant::OPTION[APPNUMBER=\"" + appNumber + "\"]/RQDFEATURE");
		  // SelectNodes returns an empty list rather than null when nothing matches. The "no
		  // required features" case is therefore decided in verifyRequiredFeatures, where a count
		  // of 0 gives true.
		  if( nodeList == null ) // anything is allowed if no required features are listed.
			  return true;

		  return verifyRequiredFeatures( nodeList );
      }
      catch (System.Exception ex)
      {
         System.Console.WriteLine("Exception caught here" + ex.ToString());
      }
      finally
      {}
        // Any failure, such as a missing or unreadable database, reports the option as not
        // allowed.
        return false;
  }

  /// <summary>
  /// This function returns true or false as to whether an installation
  /// is allowed given required constraints. ie. does infrastructure meet min software version
  /// such as MS Windows 2000 SP1 or other.
  /// </summary>
  /// <param name="pathToSRM">Path of the file listing the required features of the installation.</param>
  /// <returns>true if the installation is allowed otherwise false.</returns>
  public static bool isInstallAllowed(string pathToSRM)
  {
	  try
      {
		  System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
		  doc.XmlResolver = null;
		  // The file given here holds the requirements to check. The installed state is still read
		  // from the database inside verifyRequiredFeatures.
		  doc.Load(pathToSRM);
		  System.Xml.XmlNodeList nodeList = doc.SelectNodes("descendant::RQDFEATURE");
		  if( nodeList == null ) // anything is allowed if no required features are listed.
			  return true;

		  return verifyRequiredFeatures( nodeList );
      }
      catch (System.Exception ex)
      {
         System.Console.WriteLine("Exception caught here" + ex.ToString());
      }
      finally
      {}
        return false;
  }

  /// <summary>
  /// This function takes two strings representing versions and compares them. If 
  /// version2 is greater, then the string returned "1". If return value is "-1", 
  /// then version2 is smaller. Otherwise "0", if the two versions are the same.
  /// This comparison is only performed on strings with numbers found with in them.
  /// </summary>
  /// <param name="version1"></param>
  /// <param name="version2"></param>
  /// <returns></returns>
  private static string compareVersions(string version1, string version2)
  {
	  // Only the first min(count) numeric groups are compared, so "1.2" and "1.2.5" return "0".
	  // Note that the sign is reversed from CompareTo: "1" means version2 is the larger.
	  System.Text.RegularExpressions.MatchCollection v1 = System.Text.RegularExpressions.Regex.Matches(version1, @"(\d+)");
	  System.Text.RegularExpressions.MatchCollection v2 = System.Text.RegularExpressions.Regex.Matches(version2, @"(\d+)");
	  for( int i = 0; i < System.Math.Min( v1.Count, v2.Count ); i++ )
	  {
		  if( int.Parse(v1[i].Value) > int.Parse(v2[i].Value) )
			  return "-1";

		  if( int.Parse(v1[i].Value) < int.Parse(v2[i].Value) )
			  return "1";
	  }
	  return "0";
  }

  /// <summary>
  /// Verifies that the primary functions of the application have the required features.
  /// </summary>
  /// <param name="nodeList"></param>
  /// <returns></returns>
  private static bool verifyRequiredFeatures(System.Xml.XmlNodeList nodeList)
  {
	  try
      {
		  System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
		  loadDoc(doc);
		  // A requirement counts only when it is satisfied. The result is true only if every
		  // RQDFEATURE node counted, so an empty list gives 0 == 0 and returns true.
		  int appTotalRequirements = 0;

		  foreach( System.Xml.XmlNode xNode in nodeList )
		  {
			  string fromWorkproduct = xNode.SelectSingleNode("FROM").InnerText;
			  string comparator = xNode.SelectSingleNode("COMPARATOR").InnerText;

			  if( comparator.Equals("EXISTS") )
			  {
				  // just need to have the device listed.
				  // get all names and loop over to see if we have a match.
				  System.Xml.XmlNodeList workproductNames = doc.SelectNodes(@"descendant::NAME");
				  foreach( System.Xml.XmlNode theName in workproductNames )
				  {
					  if( fromWorkproduct.Equals(theName.InnerText) )
					  {
						  appTotalRequirements++;
						  break;
					  }
				  }
				  continue;
			  }
			  string featureName = xNode.SelectSingleNode("FEATURENAME").InnerText;
			  string featureValue = xNode.SelectSingleNode("FEATUREVALUE").InnerText;
			  string compValue = string.Empty;

			  if( featureName.Equals("VERSION") ) // compare version to version
			  {
				  string version1 = getVersion(fromWorkproduct);
				  // The arguments go in as (required, installed), so "1" means the installed
				  // version is newer and "-1" means it is older. Setting featureValue to "0" lets
				  // the ATLEAST branch below read this as installed >= required. Example: required
				  // "2.1" and installed "2.3" give "1", and 1 >= 0 passes.
				  compValue = compareVersions(featureValue, getVersion(fromWorkproduct));
				  featureValue="0";
			  }
			  else
				  if( featureName.Equals("ENABLEDOPTIONS") )
			  {
				  // When the firmware work product carries no ENABLEDOPTIONS feature, the
				  // requirement is counted as met without being checked.
				  if( doc.SelectSingleNode(@"/ZalrotorInstalledSoftwareDatabase/WORKPRODUCT[NAME=""Performance DPO Firmware""]/FEATURES/ENABLEDOPTIONS") == null )
				  {  // Not a 'performance'device, ignore this feature tag.
					  appTotalRequirements++;
					  continue;
				  }
				  compValue = getFeature(fromWorkproduct, featureName );

			  }
			  else // otherwise, we are comparing features
				  compValue = getFeature(fromWorkproduct, featureName );

			  if( !compValue.Equals(string.Empty)  )
			  {
				  if( comparator.Equals("ATLEAST") )
				  {
					  // int.Parse throws on a non-numeric value, and the catch then fails every
					  // requirement, not just this one.
					  if( int.Parse(compValue) >= int.Parse(featureValue) )
						  appTotalRequirements++;
				  }
				  else if( comparator.Equals("ATMOST") )
				  {
					  if( int.Parse(compValue) <= int.Parse(featureValue) )
						  appTotalRequirements++;
				  }
				  else if( comparator.Equals("EQUAL") )
				  {
					  if( int.Parse(compValue) == int.Parse(featureValue) )
						  appTotalRequirements++;
				  }
				  else if( comparator.Equals("NOTEQUAL") )
				  {
					  if( int.Parse(compValue) != int.Parse(featureValue) )
						  appTotalRequirements++;
				  }
				  else if( comparator.Equals("LESSTHAN") )
				  {
					  if( int.Parse(compValue) < int.Parse(featureValue) )
						  appTotalRequirements++;
				  }
				  else if( comparator.Equals("GREATERTHAN") )
				  {
					  if( int.Parse(compValue) > int.Parse(featureValue) )
						  appTotalRequirements++;
				  }
				  else if( comparator.Equals("DOESNOTHAVE") )
				  {
					  if( compValue.IndexOf(featureValue) == -1 )
						  appTotalRequirements++;
				  }
				  else if( comparator.Equals("HAS") )
				  {
					  // When both strings match, only the leading digits are compared, as
					  // at-least. Example: required "8xL" and installed "16xL" compare 16 >= 8 and
					  // pass. If either string does not match, the check falls back to a plain
					  // substring test.
					  string pattern = @"(\d+)(\w+)L";
					  System.Text.RegularExpressions.Match featureValueMatch = System.Text.RegularExpressions.Regex.Match(featureValue, pattern);
					  System.Text.RegularExpressions.Match fv = System.Text.RegularExpressions.Regex.Match(compValue, pattern);
					  if( featureValueMatch.Success && fv.Success )
					  {
						  string fvInt = System.Text.RegularExpressions.Regex.Replace(featureValueMatch.ToString(), pattern, "$1");
						  string compVal = System.Text.RegularExpressions.Regex.Replace(fv.ToString(), pattern, "$1");
						  if( int.Parse(compVal) >= int.Parse(fvInt) )
							  appTotalRequirements++;
					  }
					  else
					  {
						  if( compValue.IndexOf(featureValue) != -1 )
							  appTotalRequirements++;
					  }
				  }
				  else
					  throw new System.Exception( "Bad comparator" );
			  }
			  else
			  {
				  // With no value found, only the negative comparators count as met. Every other
				  // comparator fails this requirement.
				  if( comparator.Equals("DOESNOTHAVE") || comparator.Equals("NOTEQUAL") )
				  {
					  appTotalRequirements++;
				  }
			  }
		  }

		  if( appTotalRequirements == nodeList.Count )
			  return true;
      }
      catch (System.Exception ex)
      {
         System.Console.WriteLine("Exception caught here" + ex.ToString());
      }
      finally
      {}

	  return false;
  }

  public static void removeWorkProduct( string workproductName )
  {
	  try
	  {
		  removeElement("/ZalrotorInstalledSoftwareDatabase/WORKPRODUCT[NAME=\"" + workproductName + "\"]");
	  }
	  catch{}
  }

  /// <summary>
  /// This function allows you to remove an element from the ISD file.
  /// If a value is not passed in, or if an error occurs, the function
  /// will return false.
  /// </summary>
  /// <param name="key">Xpath expression that identifies the position of node to be removed.</param>
  /// <returns>True if successful or false for any erors.</returns>
  public static bool removeElement( string key )
  {
	  try
	  {
		  // Try to load the configuration file innto an xml doc object
		  // and extract the value corresponding to <Key>
		  System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
		  loadDoc(doc);
		  System.Xml.XmlNodeList nodeList = doc.SelectNodes( key );

		  foreach( System.Xml.XmlNode theNode in nodeList )
		  {
			  if( theNode != null )
			  {
				  // get the parent node
				  System.Xml.XmlNode parentNode = theNode.ParentNode;
				  // remove the node and children
				  parentNode.RemoveChild( theNode );
				  // The document is saved again after each removed node. The method still returns
				  // true when nothing matched.
				  saveDoc(doc, true);
			  }
		  }
		  return true;
	  }
	  catch
	  {
		  return false;
	  }
  }

  /// <summary>
  /// This function allows you to replace an element with a new node passed in.
  /// If at the given key an element doesn't exist, a new node is created with
  /// the given key name.
  /// If a value is not passed in, or if an error occurs, the function
  /// will return false.
  /// </summary>
  /// <param name="key">Xpath expression that identifies the position of node to be replaced.</param>
  /// <param name="newNode">Node to be inserted/replaced in the xml doc.</param>
  /// <returns>True if successful or false for any erors.</returns>
  public static bool replaceElement(string key, System.Xml.XmlNode newNode)
  {
	  try
	  {
		  System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
		  loadDoc(doc);
		  System.Xml.XmlNode oldNode = doc.SelectSingleNode( key );
		  if( oldNode == null )
		  {
			  // Create element with the key name and then proceed to append node as a child
			  int pos1 = key.LastIndexOf("/") + 1;
			  int len = key.LastIndexOf("[") - pos1;
			  // A key with no bracketed predicate after its last '/' names the element up to its end.
			  if( len < 0 )
				  len = key.Length - pos1;
			  string keyString = key.Substring( pos1, len );
			  System.Xml.XmlElement theElement = doc.CreateElement( keyString );
			  oldNode = doc.DocumentElement.AppendChild( theElement );
		  }

		  // Only the children of newNode are copied. Its own attributes are not.
		  oldNode.InnerXml = newNode.InnerXml;
		  saveDoc( doc, true );
		  return true;
	  }
	  catch
	  {
		  return false;
	  }
  }

  /// <summary>
  /// Function saves the provided xml document to a file.
  /// </summary>
  /// <param name="doc">An initialized XmlDocument object</param>
  /// <param name="createBackup">if true, a new copy (time stamped) will be dumped to a hidden directory.</param>
  private static void saveDoc(System.Xml.XmlDocument doc, bool createBackup)
  {
	  // When the file name is exactly "web.config", nothing is written, not even a backup.
	  if (_cfgFile.Equals("web.config") )
	  {
		  // do nothing
	  }
	  else
	  {
		  try
		  {
			  System.Xml.XmlTextWriter xtw = new System.Xml.XmlTextWriter(_cfgFile,null);
			  xtw.Formatting = System.Xml.Formatting.Indented;
			  doc.WriteTo(xtw);
			  xtw.Flush();
			  xtw.Close();

			  if( createBackup ) 
			  {  // creates a backup copy during each save operations.
				  if ( !System.IO.Directory.Exists(_cfgFileBackupDir) )
				  {
					  System.IO.Directory.CreateDirectory(_cfgFileBackupDir);
					  // The Hidden attribute is set only when the directory is first created.
					  System.IO.File.SetAttributes(_cfgFileBackupDir, System.IO.FileAttributes.Hidden);
				  }

				  // The backup name has minute resolution, so saves within the same minute
				  // overwrite one backup.
				  System.Xml.XmlTextWriter bakWriter = new System.Xml.XmlTextWriter(_cfgFileBackupDir + @"ISD.xml." + System.DateTime.Now.ToString("yyyy-MM-dd.HH.mm"),null);
				  bakWriter.Formatting = System.Xml.Formatting.Indented;
				  doc.WriteTo( bakWriter );
				  bakWriter.Flush();
				  bakWriter.Close();
			  }
		  }
		  catch
		  {
			  // The callers report a failed save as false.
			  throw;
		  }
	  }
  }

  /// <summary>
  /// Loads the configuration file into a given XmlDocument
  /// object so that we can manipulate it.
  /// </summary>
  /// <param name="doc">An initialized XmlDocument object</param>
  private static void loadDoc(System.Xml.XmlDocument doc)
  {
      // With no resolver, external DTDs and entities are not fetched while loading.
      doc.XmlResolver = null;
      doc.Load(_cfgFile);
  }

  #region Public static methods
  /// <summary>
  /// Extracts and returns the Configuration setting <Key> as a string. If the
  /// configuration file doesn't exist or the setting doesn't exist an 
  /// empty string will be returned. Basically this is just a caller to the
  /// GetValue function below. 
  /// </summary>
  /// <param name="key">The key to extract from the configuration file</param>
  /// <returns>A string value representing the key passed in......otherwise string.empty will be returned.</returns>
  public static string GetValue( string key )
  {
	  return System.Convert.ToString( GetValue(key, typeof(string)) );
  }

  //-- private static methods
  /// <summary>
  /// Extracts and returns the Configuration setting <Key> as Type 'sType'. If the
  /// configuration file doesn't exist or the setting doesn't exist an 
  /// empty string will be returned. If the conversion from text to the
  /// type requested fails, an empty string is returned.
  /// </summary>
  /// <returns>An object representing the key passed in.
  /// <remarks>
  /// The object returned will need to be cast to appropriate type.
  /// </remarks>
  private static object GetValue(string key, Type sType)
  {
	  // Try to load the configuration file innto an xml doc object
      // and extract the value corresponding to <Key>
	  System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
	  object objOut = string.Empty;
      // Try to grab the requested value.
      try
      {
		    loadDoc(doc);
		    System.Xml.XmlNode xnode = doc.SelectSingleNode( key );
		    if( xnode != null )
		    {
			    objOut = xnode.InnerText;
		    }

		    if( sType == typeof(string) ) 
			    return( System.Convert.ToString( objOut ));

		    if( sType == typeof(bool) )
		    {
			    // Only the exact strings "True" and "False" convert. Anything else, including
			    // "true", returns false.
			    if( objOut.Equals("True") || objOut.Equals("False") ) 
				    return( System.Convert.ToBoolean( objOut )); // the string must literally be converted "True" or "False"
			    else
				    return( false );
		    }
		    if( sType == typeof(int) )
			    return( System.Convert.ToInt32( objOut ) );

		    if( sType == typeof(double) ) 
			    return( System.Convert.ToDouble( objOut ) );

			if( sType == typeof(DateTime))
				return (System.Convert.ToDateTime( objOut ) );
			
			// Everything else will be a string....do the conversion
			return ( System.Convert.ToString( objOut ) );
		}
		catch
		{
			return(string.Empty);
		}
  }
  #endregion
}

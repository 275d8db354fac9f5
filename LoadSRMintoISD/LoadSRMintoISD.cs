using System;
using System.IO;
using System.Xml;
 
using System.Windows.Forms;
 
 
public class LoadSRMintoISD
{
   public static void Main(string[]  args)
   {
      string srmPath;
 
      if(args.Length == 2)
      {
      // "-remove" is checked before any file test, so the second argument here is a work product
      // name, not a path.
      if(args[0] == "-remove") {RemoveWorkProduct(args[1]);}
      else {   
      
      if(File.Exists(args[0]) && File.Exists(args[1])) 
      {
      LoadISD(args[0], args[1]);
      }
      else
      {
      // Neither argument is a file on its own, so the two are rejoined with one space in case the
      // shell split a single SRM path at a space; the database path then comes from ZenraRix.
      srmPath = args[0] + " " + args[1];
 
      if (File.Exists(srmPath)) 
      {
      LoadISD(srmPath, ZenraRix.getISWDPath());
      }
      else   
      {
      DialogResult MessageResult = MessageBox.Show("Cannot install the SRM file you specified into the ISD file \n " + "SRM:    " + args[0] + "\n " + "ISD:    " + args[1],
                                                   "File not found.", 
                                                   MessageBoxButtons.OK, 
                                                   MessageBoxIcon.Error
                                                   );
 
      if(MessageResult == DialogResult.Yes)
          Application.Exit();
        }
       }
      }
      }
      else
      if(args.Length == 1)
      {
      // With one argument, the database path always comes from ZenraRix.
      if(File.Exists(args[0]) ) 
      {
      LoadISD(args[0], ZenraRix.getISWDPath());
      }
      else
      {
      DialogResult MessageResult2 = MessageBox.Show("Cannot install the SRM file you specified into the ISD file \n " + "SRM:    " + args[0] + "\n " + "ISD:    " + ZenraRix.getISWDPath(),
                                                   "File not found.", 
                                                   MessageBoxButtons.OK, 
                                                   MessageBoxIcon.Error
                                                    );
 
      if(MessageResult2 == DialogResult.Yes)
          Application.Exit();
      }
      }
      else
      {
      // Zero or more than two arguments only print usage.
      PrintUsage();
      }
 
      }
      public static void RemoveWorkProduct(string wpName)
      {
       string path = "/ZalrotorInstalledSoftwareDatabase/WORKPRODUCT[NAME=\"" + wpName + "\"]";
      ZenraRix.removeElement(path);
      }
 
      public static void LoadISD(string SRMpath, string ISDPath)
      {
      //******************Get the current workproduct file release name, node and new XPath*****************
      //loading SRM file
      ZenraRix.cfgFile = SRMpath;
 
      //Getting work product name and node
 
      string wpName = ZenraRix.GetValue("//ZalrotorSoftwareReleaseManifest//WORKPRODUCT//NAME");
      // The name and node must be read while cfgFile still points at the SRM file; the switch to
      // the ISD file comes only after both are taken.
      XmlNode SRMNode = ZenraRix.getNode("//ZalrotorSoftwareReleaseManifest//WORKPRODUCT");
 
      //loading the ISD file.
      ZenraRix.cfgFile = ISDPath;
      // Matches the existing database entry whose NAME equals the manifest's name, so
      // replaceElement swaps in that entry.
      string wpPath = "/ZalrotorInstalledSoftwareDatabase/WORKPRODUCT[NAME=\"" + wpName + "\"]";
 
      //Replacing the ISD file element with the SRM file element 
      ZenraRix.replaceElement(wpPath, SRMNode);
      }
 
 
 
 
 
 
      public static void PrintUsage()	
      {
	Console.WriteLine("Usage: LoadSRMintoISD.exe <SRM path> <ISD path>");
      }
   
}

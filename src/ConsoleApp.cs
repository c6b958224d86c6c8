/*
 * Reads an XML list embedded in the assembly and deletes the registry keys or values it names.
 * Main loads the resource and passes each child element to HandleEntry. HandleEntry picks a hive
 * from the element name and builds each path both with and without Wow6432Node, plus a copy with
 * "Chrome" changed to "Oxygene" unless noox is set. DoKeys deletes that path directly or, when
 * replace is set, once for each of six version strings.
 */
namespace OxygeneRegClean2;

using System;
using System.Xml;
using Microsoft.Win32;

#region App

#region ConsoleApp

class ConsoleApp {

   public static void Main() {
      try {
         Console.WriteLine("Chrome Registry Cleaner");
         var lDoc = new XmlDocument();
         using (var lStream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("OxygeneRegClean2.OxygeneRegClean2.xml")) {
            lDoc.Load(lStream);
         }
         var lChildNodes = lDoc.DocumentElement.ChildNodes;
         if (lChildNodes != null)
            foreach (var lNode in lChildNodes) {
               var lEntry = lNode as XmlElement;
               if (lEntry != null) HandleEntry(lEntry);
            }
      }
      catch (Exception e) {
         Console.WriteLine("Exception: " + e.Message);
      }
   }

   static void HandleEntry(XmlElement aEntry) {
      RegistryKey lRoot = null;
      // An unrecognized element name leaves lRoot null, so the first DeleteKey call throws and
      // Main's catch ends processing of all later entries.
      switch (aEntry.Name) {
         case "root" : lRoot = Registry.ClassesRoot; break;
         case "user" : lRoot = Registry.CurrentUser; break;
         case "machine" : lRoot = Registry.LocalMachine; break;
      }
      var lName = aEntry.GetAttribute("name");
      var lPrefix = aEntry.GetAttribute("prefix");
      var lValue = aEntry.GetAttribute("value");
      // GetAttribute returns an empty string for a missing attribute, so replace counts as set
      // whenever it has any nonempty text.
      DoKeys(lRoot, lPrefix + @"Wow6432Node\" + lName, lValue, aEntry.GetAttribute("replace") != "");
      DoKeys(lRoot, lPrefix + lName, lValue, aEntry.GetAttribute("replace") != "");

      if ((lName.IndexOf("Chrome") >= 0) && (aEntry.GetAttribute("noox") == "")) {
         lName = lName.Replace("Chrome", "Oxygene");
         DoKeys(lRoot, lPrefix + @"Wow6432Node\" + lName, lValue, aEntry.GetAttribute("replace") != "");
         DoKeys(lRoot, lPrefix + lName, lValue, aEntry.GetAttribute("replace") != "");
      }
   }

   static void DoKeys(RegistryKey aBaseKey, string aName, string aValue, bool aReplace) {
      if (aReplace) {
         DeleteMachineKeys(aBaseKey, aName, @"7.1", aValue);
         DeleteMachineKeys(aBaseKey, aName, @"7.1exp", aValue);
         DeleteMachineKeys(aBaseKey, aName, @"8.0", aValue);
         DeleteMachineKeys(aBaseKey, aName, @"8.0exp", aValue);
         DeleteMachineKeys(aBaseKey, aName, @"9.0", aValue);
         DeleteMachineKeys(aBaseKey, aName, @"9.0exp", aValue);
      }
      else
         DeleteKey(aBaseKey, aName, aValue);
   }

   static void DeleteKey(RegistryKey aRootKey, string aName, string aValue) {
      Console.Write("Checking " + aName);
      // The key is opened writable only when a single value is deleted; a tree delete goes through
      // aRootKey, so lKey just confirms existence.
      using var lKey = aRootKey.OpenSubKey(aName, aValue != "");
      if (lKey != null) {
         Console.WriteLine(" Removed");
         if (aValue == "")
            aRootKey.DeleteSubKeyTree(aName);
         else
            lKey.DeleteValue(aValue, false);
      }
      else
         Console.WriteLine(" Not found");
   }

   static void DeleteMachineKeys(RegistryKey aBaseKey, string aName, string aSubkey, string aValue) {
      // For example, a name containing %vsver% with aSubkey "8.0exp" becomes the same path with
      // "8.0exp" in that spot.
      DeleteKey(aBaseKey, aName.Replace("%vsver%", aSubkey), aValue);
   }

}
#endregion

#endregion

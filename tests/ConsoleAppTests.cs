/*
 * Checks that ConsoleApp.Main deletes a set of registry keys and one value. Each test seeds keys,
 * runs Main with console output captured, then checks both the registry and the printed status
 * lines. The tests write to the live registry, so any key that neither Main nor the test removes
 * stays there for later runs.
 */
namespace OxygeneRegClean2.Tests;

using System;
using System.IO;
using Microsoft.Win32;
using Xunit;

public class ConsoleAppTests {

   /// <summary>
   /// Swaps Console.Out for a StringWriter while Main runs. The finally block puts the old writer
   /// back even if Main throws, so later output still reaches the real console.
   /// </summary>
   static string Run() {
      var lOut = new StringWriter();
      var lOld = Console.Out;
      Console.SetOut(lOut);
      try { ConsoleApp.Main(); }
      finally { Console.SetOut(lOld); }
      return lOut.ToString();
   }

   [Fact]
   public void RemovesListedKeysAndValues() {
      Registry.ClassesRoot.CreateSubKey(@"Chrome.Project\shell").Close();
      Registry.CurrentUser.CreateSubKey(@"Software\Wow6432Node\Chrome\Cleaner").Close();
      Registry.CurrentUser.CreateSubKey(@"Software\Oxygene\Cleaner").Close();
      Registry.LocalMachine.CreateSubKey(@"Software\Registry\8.0exp\Chrome").Close();
      // Makes sure this key is absent so Main reports it as Not found. Passing false stops the
      // delete from throwing when the key is already gone.
      Registry.CurrentUser.DeleteSubKeyTree(@"Software\Wow6432Node\Oxygene\Cleaner", false);
      // Puts a matching value beside an unrelated one, to show that Main deletes only the listed
      // value and keeps the key and its other values.
      using (var lKey = Registry.CurrentUser.CreateSubKey(@"Software\Cleaner")) {
         lKey.SetValue("Chrome", "x");
         lKey.SetValue("Other", "y");
      }

      var lOutput = Run();

      // The key is closed as soon as its value is gone, so the removal is saved at once.
      var lSaved = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal),
         @".mono/registry/CurrentUser/software/cleaner/values.xml");
      // Reads the Mono registry's XML file on disk rather than the in-memory registry, so the
      // check proves the deletion was written out.
      Assert.DoesNotContain(@"name=""Chrome""", File.ReadAllText(lSaved));
      Assert.Null(Registry.ClassesRoot.OpenSubKey("Chrome.Project"));
      Assert.Null(Registry.CurrentUser.OpenSubKey(@"Software\Wow6432Node\Chrome\Cleaner"));
      Assert.Null(Registry.CurrentUser.OpenSubKey(@"Software\Oxygene\Cleaner"));
      Assert.Null(Registry.LocalMachine.OpenSubKey(@"Software\Registry\8.0exp\Chrome"));
      using (var lKey = Registry.CurrentUser.OpenSubKey(@"Software\Cleaner")) {
         Assert.Null(lKey.GetValue("Chrome"));
         Assert.Equal("y", lKey.GetValue("Other"));
      }
      Assert.Contains(@"Checking Chrome.Project Removed", lOutput);
      Assert.Contains(@"Checking Software\Wow6432Node\Chrome\Cleaner Removed", lOutput);
      Assert.Contains(@"Checking Software\Oxygene\Cleaner Removed", lOutput);
      Assert.Contains(@"Checking Software\Registry\8.0exp\Chrome Removed", lOutput);
      Assert.Contains(@"Checking Software\Cleaner Removed", lOutput);
      Assert.Contains(@"Checking Software\Wow6432Node\Oxygene\Cleaner Not found", lOutput);
   }

   [Fact]
   public void NooxEntryLeavesOxygeneTwin() {
      Registry.LocalMachine.CreateSubKey(@"Software\Chrome\Registry").Close();
      Registry.LocalMachine.CreateSubKey(@"Software\Oxygene\Registry").Close();

      var lOutput = Run();

      Assert.Null(Registry.LocalMachine.OpenSubKey(@"Software\Chrome\Registry"));
      Assert.NotNull(Registry.LocalMachine.OpenSubKey(@"Software\Oxygene\Registry"));
      // The twin key must not even be checked, so its path never appears in the output.
      Assert.DoesNotContain(@"Oxygene\Registry", lOutput);
      // Main leaves this key in place, so the test deletes it itself to keep the registry
      // unchanged for later runs.
      Registry.LocalMachine.DeleteSubKeyTree(@"Software\Oxygene\Registry");
   }

}

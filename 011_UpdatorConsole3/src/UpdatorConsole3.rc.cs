/*
 * Loads a native updater library, hands it the whole process command line plus a head-type flag,
 * and prints the result; the three library calls run in order: init, write, destroy.
 */
using System;
using System.Runtime.InteropServices;

namespace UpdatorConsole3
{
  public class Program
  {
    [DllImport(ClassLibraryFilePath, CharSet = CharSet.Ansi)]
    static extern void InitialLibrary(bool isGUI);

    [DllImport(ClassLibraryFilePath, CharSet = CharSet.Ansi)]
    static extern int SetupAndWriteFirmware(int argc, string[] argv, bool isLadybugHead);

    [DllImport(ClassLibraryFilePath, CharSet = CharSet.Ansi)]
    static extern bool DestroyLibrary();

    private const string ClassLibraryFilePath = "UpdatorClassLibrary3.dll";

    public static void Main(string[] args)
    {
      Console.WriteLine("Welcome to the Northwind Firmware Updator Console Application:");

      // isGui should be false as this is the console application.
      InitialLibrary(false);

      // Unlike args, this array starts with the program path, so argc includes it.
      string[] commandArguments = Environment.GetCommandLineArgs();

      bool isLadybugHead = false;

      // Check args if the user passed -O (Ladybug head type)
      foreach (string UserArgv in commandArguments)
      {
        // Only an exact, case-sensitive "-O" matches, and it still stays in argv.
        if (UserArgv.Equals("-O"))
        {
          isLadybugHead = true;
          break;
        }
      }

      int returnStatus = SetupAndWriteFirmware(commandArguments.Length, commandArguments, isLadybugHead);
      // Zero means success; any other status prints failure with no detail.
      if (returnStatus == 0)
      {
        Console.WriteLine(Environment.NewLine + "Update was successful."); ;
      }
      else
      {
        Console.WriteLine(Environment.NewLine + "Update was unsuccessful.");
      }
      DestroyLibrary();
    }
  }
}

using System.Reflection;
using System.Runtime.InteropServices;

// Application.CompanyName and Application.ProductName come from here; they name the folder of RetroScan.xml and Films.library.
[assembly: AssemblyTitle("RetroScan HD")]
[assembly: AssemblyDescription("RetroScan HD Film Scanner and Viewer")]
[assembly: AssemblyCompany("RetroScan")]
[assembly: AssemblyProduct("RetroScan HD")]
[assembly: AssemblyCopyright("")]
[assembly: ComVisible(false)]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]

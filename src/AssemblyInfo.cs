using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Resources;

[assembly: AssemblyVersion("3.20.0.0")]

[assembly: AssemblyTitle("Test and Measurement Developer Services")]
[assembly: AssemblyDescription("")]
[assembly: AssemblyProduct("Test and Measurement Framework")]

[assembly: AssemblyDefaultAlias("Agilent.TMDeveloper.ComponentModel.Services.dll")]
[assembly: AssemblyCompany("Agilent Technologies, Inc.")]
[assembly: AssemblyTrademark("")]

[assembly: AssemblyCulture("")]		

[assembly: NeutralResourcesLanguageAttribute("en-US")]

[assembly: CLSCompliant(true)]

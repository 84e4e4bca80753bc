// Plays the host program: loads the subassembly DLL from its own folder, creates the class by its
// full name and calls, in order, each method named on the command line.
namespace Host
{
	using System;
	using System.IO;
	using System.Reflection;

	internal static class Program
	{
		/// <summary>
		/// Loads the subassembly and invokes the named methods on one instance.
		/// </summary>
		/// <param name="args">The names of the methods to call.</param>
		private static void Main(string[] args)
		{
			string directory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			Assembly subassembly = Assembly.LoadFrom(Path.Combine(directory, 
				"RStO12_Tafel_2_Zeile_1_1_V2019_1.dll"));
			object instance = Activator.CreateInstance(
				subassembly.GetType("Subassembly.RStO12_Tafel_2_Zeile_1_1_V2019_1", true));
			foreach (string method in args)
			{
				instance.GetType().GetMethod(method).Invoke(instance, null);
			}
		}
	}
}

// Stand-in for the proxy template that the host program keeps beside its executable:
// each call prints the call and the values that the subassembly puts in its placeholders.
namespace Autodesk.SubassemblyComposer.CivilRuntime
{
	using System;

	public class %SubassemblyClassName_Proxy%
	{
		public void GetLogicalNames()
		{
			Console.WriteLine("%SubassemblyClassName_Proxy%.GetLogicalNames: %XamlFileName_Proxy%.xaml, runtime %Version_Proxy%");
		}

		public void GetInputParameters()
		{
			Console.WriteLine("%SubassemblyClassName_Proxy%.GetInputParameters: %XamlFileName_Proxy%.xaml, runtime %Version_Proxy%");
		}

		public void GetOutputParameters()
		{
			Console.WriteLine("%SubassemblyClassName_Proxy%.GetOutputParameters: %XamlFileName_Proxy%.xaml, runtime %Version_Proxy%");
		}

		public void Draw()
		{
			Console.WriteLine("%SubassemblyClassName_Proxy%.Draw: %XamlFileName_Proxy%.xaml, runtime %Version_Proxy%");
		}
	}
}

namespace Subassembly
{
	using System;
	using System.IO;
	using System.Reflection;
	using System.Windows.Forms;
	
	internal class RStO12_Tafel_2_Zeile_1_1_V2019_1
	{
		#region "Constructor"
		
		static RStO12_Tafel_2_Zeile_1_1_V2019_1()
		{
			// Initialize global variables.
			_subassemblyProxy = null;
			_DrawMethod = null;
			_GetLogicalNamesMethod = null;
			_GetInputParametersMethod = null;
			_GetOutputParametersMethod = null;
			
			#region "Compile Codes to Call Features in .NET 2.0 DLL"
			
			// Get the directory of the current xaml file.
			string currentXamlFileDirectory = System.IO.Path.GetDirectoryName(
				Assembly.GetExecutingAssembly().Location);
			// Combine the directory with the file name of proxy DLL to get full path.
			string proxyDllPath = Path.Combine(currentXamlFileDirectory, 
				"4ffe0ff722dd4d6aa38613a40b3ccf60_Proxy.dll");
			
			// Get directory of executable.
			string exeDirectory = System.IO.Path.GetDirectoryName(
				Application.ExecutablePath);
			// Combine the directory with the file name of proxy DLL template to 
			// get full path.
			string templateFilePath = Path.Combine(exeDirectory, 
				"ProxyDllTemplate.tpl");
			
			// Set flag of compile process to false by default.
			bool needCompileCodes = false;

			// The helper is rebuilt when missing, or when the template was written after it; a
			// missing template with an existing helper skips the rebuild and loads the helper.
			if (!File.Exists(proxyDllPath))
			{
				needCompileCodes = true;
			}
			else
			{
				if (File.Exists(templateFilePath))
				{
					DateTime proxyDllWriteTime = File.GetLastWriteTime(proxyDllPath);
					DateTime tplWriteTime = File.GetLastWriteTime(templateFilePath);
					if (proxyDllWriteTime < tplWriteTime)
					{
						// Only a newer template rebuilds; equal timestamps count as current.
						needCompileCodes = true;
					}
				}
				else
				{
					// Without a template the existing helper is loaded as it is.
				}
			}
			if (needCompileCodes)
			{
				// Read the template file.
				string sourceCodes = File.ReadAllText(templateFilePath);
				// Replace the keywords with real context using string functions.
				sourceCodes = sourceCodes.Replace("%SubassemblyClassName_Proxy%", 
					"RStO12_Tafel_2_Zeile_1_1_V2019_1");
				// These placeholders must match the template text exactly; an unmatched one stays
				// in the source and is compiled as written.
				sourceCodes = sourceCodes.Replace("%XamlFileName_Proxy%", 
					"4ffe0ff722dd4d6aa38613a40b3ccf60");
				sourceCodes = sourceCodes.Replace("%Version_Proxy%", 
					"13.0.613.0");

				// Determine the referenced DLL file paths and store into a string 
				// array.
				string windowsFormsPath = "System.Windows.Forms.dll";
				// Only these three assemblies are referenced, so the template may use types from
				// them alone.
				string microsoftCSharpPath = "Microsoft.CSharp.dll";
				string systemPath = "System.dll";
				string[] assembliesReferenced = {windowsFormsPath, microsoftCSharpPath, 
					systemPath};

				// Check if file already exists. If yes, delete it.     
				if (File.Exists(proxyDllPath))
				{
					// The old helper is deleted before compiling, so a failed compile leaves no
					// helper behind.
					File.Delete(proxyDllPath);
				}

				// Compile the source codes.
				CompileCodes(sourceCodes, assembliesReferenced, proxyDllPath);
			}

			// Load the DLL and get the related methods.
			InitializeMethods(proxyDllPath);
			
			#endregion
		}
		
		#endregion
		
		#region "Proxy Initialization"
		
		/// <summary>
		/// Initialize all methods in proxy dll and do corelative operations.
		/// </summary>
		/// <param name="dllFile">The path of proxy dll.</param>
		private static void InitializeMethods(string dllFile)
		{
			// A load or lookup failure is thrown on with its cause, out of the static constructor.
			try
			{
				// Load assembly from a .NET 2.0 DLL.
				Assembly proxyDllAssembly = Assembly.LoadFrom(dllFile);

				// Get type handle of proxy class in the assembly.
				Type proxyClass = proxyDllAssembly.GetType(
					"Autodesk.SubassemblyComposer.CivilRuntime.RStO12_Tafel_2_Zeile_1_1_V2019_1", true);

				// Get the methods in the proxy class one by one.
				_DrawMethod = proxyClass.GetMethod("Draw");
				// GetMethod returns null when a name is missing, and throws when it is overloaded
				// ambiguously.
				_GetLogicalNamesMethod = proxyClass.GetMethod("GetLogicalNames");
				_GetInputParametersMethod = proxyClass.GetMethod("GetInputParameters");
				_GetOutputParametersMethod = proxyClass.GetMethod("GetOutputParameters");
				
				// Create the subassembly proxy object and store into a variable.
				_subassemblyProxy = Activator.CreateInstance(proxyClass);
			}
			catch (Exception exception)
			{
				throw new ApplicationException("Failed to load the proxy DLL!", exception);
			}
		}
		
		#endregion
		
		#region "Proxy Compilation"
		
		/// <summary>
		/// Compile source code in memory, referencing several DLLs for used
		/// classes.
		/// </summary>
		/// <param name="sourceCodes">The source codes to be compiled.</param>
		/// <param name="assembliesReferenced">The assemblies referenced by source 
		/// codes.</param>
		/// <param name="outputDLLPath">The full path of output DLL.</param>
		private static void CompileCodes(string sourceCodes, 
			string[] assembliesReferenced, string outputDLLPath)
		{
			// Construct a CompileParameters object to specify loaded DLL files and 
			// output file of compiling.
			System.CodeDom.Compiler.CompilerParameters compileParams = new  
				System.CodeDom.Compiler.CompilerParameters(assembliesReferenced, 
				outputDLLPath, true);
			// We do not need an executable, but a DLL.
			compileParams.GenerateExecutable = false;
		
			// The third constructor argument of CompilerParameters requests debug information
			// alongside the DLL.
			using (Microsoft.CSharp.CSharpCodeProvider cSharpCodeProvider = 
				new Microsoft.CSharp.CSharpCodeProvider())
			{
				System.CodeDom.Compiler.CompilerResults compilerResults = 
					cSharpCodeProvider.CompileAssemblyFromSource(compileParams, 
					sourceCodes);
				// A compile failure throws out of the static constructor, so the type becomes
				// unusable for the rest of the process with TypeInitializationException.
				if (compilerResults.Errors.HasErrors)
				{
					throw new ApplicationException(
						"Failed to compile assembly from source!" 
						+ Environment.NewLine + string.Join(Environment.NewLine, 
						new System.Collections.ArrayList(compilerResults.Errors).ToArray()));
				}   
			}
		}
		
		#endregion
		
		#region "Assembly Invoke Helper"
		
		/// <summary>
		/// Invokes the Draw method of the proxy.
		/// </summary>
		public void Draw()
		{
			// All instances share one static proxy object, so state kept by the helper is shared
			// too.
			_DrawMethod.Invoke(_subassemblyProxy, null);
		}
		
		/// <summary>
		/// Invokes the GetLogicalNames method of the proxy.
		/// </summary>
		public void GetLogicalNames()
		{
			_GetLogicalNamesMethod.Invoke(_subassemblyProxy, null);
		}
		
		/// <summary>
		/// Invokes the GetOutputParameters method of the proxy.
		/// </summary>
		public void GetOutputParameters()
		{
			_GetOutputParametersMethod.Invoke(_subassemblyProxy, null);
		}
		
		/// <summary>
		/// Invokes the GetInputParameters method of the proxy.
		/// </summary>
		public void GetInputParameters()
		{
			_GetInputParametersMethod.Invoke(_subassemblyProxy, null);
		}
		#endregion
		/// <summary>
		/// Set once in the static constructor; stays null when the helper cannot be built or
		/// loaded.
		/// </summary>
		private static object _subassemblyProxy;
		private static MethodInfo _DrawMethod;
		private static MethodInfo _GetLogicalNamesMethod;
		private static MethodInfo _GetInputParametersMethod;
		private static MethodInfo _GetOutputParametersMethod;
	}
}

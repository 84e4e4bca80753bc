/*
 * Tests the subassembly end to end by running the host under mono in a fresh temporary folder that
 * holds copies of Host.exe, the subassembly and the template. Run starts the child process and
 * collects its exit code and both output streams, and Line builds the expected output line for one
 * call. The cases check that each call prints one line, that a proxy DLL appears in the folder,
 * that it is rebuilt only when the template is newer, and that a template that does not compile
 * fails the run and leaves no proxy.
 */
namespace Tests
{
	using System;
	using System.Diagnostics;
	using System.IO;
	using Xunit;

	/// <summary>
	/// Runs the example host as a child process in a new folder for each case, since the static
	/// constructor of the subassembly runs once a process.
	/// </summary>
	public class SubassemblyTests : IDisposable
	{
		/// <summary>
		/// xUnit creates a new instance for each test, so each case gets its own folder.
		/// </summary>
		private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
		private string ProxyPath => Path.Combine(_folder, "4ffe0ff722dd4d6aa38613a40b3ccf60_Proxy.dll");
		private string TemplatePath => Path.Combine(_folder, "ProxyDllTemplate.tpl");

		/// <summary>
		/// Copies Host.exe, the subassembly DLL and the template into the new folder.
		/// </summary>
		public SubassemblyTests()
		{
			Directory.CreateDirectory(_folder);
			foreach (string file in new[] {"Host.exe", "RStO12_Tafel_2_Zeile_1_1_V2019_1.dll", 
				"ProxyDllTemplate.tpl"})
			{
				// The files come from the test output folder, where the test runner's process
				// starts.
				File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file), 
					Path.Combine(_folder, file));
			}
		}

		public void Dispose()
		{
			// The recursive delete also removes the proxy built during the case.
			Directory.Delete(_folder, true);
		}

		/// <summary>
		/// Runs mono Host.exe with the given calls in the folder.
		/// </summary>
		/// <returns>The exit code, standard output and standard error.</returns>
		private (int ExitCode, string Output, string Error) Run(string calls)
		{
			ProcessStartInfo startInfo = new ProcessStartInfo("mono", "Host.exe " + calls)
			{
				WorkingDirectory = _folder,
				UseShellExecute = false,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
			};
			using (Process process = Process.Start(startInfo))
			{
				// Standard error is read asynchronously while standard output is read, so neither
				// pipe can fill and block the child.
				var error = process.StandardError.ReadToEndAsync();
				string output = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				return (process.ExitCode, output, error.Result);
			}
		}

		private static string Line(string call)
		{
			return "RStO12_Tafel_2_Zeile_1_1_V2019_1." + call 
				+ ": 4ffe0ff722dd4d6aa38613a40b3ccf60.xaml, runtime 13.0.613.0";
		}

		[Fact]
		public void ForwardsEachCallToTheProxyBuiltFromTheTemplate()
		{
			var run = Run("GetLogicalNames GetInputParameters GetOutputParameters Draw");

			Assert.Equal(0, run.ExitCode);
			Assert.Equal(new[] {Line("GetLogicalNames"), Line("GetInputParameters"), 
				Line("GetOutputParameters"), Line("Draw")}, 
				run.Output.Split(new[] {'\n'}, StringSplitOptions.RemoveEmptyEntries));
			Assert.True(File.Exists(ProxyPath));
		}

		[Fact]
		public void RebuildsTheProxyOnlyWhenTheTemplateIsNewer()
		{
			Assert.Equal(0, Run("Draw").ExitCode);
			DateTime builtAt = new DateTime(2020, 1, 1);
			// Backdating the proxy makes any rebuild visible as a changed write time.
			File.SetLastWriteTime(ProxyPath, builtAt);

			// An equal time does not count as newer, so the proxy must stay untouched.
			File.SetLastWriteTime(TemplatePath, builtAt);
			Assert.Contains(Line("Draw"), Run("Draw").Output);
			Assert.Equal(builtAt, File.GetLastWriteTime(ProxyPath));

			File.SetLastWriteTime(TemplatePath, builtAt.AddMinutes(1));
			Assert.Contains(Line("Draw"), Run("Draw").Output);
			Assert.NotEqual(builtAt, File.GetLastWriteTime(ProxyPath));

			File.SetLastWriteTime(ProxyPath, builtAt);
			// With no template, the existing proxy is still used and not rebuilt.
			File.Delete(TemplatePath);
			Assert.Contains(Line("Draw"), Run("Draw").Output);
			Assert.Equal(builtAt, File.GetLastWriteTime(ProxyPath));
		}

		[Fact]
		public void FailsWithATemplateThatDoesNotCompile()
		{
			// The first run leaves a working proxy, so the last assertion shows that the failed
			// build removes it.
			Assert.Equal(0, Run("Draw").ExitCode);

			File.WriteAllText(TemplatePath, "garbage");
			var broken = Run("Draw");
			Assert.NotEqual(0, broken.ExitCode);
			Assert.Matches(@"Failed to compile assembly from source!\s+\S+ : error CS\d+: ", broken.Error);
			Assert.False(File.Exists(ProxyPath));
		}
	}
}

/*
 * Each test copies the host executable, the proxy template and the subassembly dll into two new
 * random temp folders, then runs the host under mono with named calls and checks its combined
 * output. The tests show that a proxy dll is built next to the subassembly from the template and
 * reused while the template is not newer.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

public class SubassemblyTests {
	const string Dll = "RStO12_Zeile_2_Tafel_4_V2020.dll";
	static string Folder() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
	readonly string host = Folder(), subassembly = Folder(), bin = AppDomain.CurrentDomain.BaseDirectory;
	string Template => Path.Combine(host, "ProxyDllTemplate.tpl");
	string Proxy => Path.Combine(subassembly, "d83e61b0034a45af8338af1f88a19753_Proxy.dll");

	public SubassemblyTests() {
		File.Copy(Path.Combine(bin, "Civil3D.exe"), Path.Combine(host, "Civil3D.exe"));
		File.Copy(Path.Combine(bin, "ProxyDllTemplate.tpl"), Template);
		File.Copy(Path.Combine(bin, Dll), Path.Combine(subassembly, Dll));
	}

	string Run(string calls) {
		var process = Process.Start(new ProcessStartInfo("mono", $"{host}/Civil3D.exe {subassembly}/{Dll} Subassembly.RStO12_Zeile_2_Tafel_4_V2020 {calls}") {
			UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true
		});
		// Standard output is read fully before standard error, so the StartsWith checks apply to
		// standard output.
		return process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
	}

	[Fact]
	public void AllFourCallsReachTheProxy() {
		string calls = "Draw GetLogicalNames GetInputParameters GetOutputParameters", output = Run(calls);
		Assert.True(File.Exists(Proxy));
		foreach ( var call in calls.Split(' ') ) {
			Assert.Contains(call + " RStO12_Zeile_2_Tafel_4_V2020 d83e61b0034a45af8338af1f88a19753.xaml 13.0.613.0", output);
		}
	}

	[Fact]
	public void ProxyIsReusedUntilTheTemplateIsNewer() {
		Run("Draw");
		File.WriteAllText(Template, File.ReadAllText(Template).Replace("\"Draw\"", "\"Drawn\""));
		// With the template an hour older than the proxy, the existing proxy is kept and the edit
		// has no effect.
		File.SetLastWriteTime(Template, File.GetLastWriteTime(Proxy).AddHours(-1));
		Assert.StartsWith("Draw ", Run("Draw"));
		// A template newer than the proxy causes a rebuild, so the edited name appears.
		File.SetLastWriteTime(Template, File.GetLastWriteTime(Proxy).AddHours(1));
		Assert.StartsWith("Drawn ", Run("Draw"));
		// Without a template, the last built proxy is still used.
		File.Delete(Template);
		Assert.StartsWith("Drawn ", Run("Draw"));
	}

	[Fact]
	public void TemplateThatDoesNotCompileStopsTheLoad() {
		File.WriteAllText(Template, "broken");
		Assert.Contains("Failed to compile assembly from source!", Run("Draw"));
	}
}

/*
 * Builds, loads and forwards calls to a proxy assembly through reflection. The static constructor
 * recompiles a proxy DLL beside this assembly when it is missing or older than a template file in
 * the application folder. It fills placeholders in the template and compiles it with the C# code
 * provider. It then loads the DLL, caches handles for Draw and three getter methods, and creates
 * one proxy instance. The public methods invoke those cached methods on that single shared
 * instance.
 */
using System;
using System.IO;
using System.Reflection;
using System.CodeDom.Compiler;
using Microsoft.CSharp;
using System.Windows.Forms;

namespace Subassembly {
	internal class RStO12_Zeile_2_Tafel_4_V2020 {
		/// <summary>
		/// The proxy instance and method handles are static and set once by InitializeMethods, so
		/// every instance of this class shares them.
		/// </summary>
		private static object _subassemblyProxy = null;
		private static System.Reflection.MethodInfo _DrawMethod = null;
		private static System.Reflection.MethodInfo _GetLogicalNamesMethod = null;
		private static System.Reflection.MethodInfo _GetInputParametersMethod = null;
		private static System.Reflection.MethodInfo _GetOutputParametersMethod = null;

		static RStO12_Zeile_2_Tafel_4_V2020() {
			var executingPath = Path.GetDirectoryName(typeof(RStO12_Zeile_2_Tafel_4_V2020).Assembly.Location);
			var subassemblyProxyDllPath = Path.Combine(executingPath, "d83e61b0034a45af8338af1f88a19753_Proxy.dll");
			string appPath = Path.GetDirectoryName(Application.ExecutablePath);
			string templateFile = Path.Combine(appPath, "ProxyDllTemplate.tpl");
			bool requireCompile = false;
			// Recompile when the DLL is absent, or when the template exists and was written after
			// the DLL; if a DLL exists but no template does, the existing DLL is loaded as it is.
			if ( !File.Exists(subassemblyProxyDllPath) ) {
				requireCompile = true;
			} else {
				if ( !File.Exists(templateFile) ) {
					InitializeMethods(subassemblyProxyDllPath);
					return;
				} else {
					DateTime dll_writetime = File.GetLastWriteTime(subassemblyProxyDllPath);
					DateTime template_writetime = File.GetLastWriteTime(templateFile);
					if ( dll_writetime < template_writetime ) {
						requireCompile = true;
					}
				}
			}
			if ( requireCompile ) {
				var templateCodes = File.ReadAllText(templateFile);
				// Placeholder tokens in the template become this class name, the XAML file name
				// and a version string before compiling.
				string newCodes = templateCodes.Replace("%SubassemblyClassName_Proxy%", "RStO12_Zeile_2_Tafel_4_V2020");
				newCodes = newCodes.Replace("%XamlFileName_Proxy%", "d83e61b0034a45af8338af1f88a19753");
				newCodes = newCodes.Replace("%Version_Proxy%", "13.0.613.0");
				
				string[] assembliesReferenced = {"System.Windows.Forms.dll", "Microsoft.CSharp.dll", "System.dll"};
				// An outdated DLL is removed before the compiler writes its new output to the same
				// path.
				if ( File.Exists(subassemblyProxyDllPath) ) {
					File.Delete(subassemblyProxyDllPath);
				}
				CompileCodes(newCodes, assembliesReferenced, subassemblyProxyDllPath);
			}
			InitializeMethods(subassemblyProxyDllPath);	
		}
		private static void InitializeMethods(string dllFile) {
			try {
				var assembly = Assembly.LoadFrom(dllFile);
				// Passing true makes GetType throw when this type name is not found in the loaded
				// assembly.
				var type = assembly.GetType("Autodesk.SubassemblyComposer.CivilRuntime.RStO12_Zeile_2_Tafel_4_V2020", true);
				
				_DrawMethod = type.GetMethod("Draw");
				
				_GetLogicalNamesMethod = type.GetMethod("GetLogicalNames");
				
				_GetInputParametersMethod = type.GetMethod("GetInputParameters");
				
				_GetOutputParametersMethod = type.GetMethod("GetOutputParameters");
				
				_subassemblyProxy = Activator.CreateInstance(type);
			} catch(Exception) {
			}
		}

		//Compiles the specified code string into a dll, with dependency of the assemblies listed.
		private static void CompileCodes(string sourceCodes, string[] assembliesReferenced, string outputDLLPath) {
			//Create the compiler parameter object.
			CompilerParameters cp = new CompilerParameters(assembliesReferenced, outputDLLPath, true);
			// The third constructor argument requests debug information, and GenerateExecutable
			// false makes the output a DLL.
			cp.GenerateExecutable = false;

			CSharpCodeProvider codeProvider = new CSharpCodeProvider();
			CompilerResults cr;
			using ( codeProvider ) {
				cr = codeProvider.CompileAssemblyFromSource(cp, sourceCodes);
				// A compile error throws an ApplicationException holding the errors' text, so the
				// static constructor stops before InitializeMethods runs.
				if ( cr.Errors.HasErrors ) {
					throw new ApplicationException("Failed to compile assembly from source!" + cr.Errors.ToString());
				}
			}
		}

		/// <summary>
		/// Invokes the draw method of the subassembly proxy.
		/// </summary>
		public void Draw() {
			// Each forwarder passes no arguments and discards whatever the invoked method returns.
			_DrawMethod.Invoke(_subassemblyProxy, null);
		}

		/// <summary>
		/// Invokes the logical names method of the subassembly proxy.
		/// </summary>
		public void GetLogicalNames() {
			_GetLogicalNamesMethod.Invoke(_subassemblyProxy, null);
		}

		/// <summary>
		/// Invokes the output parameters method of the subassembly proxy.
		/// </summary>
		public void GetOutputParameters() {
			_GetOutputParametersMethod.Invoke(_subassemblyProxy, null);
		}

		/// <summary>
		/// Invokes the input parameters method of the subassembly proxy.
		/// </summary>
		public void GetInputParameters() {
			_GetInputParametersMethod.Invoke(_subassemblyProxy, null);
		}
	}
}

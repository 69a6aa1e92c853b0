// Stands in for ProxyDllTemplate.tpl, the template that Civil 3D ships beside its executable.
using System;

namespace Autodesk.SubassemblyComposer.CivilRuntime {
	public class %SubassemblyClassName_Proxy% {
		const string Subassembly = " %SubassemblyClassName_Proxy% %XamlFileName_Proxy%.xaml %Version_Proxy%";

		public void Draw() {
			Console.WriteLine("Draw" + Subassembly);
		}

		public void GetLogicalNames() {
			Console.WriteLine("GetLogicalNames" + Subassembly);
		}

		public void GetInputParameters() {
			Console.WriteLine("GetInputParameters" + Subassembly);
		}

		public void GetOutputParameters() {
			Console.WriteLine("GetOutputParameters" + Subassembly);
		}
	}
}

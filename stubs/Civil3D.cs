// Stands in for Autodesk Civil 3D: loads a subassembly dll, creates its class as the catalog does and invokes the named calls.
using System;
using System.Reflection;

class Civil3D {
	static void Main(string[] args) {
		var type = Assembly.LoadFrom(args[0]).GetType(args[1], true);
		var subassembly = Activator.CreateInstance(type, true);
		for ( int i = 2; i < args.Length; i++ ) {
			type.GetMethod(args[i]).Invoke(subassembly, null);
		}
	}
}

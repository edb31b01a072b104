using Microsoft.VisualBasic.Devices;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using Microsoft.VisualBasic.CompilerServices;

namespace Waze.My
{
		[GeneratedCode("MyTemplate", "11.0.0.0")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		internal class MyComputer : Computer
		{
		[DebuggerHidden]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public MyComputer()
		{
		}

	}
}

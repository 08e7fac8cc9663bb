using System;
using System.Runtime.InteropServices;

namespace NORLETEC.Framework.FileSystem {
	/// <summary>
	/// Manage eventargs for the ICompoundFile
	/// </summary>
	[Serializable]
	[ComVisible(true)]
	public delegate void CompoundStreamEventHandler(object sender, CompoundStreamEventArgs e);
}

using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace NORLETEC.Framework.Forms.Collections
{
	/// <summary>
	/// A collection type for <see cref="IFormFunction"/>
	/// </summary>
	public class FormFunctionCollection : Collection<IFormFunction>
	{
		#region CodeAnalysis exclusions
		[SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "object", Justification="Sadly this is the .Net 2.0 API Guidelines name")]
		#endregion
		public FormFunctionCollection()
		{
		}



		/// <summary>
		/// Initializes a new instance of the <see cref="FormFunctionCollection"/> class.
		/// </summary>
		/// <param name="source">The source.</param>
		public FormFunctionCollection(IList<IFormFunction> source)
			: base(source)
		{
		}
	}
}

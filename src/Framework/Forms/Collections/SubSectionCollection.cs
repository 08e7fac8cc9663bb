/*
 * A collection of ISubSection items that adds nothing to Collection<T> beyond declaring a public
 * parameterless constructor for callers.
 */
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;

namespace NORLETEC.Framework.Forms.Collections
{
	public class SubSectionCollection : Collection<ISubSection>
	{
		#region CodeAnalysis exclusions
		[SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "object", Justification="Sadly this is the .Net 2.0 API Guidelines name")]
		#endregion
		public SubSectionCollection()
		{
		}
	}
}

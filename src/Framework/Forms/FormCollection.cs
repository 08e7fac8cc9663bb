/*
 * Gives forms a named, modifiable list type with standard Collection<Form> behavior.
 */
using System.Collections.ObjectModel;

namespace NORLETEC.Framework.Forms
{
	class FormCollection : Collection<Form>
	{
	}
}

/*
 * Supplies an editable collection of IField items and a read-only wrapper whose view follows
 * changes made to the list it wraps.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace NORLETEC.Framework.Forms
{
	public class FieldCollection : Collection<IField>
	{
		protected override void InsertItem(int index, IField item)
		{
			base.InsertItem(index, item);
		}
	}

	internal class ReadOnlyFieldCollection : ReadOnlyCollection<IField>
	{
		public ReadOnlyFieldCollection(IList<IField> list)
			: base(list)
		{
		}
	}
}

namespace NORLETEC.Framework.Picklist
{
	/// <summary>
	/// The kind of a picklist item, stored as 16 bits in the item record.
	/// </summary>
	internal enum PicklistType : ushort
	{
		Linked = 1
	}
}

namespace NORLETEC.Framework.Picklist
{
	/// <summary>
	/// Reads a picklist file into a Picklist.
	/// </summary>
	internal interface IPicklistConverter
	{
		Picklist Convert(string filename);
	}
}

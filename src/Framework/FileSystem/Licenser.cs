/*
 * Licenser with fixed answers: IsLicensed and ChallengeSeed return true whatever their input, and
 * GetSeed returns 0.
 */
namespace NORLETEC.Framework.FileSystem
{
	/// <summary>
	/// Summary description for Licenser.
	/// </summary>
	internal class Licenser : ILicenser
	{
		#region ILicenser Members

		public bool IsLicensed { get { return true; } }

		public uint GetSeed() { return 0; }

		public bool ChallengeSeed(uint seed, uint challenge) { return true; }


		#endregion
	}
}

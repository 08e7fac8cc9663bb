/*
 * Declares a license state flag and a seed and challenge pair.
 */
namespace NORLETEC.Framework.FileSystem {
    internal interface ILicenser {
        bool IsLicensed { get; }
        uint GetSeed();
        bool ChallengeSeed(uint seed, uint challenge);
    }
}

/*
 * Extends review info with pass, fail, not applicable and visual review counts.
 */
namespace NORLETEC.Framework.FileSystem {

	public interface IChecklistInfo : IReviewMasterInfo {
		int PassCount { get; }
		int FailCount { get; }
		int NotApplicableCount { get; }
		int VisualReviewCount { get; }
	}

}

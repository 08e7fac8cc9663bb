/*
 * Describes one form group together with its minimum and maximum iteration.
 */
namespace NORLETEC.Framework.Forms {
    public interface IFormGroupInfo {
        NORLETEC.Framework.FormGroup FormGroup { get; set; }
        int MinimumIteration { get; set; }
        int MaximumIteration { get; set; }
    }
}

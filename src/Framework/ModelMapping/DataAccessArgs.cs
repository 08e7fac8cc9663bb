namespace NORLETEC.Framework.ModelMapping {
    /// <summary>What a mapping condition is asked about: the report data being accessed.</summary>
    internal class DataAccessArgs {
    }
}

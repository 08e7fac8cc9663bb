namespace NORLETEC.Framework.ModelMapping {
    /// <summary>The map of model properties to report tags that an IDataElementMapBuilder finishes.</summary>
    internal class DataElementMap {
    }
}

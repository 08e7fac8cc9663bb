namespace DalneZo
{
    /// <summary>
    /// final result of the order process, returned as the exit code of the program
    /// </summary>
    public enum DalneZoServiceResult
    {
        Success = 0,
        Cancelled = 1,
        Exception = 2,
        DalneZoLoginFailed = 3,
        NorletecLoginFailed = 4
    }
}

using System;

namespace NORLETEC.Framework.SOA
{
    /// <summary>
    /// Reports a failed call to a rest service.
    /// </summary>
    internal class RestException : Exception
    {
        public RestException(string message) : base(message)
        {
        }
    }
}

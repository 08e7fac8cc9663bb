/*
 * Dispatches form events to per-field handler methods found by name at run time: each public On*
 * entry point stores the data source, builds a name such as OnDisplay7 from the base name and the
 * method id, and invokes the public method of that name on the runtime type, passing the data
 * source as the only argument. When no such method exists, the caller's default is returned. The
 * OptionValue helpers read from the data source stored by the latest On* call, so they only work
 * inside or after such a call.
 */
using System.Reflection;

namespace NORLETEC.Framework.Forms.Sky
{
    public class EventsBase
    {
        public const string OnDisplayName = "OnDisplay";
        public const string OnLocationName = "OnLocation";
        public const string OnSizeName = "OnSize";

        public bool OnDisplay(IScriptDataSource dataSource, int methodId, bool defaultValue)
        {
            DataSource = dataSource;
            return (bool)CallMethod(OnDisplayName, dataSource, methodId, defaultValue);
        }
        public System.Drawing.Point OnLocation(IScriptDataSource dataSource, int methodId, System.Drawing.Point defaultValue)
        {
            DataSource = dataSource;
            return (System.Drawing.Point)CallMethod(OnLocationName, dataSource, methodId, defaultValue);
        }
        public System.Drawing.Size OnSize(IScriptDataSource dataSource, int methodId, System.Drawing.Size defaultValue)
        {
            DataSource = dataSource;
            return (System.Drawing.Size)CallMethod(OnSizeName, dataSource, methodId, defaultValue);
        }
        public static string BuildEventName(string baseName, int methodId)
        {
            // Concatenates with no separator, so base name OnSize and id 12 give OnSize12.
            return string.Format("{0}{1}", baseName, methodId);
        }
        protected int OptionValue(string optionName, int defaultValue)
        {
            return DataSource.OptionValue(optionName, defaultValue);
        }
        protected bool OptionValue(string optionName, bool defaultValue)
        {
            return DataSource.OptionValue(optionName, defaultValue);
        }

        private IScriptDataSource DataSource;
        private object CallMethod(string baseName, IScriptDataSource dataSource, int methodId, object defaultValue)
        {
            System.Reflection.MethodInfo methodInfo = GetType().GetMethod(BuildEventName(baseName, methodId));
            if (methodInfo == null)
            return defaultValue;
            return methodInfo.Invoke(this, new object[] { dataSource });
        }
    }
}

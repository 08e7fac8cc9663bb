/*
 * Pairs a ParameterId with its value for one form function parameter. The constructors accept the
 * int, string, Bitmap and LOGFONT values that FormVisualObject reads and writes, and store them
 * all in one object-typed Value.
 */
using System;
using System.Drawing;

using NORLETEC.Framework.InteropServices;

namespace NORLETEC.Framework.Forms
{
	[System.Runtime.InteropServices.ComVisible(false)]
    [System.Diagnostics.DebuggerDisplay("{Type}: '{Value}'")]
	internal class FunctionParam : IFunctionParam
	{
        public ParameterId Type { get; set; }

        /// <summary>
        /// Readers cast Value according to Type, so the two must agree; an int or LOGFONT is held
        /// boxed.
        /// </summary>
        public Object Value { get; set; }

		public FunctionParam(ParameterId type, int value)
		{
			this.Type = type;
			this.Value = value;
        }

		public FunctionParam(ParameterId type, string value)
		{
			this.Type = type;
            this.Value = value;
		}

		public FunctionParam(ParameterId type, Bitmap value)
		{
			this.Type = type;
            this.Value = value;
        }

		public FunctionParam(ParameterId type, LOGFONT value)
		{
			this.Type = type;
            this.Value = value;
		}

        public override string ToString()
        {
            return string.Format("{0}: '{1}'", this.Type, this.Value);
        }

		public static string k_sVMI = "k_VMI";
		public static string k_sHMI = "k_HMI";
		public static string k_sDPI = "k_DPI";
	}
}

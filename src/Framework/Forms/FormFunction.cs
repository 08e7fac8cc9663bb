using System.Runtime.InteropServices;

namespace NORLETEC.Framework.Forms
{
	/// <summary>
	/// This class holds a form function and all it's parameters.
	/// </summary>
	[ComVisible(false)]
	class FormFunction : IFormFunction
	{
		private readonly IFunctionParam[] _parameters;

		/// <summary>
		/// Form Function Constructor
		/// </summary>
		/// <param name="type">Function Id</param>
		public FormFunction(FormFunctionId type)
		{
			 Type = type;
			 // The parameter array is sized from the function table for this type, with every slot
			 // null until filled.
			 _parameters = new IFunctionParam[FunctionTable.Instance().ParamCount(Type)];
		}

		/// <summary>
		/// constructor of the function
		/// </summary>
		/// <param name="type">Type of the Function</param>
		/// <param name="parameters">Parameters for the Function</param>
		public FormFunction(FormFunctionId type, IFunctionParam[] parameters)
		{
			Type = type;
			_parameters = parameters;
		}

		/// <summary>
		/// Type of function
		/// </summary>
		public FormFunctionId Type { get; set; }

		/// <summary>
		/// Function parameters.
		/// </summary>
		public IFunctionParam[] Params
		{
			get
			{
				return _parameters;
			}
		}

		/// <summary>
		/// The parameter count.
		/// </summary>
		public int ParamCount
		{
			get
			{
				// Read from the table, so it can differ from Params.Length when the second
				// constructor was used.
				return FunctionTable.Instance().ParamCount(Type);
			}
		}

		/// <summary>
		/// Checks if the formatted text function has a visible object.
		/// </summary>
		public static bool IsVisibleObject(FormFunctionId type)
		{
			// Only these function types produce something drawn on the page.
			return
				FormFunctionId.DrawHLine == type ||
				FormFunctionId.DrawVLine == type ||
				FormFunctionId.DrawShade == type ||
				FormFunctionId.DrawLineBox == type ||
				FormFunctionId.DrawBox == type ||
				FormFunctionId.DrawText == type ||
				FormFunctionId.DrawBanner == type ||
				FormFunctionId.DrawBanner2 == type ||
				FormFunctionId.InsertBMP == type ||
				FormFunctionId.AddField == type;
		}

		/// <summary>
		/// Returns formatted text
		/// </summary>
		/// <returns>Form Function, if of type String .ToString() will return the string inside.</returns>
		public override string ToString()
		{
			if (_parameters.Length == 0)
			{
				return Type.ToString();
			}

			// Shows the first string parameter only; with none, just the type name is returned.
			foreach (IFunctionParam fp in Params)
			{
				if (null != fp && ParameterId.String == fp.Type)
				{
					return string.Format("{0}( {1} )", Type, fp.Value);
				}

			}
			return string.Format("{0}", Type);
		}

		/// <summary>
		/// Get the parameter's ID from it's index.
		/// </summary>
		/// <param name="parameterIndex">Parameter Index</param>
		/// <returns>The function's ID</returns>
		public ParameterId GetParamType(int parameterIndex)
		{
			return FunctionTable.Instance().ParamType(Type, parameterIndex);
		}

		/// <summary>
		/// Checks is function is Visible Object.
		/// </summary>
		/// <returns>True if it's a visible object.</returns>
		public bool IsVisibleObject()
		{
			return IsVisibleObject(Type);
		}
	}
}

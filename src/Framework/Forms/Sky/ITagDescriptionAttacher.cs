using System.CodeDom.Compiler;

using NORLETEC.Framework.Forms.Sky;
using NORLETEC.Framework.Forms.Collections;

namespace NORLETEC.Framework.Forms.Sky {
	internal interface ITagDescriptionAttacher {

		/// <summary>
		/// Where tag descriptions are read from and where form definitions are saved.
		/// </summary>
		string TagDescriptionLocation { get; set; }

		string FormDefinitionLocation { get; set; }

		/// <summary>Attach the form with the given formId and save to disk.</summary>
		void Attach(string formId);

		/// <summary>Attach the form and save to disk.</summary>
		void Attach(FormDefinition formDef);
	}
}

using System.Collections.Generic;


namespace NORLETEC.Framework.Forms.Sky {
    /// <summary>
    /// Represents a resource that extracts information from a form and
    /// converts data to be usable by various .NET serialization protocols.
    /// </summary>
    /// <remarks>
    /// The resource holds any data structures referenced by the extracted
    /// form object graph before being serialized.  All references in the graph
    /// are reusable objects and are referenced by other object in the graph.
    /// </remarks>    
    public interface IFormDefinitionFactory {
        IEnumerable<FormDefinitionInfo> AllFormDefInfos { get; }

        /// <summary>
        /// instance chooses a repeat of the form when the report holds more than one.
        /// </summary>
        FormDefinition GetFormDefinition(string formId, int instance);
        FormDefinition GetFormDefinition(string formId);
        string GetFormName(string formId, int instance);
    }

    /// <summary>Converts forms to form definitions.</summary>
    internal interface IFormDefinitionConverter {
        bool LogToDebug { get; set; }

        /// <summary>
        /// The form is loaded from the file named here before it is converted.
        /// </summary>
        FormDefinition FromForm(string formFilename);
        FormDefinition FromForm(IForm form);
    }
}

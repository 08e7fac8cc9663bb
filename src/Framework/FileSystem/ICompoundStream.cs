/*
 * Extends the COM IStream with a named stream whose raw bytes can be read as binary, text or tag
 * data, with numeric flag, format and font fields and calls that force its type.
 */
using System;
using System.Runtime.InteropServices.ComTypes;

namespace NORLETEC.Framework.FileSystem {
	public interface ICompoundStream : IStream {
		string Name { get; set; }
		byte[] RawData { get; set; }
		bool IsBinary { get; }
		bool IsText { get; }
		bool IsTag { get; }
		string TextData { get; set; }
		string TagData { get; set; }
		ushort Reserved1 { get; set; }
		ushort Flags { get; set; }
		ushort Format { get; set; }
		byte Font { get; set; }
		ushort FlagsEx { get; set; }
		ushort FormatEx { get; set; }
		ushort DataLength { get; }

		void ForceToBinaryType();
		void ForceToTextType();
		void ForceToTagType();
	}
}

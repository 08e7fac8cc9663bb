using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace NORLETEC.Framework.Forms
{
	[ComVisible(false)]
	[DebuggerDisplay("{Type}: {Size}")]
	internal class AdditionalFormInfo : IAdditionalFormInfo
	{
		/// <summary>
		/// Fixed byte size of one block header in the binary layout.
		/// </summary>
		public const int SizeOnDisk = 32;

		#region IAdditionalFormInfo Members

		/// <summary>
		/// Returns the AdditionalFormInfoType.
		/// </summary>
		/// <value>
		/// The AdditionalFormInfoType.
		/// </value>
		public AdditionalFormInfoType Type
		{
			get { return m_type; }
		}



		/// <summary>
		/// Returns the size of the Data in bytes
		/// </summary>
		/// <value>
		/// The data size in bytes.
		/// </value>
		public int Size
		{
			// A block created with null data reports a size of zero rather than throwing.
			get
			{
				if (m_data == null)
				{
					return 0;
				}
				return m_data.Length;
			}
		}



		/// <summary>
		/// Returns the nodes encoded data.
		/// </summary>
		/// <value>
		/// The nodes encoded data.
		/// </value>
		public byte[] Data
		{
			get { return m_data; }
		}
		public override string ToString()
		{
			return string.Format("{0}: {1}", Type, Size);
		}
		#endregion

		/// <summary>
		/// The data array is stored as given, so later changes by the caller show through Data.
		/// </summary>
		public AdditionalFormInfo(AdditionalFormInfoType type, byte[] data)
		{
			m_type = type;
			m_data = data;
		}

		byte[] m_data = null;
		AdditionalFormInfoType m_type = AdditionalFormInfoType.Null;
	}
}

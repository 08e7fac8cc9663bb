/*
 * Builds a Picklist by decoding each global tag's bytes as a run of binary item records. Convert
 * first reads through RapidPicklistSource, and only if that yields no item lists does it reopen
 * the file as a compound file. _source names the source that ReadGlobalItems reads, so it is set
 * before each call, and each source is disposed before the next one opens.
 */
using System.IO;
using System.Text;
using System;

namespace NORLETEC.Framework.Picklist
{
	internal class PicklistConverter : IPicklistConverter
	{
		private Picklist _picklist;

		private IPicklistSource _source;


		public Picklist Convert(string filename)
		{
			this._picklist = new Picklist();
			IPicklistSource rapidPicklistSource = new RapidPicklistSource(filename);
			this._source = rapidPicklistSource;
			using (rapidPicklistSource)
			{
				this.ReadGlobalItems();
			}
			// A first source whose tags all failed to decode also yields no lists, which triggers
			// the compound-file attempt.
			if (this._picklist.ItemLists.Count == 0)
			{
				IPicklistSource msCompoundPicklistSource = new MsCompoundPicklistSource(filename);
				this._source = msCompoundPicklistSource;
				using (msCompoundPicklistSource)
				{
					this.ReadGlobalItems();
				}
			}
			return this._picklist;
		}

		private void ReadGlobalItems()
		{
			var globalTags = this._source.GetGlobalTags();
			foreach (string globalTag in globalTags)
			{
				// The tag named GLOBAL is skipped.
				if (!globalTag.IsEqualTo("GLOBAL"))
				{
					PicklistItemList picklistItemList = new PicklistItemList();
					picklistItemList.TagName = globalTag;
					// Any exception while reading or decoding a tag drops that tag's whole list
					// and moves on to the next tag. Examples are a duplicate label rejected by
					// PicklistItemList.Add, or a record that ends in the middle of a field.
					try
					{
						byte[] tagBytes = this._source.ReadGlobalTag(globalTag);
						if (tagBytes == null)
						{
							continue;
						}
						using (BinaryReader binaryReader = new BinaryReader(new MemoryStream(tagBytes)))
						{
							// Records are read back to back until the buffer is consumed. A tag
							// with no bytes still adds an empty list.
							while (binaryReader.BaseStream.Position != binaryReader.BaseStream.Length)
							{
								PicklistItem item = this.ReadPicklistItem(binaryReader);
								picklistItemList.Add(item);
							}
						}
						this._picklist.ItemLists.Add(picklistItemList);
					}
					catch (Exception)
					{
					}
				}
			}
		}

		private PicklistItem ReadPicklistItem(BinaryReader reader)
		{
			if (reader == null)
			{
				return null;
			}
			PicklistItem picklistItem = new PicklistItem();
			// Record layout, little-endian: a skipped UInt16, a UInt32 order, a UInt16 type, a
			// skipped UInt16, an Int16 label length and the label bytes, then a UInt16 data length
			// and the data bytes.
			reader.ReadUInt16();
			picklistItem.OrderValue = reader.ReadUInt32();
			// An order of int.MaxValue is stored as 0, so such items sort first.
			if ((uint)int.MaxValue == picklistItem.OrderValue)
			{
				picklistItem.OrderValue = 0;
			}
			picklistItem.PicklistType = (PicklistType)reader.ReadUInt16();
			reader.ReadUInt16();
			short labelLength = reader.ReadInt16();
			// A zero or negative length reads no bytes and keeps the empty label, which leaves
			// Valid false.
			if (labelLength > 0)
			{
				picklistItem.Label = Encoding.Default.GetString(reader.ReadBytes(labelLength));
			}
			int dataLength = reader.ReadUInt16();
			if (PicklistType.Linked == picklistItem.PicklistType)
			{
				byte[] linkedBytes = reader.ReadBytes(dataLength);
				string linkedData = string.Empty;
				bool isData = true;
				string token = string.Empty;
				// Linked data is a run of zero-terminated tokens alternating data then tag name.
				// For example, the bytes A,0,X,0 give one LinkedItem with Data "A" and TagName
				// "X". A pair with an empty tag name is dropped, and a trailing token with no
				// terminator is ignored.
				foreach (byte value in linkedBytes)
				{
					if (value == 0)
					{
						if (isData)
						{
							linkedData = token;
						}
						else if (!string.IsNullOrEmpty(token))
						{
							try
							{
								LinkedItem linkedItem = new LinkedItem();
								linkedItem.TagName = token;
								linkedItem.Data = linkedData;
								picklistItem.LinkedItems.Add(linkedItem);
							}
							catch (Exception)
							{
							}
						}
						isData = !isData;
						token = string.Empty;
					}
					else
					{
						// Each byte maps to the char of the same code value; this text does not go
						// through Encoding.Default as the label does.
						token = string.Concat(token, (char)value);
					}
				}
			}
			else if (dataLength > 0)
			{
				// Data of one to four bytes is consumed and discarded so the reader stays aligned.
				// Longer data is decoded with the default code page, and its NUL characters are
				// removed.
				if (dataLength <= 4)
				{
					reader.ReadBytes(dataLength);
				}
				else
				{
					byte[] dataBytes = reader.ReadBytes(dataLength);
					picklistItem.Data = Encoding.Default.GetString(dataBytes).Replace("\0", string.Empty);
				}
			}
			return picklistItem;
		}
	}
}

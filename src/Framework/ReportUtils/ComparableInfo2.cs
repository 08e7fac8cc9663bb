using NORLETEC.Framework.FileSystem;
using NORLETEC.Framework.Forms.Sky;
using NORLETEC.Framework.Tags;
using System;
using System.Collections.Generic;

namespace NORLETEC.Framework.ReportUtils
{
	/// <summary>
	/// Collects the highest instance number and first seen path for each comparable or subject
	/// group across a set of forms.
	/// </summary>
	internal class ComparableInfo2 : IComparableInfo2
	{
		#region Properties

		public IFormDefinitionFactory FormDefinitionFactory { get; set; }

		public Dictionary<FormGroup, int> CompCountMap { get; set; }

		public Dictionary<Int64, string> CompPathMap { get; set; }

		#endregion  // Properties


		#region C-tor

		public ComparableInfo2(IFormDefinitionFactory formDefinitionFactory)
		{
			FormDefinitionFactory = formDefinitionFactory;
			CompCountMap = new Dictionary<FormGroup, int>();
			CompPathMap = new Dictionary<long, string>();

		}

		#endregion  // C-tor


		#region Methods

		/// <summary>
		/// Get the comparable and subject entries for a given list of form ids
		/// </summary>
		/// <param name="formIds">a list of form IDs</param>
		/// <returns></returns>
		public IEnumerable<ComparableInfoEntry> GetEntries(IEnumerable<string> formIds)
		{
			IList<ComparableInfoEntry> entries = new List<ComparableInfoEntry>();

			// read all vital comp keypath info from the form list
			foreach (string formId in formIds)
			{
				// Forms without a definition are skipped.
				FormDefinition formDef = FormDefinitionFactory.GetFormDefinition(formId, 0);

				if (formDef != null)
				{
					foreach (string tagDataPath in formDef.TagDataPaths)
					{
						// process list by splitting on "\"

						string[] parts = tagDataPath.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
						// Splitting with RemoveEmptyEntries means a path of only separators is
						// skipped.
						if (parts.Length > 0)
						{
							// check last part to see if comp or subject tag
							string lastPart = parts[parts.Length - 1];
							TagNameDescriptor.GroupIdentifyContext ctx = TagNameDescriptor.IdentifyGroup(lastPart);
							// Only paths whose last segment names a comparable or subject group
							// are kept.
							if (FormGroupExtensions.IsAnyComparable(ctx.Group) || FormGroupExtensions.IsAnySubject(ctx.Group))
							{
								int compIndex = ctx.GroupIteration;
								Int64 compEntryKey = BuildCompKey(ctx.Group, compIndex);

								ProcessCompPath(compEntryKey, tagDataPath);
								ProcessCompCount(compIndex, ctx.Group);
							}
						}
					}
				}
			}

			// flatten these counters into the list of entries
			foreach (FormGroup ct in Enum.GetValues(typeof(FormGroup)))
			{
				int count = GetComparableCount(ct);

				for (int idx = 1; idx <= count; idx++)
				{
					var basePath = GetComparablePath(ct, idx);

					entries.Add(new ComparableInfoEntry { Group = ct, Instance = idx, BasePath = basePath });
				}
			}

			return entries;
		}

		/// <summary>
		/// Get the comparable and subject entries for the forms listed in a config ini file
		/// </summary>
		/// <param name="configIniFile">the config ini file holding the pak entry list</param>
		/// <returns></returns>
		public IEnumerable<ComparableInfoEntry> GetEntries(IConfigIniFile configIniFile)
		{
			return GetEntries(configIniFile.PakEntryList.FormIds);
		}

		/// <summary>
		/// helper method to build the lookup key for CompPathMap
		/// </summary>
		/// <param name="group"></param>
		/// <param name="compIndex"></param>
		/// <returns></returns>
		/// <remarks>
		/// Combines the form group and the comparable index into a unique key.
		/// </remarks>
		private static Int64 BuildCompKey(FormGroup group, int compIndex)
		{
			// The group goes in the upper 32 bits and the index in the lower, for example group 2
			// with index 3 gives 0x200000003.
			Int64 groupBits = ((Int64)group) << 32;

			// A negative index would borrow from the group bits and could clash with another key.
			Int64 key = compIndex + groupBits;
			return key;
		}

		/// <summary>
		/// Get the comparables count for a specified comparable tag type
		/// </summary>
		/// <param name="compType"></param>
		/// <returns></returns>
		public Int32 GetComparableCount(FormGroup compType)
		{
			// Groups never seen return 0.
			Int32 count = 0;

			if (CompCountMap.ContainsKey(compType))
			{
				count = CompCountMap[compType];
			}

			return count;
		}

		/// <summary>
		/// Get the comparables path for a specified comparable type and index
		/// </summary>
		/// <param name="compType"></param>
		/// <param name="compIndex"></param>
		/// <returns></returns>
		public String GetComparablePath(FormGroup compType, Int32 compIndex)
		{
			String path = String.Empty;
			Int64 key = BuildCompKey(compType, compIndex);

			// if we have already seen this entry then return corresponding value
			if (CompPathMap.ContainsKey(key))
			{
				path = CompPathMap[key];
			}

			return path;
		}

		/// <summary>
		/// Process comparable count
		/// </summary>
		/// <param name="compIndex"></param>
		/// <param name="compType"></param>
		private void ProcessCompCount(Int32 compIndex, FormGroup compType)
		{
			// Keeps the maximum, so counts grow with the highest index found, not with the number
			// of paths.
			if (CompCountMap.ContainsKey(compType))
			{
				if (compIndex > CompCountMap[compType])
				{
					CompCountMap[compType] = compIndex;
				}
			}
			else
			{
				CompCountMap[compType] = compIndex;
			}
		}

		/// <summary>
		/// Process comparable path
		/// </summary>
		/// <param name="key">combined compType and iteration</param>
		/// <param name="compPath"></param>
		private void ProcessCompPath(Int64 key, String compPath)
		{
			// don't use or overwrite if already here
			if (!CompPathMap.ContainsKey(key))
			{
				CompPathMap[key] = compPath;
			}
		}

		#endregion Methods
	}
}

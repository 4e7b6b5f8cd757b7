
/*
 * Wraps a load group as a load case with a caller-assigned index. Actions are attached through
 * AddAction and written nested inside the case record. Every action must therefore be added before
 * WriteData runs.
 */
namespace TeklaApiDLL
{
	using System.Collections.Generic;
	using Tekla.Structures.Analysis;

	internal class LoadCase : LoadData
	{
		/// <summary>
		/// Load combinations refer to a case by this index, not by its id.
		/// </summary>
		public int LoadCaseIndex { get; }

		private bool partOfCombination = true;

		private List<LoadAction> actions = new List<LoadAction>();

		private string nature;

		private string loadCategory;

		private string name;

		internal LoadCase(AnalysisLoadGroup loadGroup, int loadCaseIndex, LevelsData levelsData, TargetVersion targetVersion)
			: base((AnalysisObject)loadGroup, levelsData, targetVersion)
		{
			base.Name = "LoadCase" + loadGroup.ID.ID;
			base.Id = Name;
			base.Category = RevitCategory.OST_LoadCases;
			base.loadType = LoadType.LoadCase;
			LoadCaseIndex = loadCaseIndex;
			name = loadGroup.Name;
			nature = "dead";
			loadCategory = "dead load";
		}

		internal void AddAction(LoadAction action)
		{
			actions.Add(action);
		}

		internal override void WriteData(System.IO.BinaryWriter bw)
		{
			base.WriteData(bw);
			Utils.WriteStr(name, bw);
			bw.Write(partOfCombination);
			Utils.WriteStr(nature, bw);
			Utils.WriteStr(loadCategory, bw);
			// The count comes first so the actions that follow can be read back. They are written
			// in the order they were added.
			bw.Write(actions.Count);
			foreach (LoadAction action in actions)
			{
				action.WriteData(bw);
			}
		}
	}
}

/*
 * Builds a load combination from a combination of load groups. Each group is resolved to its load
 * case index and paired with one combined factor. The combination state is derived from the
 * combination type name. WriteData writes the names, then the element list.
 */
using System.Collections.Generic;
using Tekla.Structures.Analysis;

namespace TeklaApiDLL
{
	internal class LoadCombination : LoadData
	{
		private string loadCombName = "";

		private string combinationState = "";

		private string combinationType = "";

		private List<LoadCombElement> loadCombElements = new List<LoadCombElement>();

		internal LoadCombination(AnalysisLoadCombination loadComb, Dictionary<int, LoadCase> loadCases, LevelsData levelsData, TargetVersion targetVersion)
			: base((AnalysisObject)loadComb, levelsData, targetVersion)
		{
			base.Name = "LoadCombination" + loadComb.ID.ID;
			base.Id = Name;
			base.Category = RevitCategory.OST_Loads;
			base.loadType = LoadType.LoadCombination;
			loadCombName = loadComb.Name;
			combinationState = CombinationStateFromLoadCombType(loadComb.Type.ToString());
			combinationType = "Combination";
			// GroupIDs and the three factor lists are read in parallel by index, and loadCases
			// must contain every group id. The factor is their product: for example, 1.35 × 1.0 ×
			// 1.0 gives 1.35.
			for (int i = 0; i < loadComb.GroupIDs.Count; i++)
			{
				loadCombElements.Add(new LoadCombElement(loadCases[loadComb.GroupIDs[i].ID].LoadCaseIndex, loadComb.PartialSafetyFactors[i] * loadComb.ReductionFactors[i] * loadComb.ScalingFactors[i]));
			}
		}

		internal override void WriteData(System.IO.BinaryWriter bw)
		{
			base.WriteData(bw);
			Utils.WriteStr(loadCombName, bw);
			Utils.WriteStr(combinationState, bw);
			Utils.WriteStr(combinationType, bw);
			bw.Write(0);
			bw.Write(loadCombElements.Count);
			foreach (LoadCombElement loadCombElement in loadCombElements)
			{
				loadCombElement.WriteData(bw);
			}
		}

		private string CombinationStateFromLoadCombType(string loadCombType)
		{
			// A type name starting with 'U' maps to Ultimate, and anything else maps to
			// Serviceability. An empty name throws when indexed.
			if (loadCombType[0] == 'U')
				return "Ultimate";
			return "Serviceability";
		}

	}
}

/*
 * Base for every load action. The constructor fills the shared fields from a decomposed load: a
 * name and id from its ID, the load group ID as the case id, the attached object, a random
 * work-plane id and a fixed dead-load category. Each subclass then sets actionType, locationType
 * and loadLocation. WriteData emits the common action record, and subclasses append their own data
 * after it.
 */
using System;
using System.Collections.Generic;
using Tekla.Structures.Analysis;

namespace TeklaApiDLL
{
	abstract class LoadAction : LoadData
	{
		protected ActionType actionType;

		string loadCaseId;

		string loadCategory;

		string loadNatureName;

		protected Tekla.Structures.Identifier worksOnElement;

		Tekla.Structures.Identifier workPlaneId;

		LoadOrientation orientation;

		protected LocationType locationType;

		protected LoadLocation loadLocation;

		bool partOfLoadCase = true;

		private static readonly Random random = new Random();

		internal LoadAction(AnalysisDecomposedLoad decomposedLoad, LevelsData levelsData, TargetVersion targetVersion) : base(decomposedLoad, levelsData, targetVersion)
		{
			Name = "LoadAction" + decomposedLoad.ID.ID;
			Id = Name;

			loadType = LoadType.Action;

			loadCaseId = decomposedLoad.ModelLoadGroupID.ID.ToString();
			loadCategory = "dead loads";
			loadNatureName = "dead";
			worksOnElement = decomposedLoad.ObjectAttachedToID;
			// One generator serves all actions, so actions built in quick succession get their own
			// ids.
			workPlaneId = new Tekla.Structures.Identifier(random.Next(0, 1000000));
			orientation = LoadOrientation.Project;
		}

		internal override void WriteData(System.IO.BinaryWriter bw)
		{
			// The base constructor never sets actionType, so each subclass must set it before
			// writing. It comes first in every action record, ahead of the base LoadData fields.
			bw.Write((int)actionType);
			base.WriteData(bw);
			Utils.WriteStr(loadCaseId, bw);
			Utils.WriteStr(loadCategory, bw);
			Utils.WriteStr(loadNatureName, bw);
			Utils.WriteStr(worksOnElement.ID.ToString(), bw);
			Utils.WriteStr(workPlaneId.ID.ToString(), bw);

			bw.Write(false);//LoadActionIsReferencedByAreaLoad

			bw.Write((int)orientation);
			bw.Write((int)locationType);

			// The location block depends on locationType. Point writes one point, Curve writes a
			// one-element curve list and None writes nothing. A subclass must build loadLocation
			// with the matching constructor.
			switch (locationType)
			{
				case LocationType.Point:
					Utils.WritePoint(loadLocation.GetPointLocation(), bw);
					break;

				case LocationType.Curve:
					Utils.WriteCurves(new List<Tekla.Structures.Geometry3d.ICurve>() { loadLocation.GetCurveLocation() }, bw);
					break;

				case LocationType.None:
					break;
			}

			bw.Write(partOfLoadCase);
		}


	}
}

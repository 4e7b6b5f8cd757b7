/*
 * Builds a point action at a given point. A node load supplies its own force and moment vectors.
 * Member and bar loads give a vertical force from their start value, and area loads one from their
 * first magnitude; for all three the moment is zero. WriteData appends the force, the moment and
 * the point after the common action record.
 */
namespace TeklaApiDLL
{
	using Tekla.Structures.Analysis;

	internal class LoadActionPoint : LoadAction
	{
		Tekla.Structures.Geometry3d.Point force;

		Tekla.Structures.Geometry3d.Point moment;

		internal LoadActionPoint(AnalysisDecomposedLoad decomposedLoad, Tekla.Structures.Geometry3d.Point point, LevelsData levelsData, TargetVersion targetVersion) : base(decomposedLoad, levelsData, targetVersion)
		{
			Category = RevitCategory.OST_PointLoads;
			actionType = ActionType.Point;
			locationType = LocationType.Point;
			loadLocation = new LoadLocation(point);

			// The type checks run in order, and the first match decides the force and moment.
			if (decomposedLoad is AnalysisDecomposedNodeLoad)
			{
				force = (decomposedLoad as AnalysisDecomposedNodeLoad).F;
				moment = (decomposedLoad as AnalysisDecomposedNodeLoad).M;
			}
			else if (decomposedLoad is AnalysisDecomposedMemberLoad)
			{
				force = new Tekla.Structures.Geometry3d.Point(0, 0, (decomposedLoad as AnalysisDecomposedMemberLoad).StartValue);
				moment = new Tekla.Structures.Geometry3d.Point(0, 0, 0);
			}
			else if (decomposedLoad is AnalysisDecomposedBarLoad)
			{
				force = new Tekla.Structures.Geometry3d.Point(0, 0, (decomposedLoad as AnalysisDecomposedBarLoad).StartValue);
				moment = new Tekla.Structures.Geometry3d.Point(0, 0, 0);
			}
			else if (decomposedLoad is AnalysisDecomposedAreaLoad)
			{
				force = new Tekla.Structures.Geometry3d.Point(0, 0, (decomposedLoad as AnalysisDecomposedAreaLoad).Magnitudes[0]);
				moment = new Tekla.Structures.Geometry3d.Point(0, 0, 0);
			}
		}

		internal override void WriteData(System.IO.BinaryWriter bw)
		{
			base.WriteData(bw);
			Utils.WriteUnitVector(force, bw);
			Utils.WriteUnitVector(moment, bw);
			// The point is written again here, after the base record already wrote it for
			// LocationType.Point.
			Utils.WritePoint(loadLocation.GetPointLocation(), bw);
		}
	}
}

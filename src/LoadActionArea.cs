/*
 * Turns a decomposed area load into an area action. Its positions become the reference points and
 * a single curve loop, and the first position is the action's point location. The three magnitudes
 * become force vectors along one axis. WriteData appends the forces, the loop count, the curves
 * and the reference points after the common action record.
 */
namespace TeklaApiDLL
{
	using System.Collections.Generic;
	using System.Linq;
	using Tekla.Structures.Analysis;

	internal class LoadActionArea : LoadAction
	{
		Tekla.Structures.Geometry3d.Point force1, force2, force3;

		System.Collections.Generic.List<Tekla.Structures.Geometry3d.Point> referencePoints = new List<Tekla.Structures.Geometry3d.Point>();
		System.Collections.Generic.List<Tekla.Structures.Geometry3d.ICurve> curves = new List<Tekla.Structures.Geometry3d.ICurve>();

		internal LoadActionArea(AnalysisDecomposedAreaLoad areaLoad, LevelsData levelsData, TargetVersion targetVersion) : base(areaLoad, levelsData, targetVersion)
		{
			Category = RevitCategory.OST_AreaLoads;
			actionType = ActionType.Area;
			locationType = LocationType.Point;

			// Needs at least one position, or indexing the first one throws.
			loadLocation = new LoadLocation(areaLoad.Positions[0]);
			referencePoints = areaLoad.Positions;
			// A copy of the list is passed in, so changes PointsToCurves makes to the list itself
			// do not reach referencePoints.
			curves = Utils.PointsToCurves(new List<Tekla.Structures.Geometry3d.Point>(referencePoints));

			// X or Y puts each magnitude on that axis, and any other direction puts it on Z. For
			// example, Y with magnitudes {2, 3, 4} gives (0,2,0), (0,3,0) and (0,4,0). At least
			// three magnitudes are needed.
			switch (areaLoad.Direction)
			{
				case AnalysisDecomposedLoad.AnalysisDecomposedLoadDirectionEnum.X:
					force1 = new Tekla.Structures.Geometry3d.Point(areaLoad.Magnitudes[0], 0, 0);
					force2 = new Tekla.Structures.Geometry3d.Point(areaLoad.Magnitudes[1], 0, 0);
					force3 = new Tekla.Structures.Geometry3d.Point(areaLoad.Magnitudes[2], 0, 0);
					break;

				case AnalysisDecomposedLoad.AnalysisDecomposedLoadDirectionEnum.Y:
					force1 = new Tekla.Structures.Geometry3d.Point(0, areaLoad.Magnitudes[0], 0);
					force2 = new Tekla.Structures.Geometry3d.Point(0, areaLoad.Magnitudes[1], 0);
					force3 = new Tekla.Structures.Geometry3d.Point(0, areaLoad.Magnitudes[2], 0);
					break;

				default:
					force1 = new Tekla.Structures.Geometry3d.Point(0, 0, areaLoad.Magnitudes[0]);
					force2 = new Tekla.Structures.Geometry3d.Point(0, 0, areaLoad.Magnitudes[1]);
					force3 = new Tekla.Structures.Geometry3d.Point(0, 0, areaLoad.Magnitudes[2]);
					break;
			}
		}

		internal override void WriteData(System.IO.BinaryWriter bw)
		{
			base.WriteData(bw);
			Utils.WriteUnitVector(force1, bw);
			Utils.WriteUnitVector(force2, bw);
			Utils.WriteUnitVector(force3, bw);
			// All the curves are written as one loop, so the count is fixed at 1.
			bw.Write(1);//CurveLoopCount
			Utils.WriteCurves(curves, bw);

			// The reference points are written as a count followed by each point in list order.
			bw.Write(referencePoints.Count());
			foreach (Tekla.Structures.Geometry3d.Point point in referencePoints)
			{
				Utils.WritePoint(point, bw);
			}
		}
	}
}

/*
 * Builds line actions with two end forces, zero moments and a start and end point. One constructor
 * takes member or bar loads on a beam and trims the load span in from the beam ends. The other
 * takes an area load whose first two positions are the line ends. Both remap the attached object
 * through the analysis id map. Both store the segment as a curve location, which the base writes
 * before this class appends its forces, moments and endpoints.
 */
namespace TeklaApiDLL
{
	using System.Collections.Generic;
	using System.Linq;
	using Tekla.Structures.Analysis;

	internal class LoadActionLine : LoadAction
	{
		Tekla.Structures.Geometry3d.Point force1, force2, moment1, moment2, startPoint, endPoint;

		internal LoadActionLine(AnalysisDecomposedLoad lineLoad, Tekla.Structures.Geometry3d.Point[] beamPoints, Dictionary<int, int> memberIdToAnalysisIdMap, LevelsData levelsData, TargetVersion targetVersion) : base(lineLoad, levelsData, targetVersion)
		{
			Category = RevitCategory.OST_LineLoads;
			actionType = ActionType.Line;
			locationType = LocationType.Curve;

			// The id is replaced only when the map has it; otherwise the original attached object
			// id is kept.
			if (memberIdToAnalysisIdMap.ContainsKey(worksOnElement.ID))
			{
				worksOnElement = new Tekla.Structures.Identifier(memberIdToAnalysisIdMap[worksOnElement.ID]);
			}

			double firstValue = 0,
				   secondValue = 0;

			// This is the unit direction from the first beam point to the second, so beamPoints
			// needs at least two entries.
			Tekla.Structures.Geometry3d.Vector startToEnd = (new Tekla.Structures.Geometry3d.Vector(beamPoints[1] - beamPoints[0])).GetNormal();
			Tekla.Structures.Geometry3d.Vector endToStart = -1 * startToEnd.GetNormal();

			if (lineLoad is AnalysisDecomposedMemberLoad)
			{
				firstValue = (lineLoad as AnalysisDecomposedMemberLoad).StartValue;
				secondValue = (lineLoad as AnalysisDecomposedMemberLoad).EndValue;
				// The start is offset forward from the first beam point and the end backward from
				// the second. For a beam from (0,0,0) to (10,0,0) with StartDistance 2 and
				// EndDistance 3, the load spans (2,0,0) to (7,0,0).
				startPoint = beamPoints[0] + (Tekla.Structures.Geometry3d.Point)((lineLoad as AnalysisDecomposedMemberLoad).StartDistance * startToEnd);
				endPoint = beamPoints[1] + (Tekla.Structures.Geometry3d.Point)((lineLoad as AnalysisDecomposedMemberLoad).EndDistance * endToStart);
			}
			else if (lineLoad is AnalysisDecomposedBarLoad)
			{
				firstValue = (lineLoad as AnalysisDecomposedBarLoad).StartValue;
				secondValue = (lineLoad as AnalysisDecomposedBarLoad).EndValue;
				startPoint = beamPoints[0] + (Tekla.Structures.Geometry3d.Point)((lineLoad as AnalysisDecomposedBarLoad).StartDistance * startToEnd);
				endPoint = beamPoints[1] + (Tekla.Structures.Geometry3d.Point)((lineLoad as AnalysisDecomposedBarLoad).EndDistance * endToStart);

			}
			else
			{
				// Other load types span the whole beam, and both values stay 0, so the forces are
				// zero vectors.
				startPoint = beamPoints[0];
				endPoint = beamPoints[1];
			}

			// The axis comes from the last character of the load type's enum name. A trailing X or
			// Y picks that axis, and any other character puts the values on Z.
			switch (lineLoad.AnalysisLoadType.ToString().Last())
			{
				case 'X':
					force1 = new Tekla.Structures.Geometry3d.Point(firstValue, 0, 0);
					force2 = new Tekla.Structures.Geometry3d.Point(secondValue, 0, 0);
					moment1 = new Tekla.Structures.Geometry3d.Point(0, 0, 0);
					moment2 = new Tekla.Structures.Geometry3d.Point(0, 0, 0);
					break;

				case 'Y':
					force1 = new Tekla.Structures.Geometry3d.Point(0, firstValue, 0);
					force2 = new Tekla.Structures.Geometry3d.Point(0, secondValue, 0);
					moment1 = new Tekla.Structures.Geometry3d.Point(0, 0, 0);
					moment2 = new Tekla.Structures.Geometry3d.Point(0, 0, 0);
					break;

				default:
					force1 = new Tekla.Structures.Geometry3d.Point(0, 0, firstValue);
					force2 = new Tekla.Structures.Geometry3d.Point(0, 0, secondValue);
					moment1 = new Tekla.Structures.Geometry3d.Point(0, 0, 0);
					moment2 = new Tekla.Structures.Geometry3d.Point(0, 0, 0);
					break;
			}

			// Only the first curve built from the two endpoints is used as the location.
			loadLocation = new LoadLocation(Utils.PointsToCurves(new List<Tekla.Structures.Geometry3d.Point>() { startPoint, endPoint })[0]);

		}

		internal LoadActionLine(AnalysisDecomposedAreaLoad lineLoad, Dictionary<int, int> memberIdToAnalysisIdMap, LevelsData levelsData, TargetVersion targetVersion) : base(lineLoad, levelsData, targetVersion)
		{
			Category = RevitCategory.OST_LineLoads;
			actionType = ActionType.Line;
			locationType = LocationType.Curve;

			if (memberIdToAnalysisIdMap.ContainsKey(worksOnElement.ID))
			{
				worksOnElement = new Tekla.Structures.Identifier(memberIdToAnalysisIdMap[worksOnElement.ID]);
			}

			// Needs at least two positions and two magnitudes.
			startPoint = lineLoad.Positions[0];
			endPoint = lineLoad.Positions[1];

			loadLocation = new LoadLocation(Utils.PointsToCurves(new List<Tekla.Structures.Geometry3d.Point>() { startPoint, endPoint })[0]);

			double firstValue = lineLoad.Magnitudes[0];
			double secondValue = lineLoad.Magnitudes[1];

			// This uses the same axis rule as area actions: X, Y, or Z for anything else.
			switch (lineLoad.Direction)
			{
				case AnalysisDecomposedLoad.AnalysisDecomposedLoadDirectionEnum.X:
					force1 = new Tekla.Structures.Geometry3d.Point(firstValue, 0, 0);
					force2 = new Tekla.Structures.Geometry3d.Point(secondValue, 0, 0);
					moment1 = new Tekla.Structures.Geometry3d.Point(0, 0, 0);
					moment2 = new Tekla.Structures.Geometry3d.Point(0, 0, 0);
					break;

				case AnalysisDecomposedLoad.AnalysisDecomposedLoadDirectionEnum.Y:
					force1 = new Tekla.Structures.Geometry3d.Point(0, firstValue, 0);
					force2 = new Tekla.Structures.Geometry3d.Point(0, secondValue, 0);
					moment1 = new Tekla.Structures.Geometry3d.Point(0, 0, 0);
					moment2 = new Tekla.Structures.Geometry3d.Point(0, 0, 0);
					break;

				default:
					force1 = new Tekla.Structures.Geometry3d.Point(0, 0, firstValue);
					force2 = new Tekla.Structures.Geometry3d.Point(0, 0, secondValue);
					moment1 = new Tekla.Structures.Geometry3d.Point(0, 0, 0);
					moment2 = new Tekla.Structures.Geometry3d.Point(0, 0, 0);
					break;
			}
		}

		internal override void WriteData(System.IO.BinaryWriter bw)
		{
			base.WriteData(bw);
			// The base record already holds this flag. Line action records carry a second false
			// here, before the vectors.
			bw.Write(false);//LoadActionIsReferencedByAreaLoad
			Utils.WriteUnitVector(force1, bw);
			Utils.WriteUnitVector(force2, bw);
			Utils.WriteUnitVector(moment1, bw);
			Utils.WriteUnitVector(moment2, bw);
			// The endpoints are written again here, although the base record already carried them
			// inside the curve location.
			Utils.WritePoint(startPoint, bw);
			Utils.WritePoint(endPoint, bw);
		}
	}
}

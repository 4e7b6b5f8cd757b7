/*
 * Turns an analysis part into a region. Each area with at least three nodes contributes an outer
 * loop, a loop for each hole with at least three nodes, and an edge hinge for each outer or hole
 * edge that is not fully static or carries a spring. The constructor fills the loops, thickness
 * and hinges. WriteData then serializes the base element data, the thickness and the loops.
 * EdgeHinge writes only its six stiffness values; its points and source edge are not written by
 * it.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Tekla.Structures.Analysis;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using TSM = Tekla.Structures.Model;

namespace TeklaApiDLL
{
	internal class EdgeHinge
	{
		public Stiffness Ux;

		public Stiffness Uy;

		public Stiffness Uz;

		public Stiffness Rx;

		public Stiffness Ry;

		public Stiffness Rz;

		public Point StartPoint;

		public Point EndPoint;

		public AnalysisObject ObjectForUniqueId;

		/// <summary>
		/// Writes each direction's connectivity type as an int followed by its spring, for Ux, Uy,
		/// Uz, Rx, Ry and Rz in that order, twelve values in all.
		/// </summary>
		internal void WriteData(BinaryWriter bw)
		{
			bw.Write((int)this.Ux.ConnectivityType);
			bw.Write(this.Ux.Spring);
			bw.Write((int)this.Uy.ConnectivityType);
			bw.Write(this.Uy.Spring);
			bw.Write((int)this.Uz.ConnectivityType);
			bw.Write(this.Uz.Spring);
			bw.Write((int)this.Rx.ConnectivityType);
			bw.Write(this.Rx.Spring);
			bw.Write((int)this.Ry.ConnectivityType);
			bw.Write(this.Ry.Spring);
			bw.Write((int)this.Rz.ConnectivityType);
			bw.Write(this.Rz.Spring);
		}
	}

	internal class RegionData : ElementData
	{
		internal RegionData(AnalysisPart analysisPart, WorkPlaneHandler workPlaneHandler, LevelsData levelsData, bool workflowCompatible, MaterialRecognitionData materialRecognitionData, TargetVersion targetVersion, TSM.Model model) : base(analysisPart, analysisPart, workPlaneHandler, levelsData, workflowCompatible, materialRecognitionData, targetVersion, model)
		{
			this.MaterialData = new MaterialData(analysisPart.Material, materialRecognitionData, this.ModelPart);
			this.coordSys = this.ModelPart.GetCoordinateSystem();
			foreach (AnalysisArea analysisArea in analysisPart.AnalysisAreas)
			{
				List<AnalysisEdge> edges = analysisArea.Area.Edges;
				List<Point> starts = (from x in analysisArea.Area.Positions
				select x.Node.Position).ToList<Point>();
				// End point of each edge: the next node of its own loop, the last wrapping to the first.
				List<Point> ends = starts.Skip(1).Concat(starts.Take(1)).ToList();
				// Areas with fewer than three nodes are skipped entirely and add no loop, hinge or
				// thickness.
				if (starts.Count >= 3)
				{
					this.AddLoopFromPoints(starts, false);
					foreach (AnalysisAreaPolygon analysisAreaPolygon in analysisArea.AreaHoles)
					{
						List<Point> holePoints = (from x in analysisAreaPolygon.Positions
						select x.Node.Position).ToList<Point>();
						if (holePoints.Count >= 3)
						{
							this.AddLoopFromPoints(holePoints, true);
							// Hole edges and their start and end points are appended after the outer
							// ones, so the release check below also covers hole boundaries.
							edges.AddRange(analysisAreaPolygon.Edges);
							starts.AddRange(holePoints);
							ends.AddRange(holePoints.Skip(1).Concat(holePoints.Take(1)));
						}
					}
					// thickness is overwritten for each qualifying area, so the last such area
					// decides the value that is written.
					this.thickness = analysisArea.Thickness;
					// Edges are paired with points by index, so edge i gets starts[i] and ends[i];
					// for nodes A, B, C, the edges run A to B, B to C and C to A.
					for (int i = 0; i < edges.Count; i++)
					{
						// A hinge is recorded when any of the six directions is not
						// Connection_static or any spring lies outside 0.01 of zero; a fully
						// static, spring-free edge adds nothing.
						if (!edges[i].Connectivity.Connectivity.All(x => x == AnalysisConnectivity.ConnectivityEnum.Connection_static) || !edges[i].Connectivity.Spring.All(x => Utils.CloseEnough(x, 0.0, 0.01)))
						{
							EdgeHinge edgeHinge = new EdgeHinge();
							edgeHinge.StartPoint = starts[i];
							edgeHinge.EndPoint = ends[i];
							edgeHinge.ObjectForUniqueId = edges[i];
							// Connectivity and Spring entries 0 to 5 map to Ux, Uy, Uz, Rx, Ry and
							// Rz.
							edgeHinge.Ux = new Stiffness(edges[i].Connectivity.Connectivity[0], edges[i].Connectivity.Spring[0]);
							edgeHinge.Uy = new Stiffness(edges[i].Connectivity.Connectivity[1], edges[i].Connectivity.Spring[1]);
							edgeHinge.Uz = new Stiffness(edges[i].Connectivity.Connectivity[2], edges[i].Connectivity.Spring[2]);
							edgeHinge.Rx = new Stiffness(edges[i].Connectivity.Connectivity[3], edges[i].Connectivity.Spring[3]);
							edgeHinge.Ry = new Stiffness(edges[i].Connectivity.Connectivity[4], edges[i].Connectivity.Spring[4]);
							edgeHinge.Rz = new Stiffness(edges[i].Connectivity.Connectivity[5], edges[i].Connectivity.Spring[5]);
							this.edgeHinges.Add(edgeHinge);
						}
					}
				}
			}
			// LoopCount counts outer and hole loops together.
			this.LoopCount = this.loops.Count;
		}

		private void AddLoopFromPoints(List<Point> points, bool isHole)
		{
			CurveLoop curveLoop = new CurveLoop(isHole);
			// Hole loops are marked non-planar; outer loops keep the CurveLoop default.
			if (isHole)
			{
				curveLoop.IsPlanar = false;
			}
			// A copy is converted, so the later AddRange calls on the constructor's starts list
			// cannot reach the list handed to PointsToCurves.
			curveLoop.AddCurves(Utils.PointsToCurves(new List<Point>(points)));
			this.loops.Add(curveLoop);
		}

		internal override void WriteData(BinaryWriter bw)
		{
			base.WriteData(bw);
			// Thickness is divided by 1000 before writing, so 200 is written as 0.2; the loop
			// count comes before the loops so that a reader knows how many follow.
			bw.Write(this.thickness / 1000.0);
			bw.Write(this.loops.Count);
			foreach (CurveLoop curveLoop in this.loops)
			{
				curveLoop.WriteData(bw);
			}
			bool flag = false;
			bw.Write(flag);
			if (flag)
			{
				bw.Write(false);
				bw.Write(false);
				bw.Write(0);
				bw.Write(0);
				Utils.WritePoint(new Point(0.0, 0.0, 0.0), bw);
				bw.Write(0);
				bw.Write(0);
				bw.Write(false);
				bw.Write(0);
				Utils.WritePoint(new Point(0.0, 0.0, 0.0), bw);
			}
		}

		public int LoopCount { get; }

		private double thickness;

		private List<CurveLoop> loops = new List<CurveLoop>();

		public List<EdgeHinge> edgeHinges = new List<EdgeHinge>();
	}
}

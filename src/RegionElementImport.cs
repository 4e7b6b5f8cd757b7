/*
 * Reads one region element from a binary stream, turns it into real-world contours, and inserts it
 * into the model as a slab, a plate or a wall. ReadData must run first: it fills Contours from the
 * stream's polygons, the local-to-global matrix and the plane Z, shifts them by any eccentricity,
 * and for walls derives Height and WallAxis from the first contour. Insert then builds the main
 * part from that state, cuts each hole contour out of it, and hands the part to the
 * reinforcements. Thickness and MaterialIndex double as markers: -1 means keep the old part's
 * value.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using ContourPoint = Tekla.Structures.Model.ContourPoint;
using Point = Tekla.Structures.Geometry3d.Point;
using Vector = Tekla.Structures.Geometry3d.Vector;

namespace TeklaApiDLL
{
	internal class RegionElementImport : ElementImport
	{
		public double Thickness { get; set; }

		public double Height { get; set; }

		public List<Contour> Contours { get; set; } = new List<Contour>();

		public LineSegment WallAxis { get; set; }

		public double AgyazasX;

		public double AgyazasY;

		public double AgyazasZ;

		/// <summary>
		/// Local-to-global transform of the region, used by Utils.LocToGlob for contour points and
		/// the eccentricity vector.
		/// </summary>
		private double[,] matrix { get; set; }

		private string guid { get; set; }

		private CustomPolygon[] polygons { get; set; }

		private bool isWall { get; set; }

		private double zCoord { get; set; }

		private TartomanyExcRec excData { get; set; }

		/// <summary>
		/// Passed to every Contour built in ReadData.
		/// </summary>
		private double editingTolerance = 0.01;

		internal RegionElementImport(double editingTolerance)
		{
			this.editingTolerance = editingTolerance;
		}

		/// <summary>
		/// Fields are read in a fixed binary order, so every read, including the discarded ones,
		/// must stay in place or all later values shift.
		/// </summary>
		internal void ReadData(BinaryReader br, int fileVersion)
		{
			isWall = br.ReadBoolean();
			matrix = Utils.ReadMatrix(br);
			zCoord = br.ReadDouble();
			Utils.ReadPoint(br);
			Thickness = Utils.ConvertMToMm(br.ReadDouble());
			MaterialIndex = br.ReadInt32();
			br.ReadInt32();
			// The stream value is decremented, so a stored 5 becomes ElementId 4.
			ElementId = br.ReadInt32() - 1;
			guid = Utils.ReadStr(br);

			List<CustomPolygon> tmpPolygons = new List<CustomPolygon>();
			List<CustomPolygon[]> polyList = new List<CustomPolygon[]>();

			//Surface
			if (!isWall)
			{
				// A surface is one section; a wall is a count followed by that many sections,
				// flattened into tmpPolygons below.
				tmpPolygons = Utils.ReadSection(br).ToList();
			}
			//Wall
			else
			{
				int surfaceSize = br.ReadInt32();

				for (int j = 0; j < surfaceSize; j++)
				{
					polyList.Add(Utils.ReadSection(br));
				}
			}

			//Boundaries
			bool hasEccentricity = br.ReadBoolean();
			bool hasThicknessVariation = br.ReadBoolean();
			bool hasRibs = br.ReadBoolean();
			bool hasVoids = br.ReadBoolean();
			bool hasCompositeRibs = br.ReadBoolean();

			polyList.ForEach(x => 
			{ 
				foreach(CustomPolygon y in x)
				{
					tmpPolygons.Add(y);
				}
			});
			polygons = tmpPolygons.ToArray();

			// roundings and isHoles run parallel to polygons, and CalculateRealContours returns
			// one curve list per polygon in the same order, so index i matches across all three
			// lists.
			List<List<double>> roundings = new List<List<double>>();
			List<bool> isHoles = new List<bool>();
			foreach (CustomPolygon polygon in polygons)
			{
				roundings.Add(polygon.Roundings);
				isHoles.Add(polygon.IsHole);
			}


			var contourList = CalculateRealContours(polygons, matrix, zCoord);

			for (int i = 0; i < contourList.Count; i++)
			{
				Contours.Add(new Contour(contourList[i], roundings[i], isHoles[i], editingTolerance));
			}

			if (hasEccentricity)
			{
				excData = new TartomanyExcRec();
				excData.LoadFromStream(br);
				// The eccentricity vector is local, so it is moved to global axes before being
				// added to each point.
				Point globalOffset = Utils.LocToGlob(excData.V, matrix);
				foreach (Contour contour in Contours)
				{
					foreach (Tekla.Structures.Model.ContourPoint point in contour.ContourPoints)
					{
						// tmpPoint refers to the same point object, so the offset changes the
						// contour point in place.
						Point tmpPoint = point;
						tmpPoint.X += globalOffset.X;
						tmpPoint.Y += globalOffset.Y;
						tmpPoint.Z += globalOffset.Z;
					}
				}

			}

			// The thickness variation, rib, void and composite rib records are loaded only so the
			// stream moves past them; their data is not kept.
			if (hasThicknessVariation)
			{
				TartomanyVastagsagRec thicknessVariation = new TartomanyVastagsagRec();
				thicknessVariation.LoadFromStream(br);
			}

			if (hasRibs)
			{
				BordasRegioRec ribs = new BordasRegioRec();
				ribs.LoadFromStream(br);
			}

			if (hasVoids)
			{
				UregesRegioRec voids = new UregesRegioRec();
				voids.LoadFromStream(br);
			}

			if (hasCompositeRibs)
			{
				KompozitBordasRegioRec compositeRibs = new KompozitBordasRegioRec();
				compositeRibs.LoadFromStream(br);
			}

			bool isEmbedded = br.ReadBoolean();
			// From file version 6 on, three doubles follow, and when the region is embedded a
			// string is read and dropped; the embedded flag itself is read for every version.
			if (fileVersion >= 6)
			{
				AgyazasX = br.ReadDouble();
				AgyazasY = br.ReadDouble();
				AgyazasZ = br.ReadDouble();

				if (isEmbedded)
				{
					Utils.ReadStr(br);
				}
			}

			// Both wall calculations read Contours[0], so they must run after the contours have
			// been built and offset.
			if(isWall)
			{
				CalculateWallHeight();

				CalculateWallBeamPoints();
			}

			ImportableType = isWall ? Importable.Walls : Importable.SlabsAndPlates;
		}

		/// <summary>
		/// Builds one curve list per polygon: each point gets ZCoord as its local Z, is scaled by
		/// mult, is moved to global axes unless trMatrix is null, and is converted from m to mm. A
		/// mult within 0.01 of zero leaves the coordinates unscaled. Edge types other than lines
		/// and circle arcs are skipped. With OnlyFirst set, only the first polygon's list is
		/// returned.
		/// </summary>
		internal static List<List<ICurve>> CalculateRealContours(CustomPolygon[] polygons, double[,] trMatrix, double ZCoord, bool OnlyFirst = false, double mult = 1)
		{
			bool isLocal = trMatrix == null;
			List<List<ICurve>> result = new List<List<ICurve>>();
			foreach (var poly in polygons)
			{
				List<ICurve> curves = new List<ICurve>();

				foreach (var edge in poly.Edges)
				{
					EdgeType edgeType = edge.Info.EdgeType;

					switch (edgeType)
					{
						case EdgeType.etLine:
							{
								Point line1, line2;
								if (Utils.CloseEnough(mult, 0, 0.01))
								{
									line1 = new Point(edge.X1, edge.Y1, ZCoord);
									line2 = new Point(edge.X2, edge.Y2, ZCoord);
								}
								else
								{
									line1 = new Vector(edge.X1, edge.Y1, ZCoord) * mult;
									line2 = new Vector(edge.X2, edge.Y2, ZCoord) * mult;
								}

								if (!isLocal)
								{
									line1 = Utils.LocToGlob(line1, trMatrix);
									line2 = Utils.LocToGlob(line2, trMatrix);

									// For line edges only, a global Z within 0.01 of zero is
									// snapped to exactly 0.
									if (Math.Abs(line1.Z) < 0.01)
										line1 = new Point(line1.X, line1.Y, 0);

									if (Math.Abs(line2.Z) < 0.01)
										line2 = new Point(line2.X, line2.Y, 0);
								}

								LineSegment segment = new LineSegment(Utils.ConvertMPointToMmPoint(line1), Utils.ConvertMPointToMmPoint(line2));
								curves.Add(segment);
								break;
							}
						case EdgeType.etCircleArc:
							{
								Point arc1, arc2, arcC;

								if (Utils.CloseEnough(mult, 0, 0.01))
								{
									arc1 = new Point(edge.X1, edge.Y1, ZCoord);
									arc2 = new Point(edge.X2, edge.Y2, ZCoord);
									arcC = new Point(edge.Info.CPX, edge.Info.CPY, ZCoord);
								}
								else
								{
									arc1 = new Vector(edge.X1, edge.Y1, ZCoord) * mult;
									arc2 = new Vector(edge.X2, edge.Y2, ZCoord) * mult;
									arcC = new Vector(new Point(edge.Info.CPX, edge.Info.CPY, ZCoord)) * mult;
								}

								if (!isLocal)
								{
									arc1 = Utils.LocToGlob(arc1, trMatrix);
									arc2 = Utils.LocToGlob(arc2, trMatrix);
									arcC = Utils.LocToGlob(arcC, trMatrix);
								}


								// Radius is taken from the start point, and the arc is passed to
								// Arc as start, end and a point on the curve.
								double radius = Distance.PointToPoint(arc1, arcC);
								Point arcV1 = arc1 - arcC;
								Point arcV2 = arc2 - arcC;
								// For start (1,0), end (0,1), centre (0,0) and radius 1, the bisector
								// (1,1) normalised gives the mid-point (0.707,0.707). A half circle
								// has no bisector; its mid-point is a quarter turn from the start
								// about the edge's normal.
								Vector bisector = new Vector(arcV1 + arcV2);
								if (bisector.GetLength() < 1e-5)
								{
									Point normal = new Point(0, 0, edge.Info.NormalZ);
									if (!isLocal)
										normal = Utils.LocToGlob(normal, trMatrix);
									bisector = new Vector(normal).Cross(new Vector(arcV1));
								}
								Point midPoint = (Point)(bisector.GetNormal() * radius) + arcC;

								Arc arc = new Arc(Utils.ConvertMPointToMmPoint(arc1), Utils.ConvertMPointToMmPoint(arc2), Utils.ConvertMPointToMmPoint(midPoint));
								curves.Add(arc);

								break;
							}
						default:
							break;
					}
				}

				result.Add(curves);

				if (OnlyFirst)
					return result;
			}

			return result;
		}

		/// <summary>
		/// The wall axis runs through the first two contour points found at the lowest Z, within
		/// 0.01 of each other; it needs at least two points there.
		/// </summary>
		private void CalculateWallBeamPoints()
		{
			List<Point> lowestPoints = new List<Point>();
			double minZ = double.PositiveInfinity;

			foreach (var item in Contours[0].ContourPoints)
			{
				// A point resets the list only when it lies more than 0.01 below the current
				// minimum; points close to that minimum are added. For Z values 0, 3000, 3000, 0
				// the list ends as the first and last points.
				if (item.Z < minZ - 0.01)
				{
					lowestPoints = new List<Point>() { item };
					minZ = item.Z;
				}
				else if (Utils.CloseEnough(item.Z, minZ))
				{
					lowestPoints.Add(item);
				}
			}

			WallAxis = new LineSegment(lowestPoints[0], lowestPoints[1]);
		}

		private void CalculateWallHeight()
		{
			double top = double.NegativeInfinity;
			double bottom = double.PositiveInfinity;

			// Height is the Z span of the first contour; Z from 0 to 3000 gives 3000.
			double min = Contours[0].ContourPoints.Min(x => x.Z);
			double max = Contours[0].ContourPoints.Max(x => x.Z);

			if (min < bottom)
				bottom = min;
			if (max > top)
				top = max;

			Height = top - bottom;
		}

		/// <summary>
		/// Builds a cutting plate for one hole contour that takes its material, profile and depth
		/// from the parent part. A failed or throwing Insert renames it "INVALID" so
		/// GetHoleContours leaves it out.
		/// </summary>
		private static ContourPlate InsertHole(Contour contour, Part father)
		{
			ContourPlate holePart = new ContourPlate();
			holePart.Material.MaterialString = father.Material.MaterialString;
			if (Utils.ConvertModelObjectToImportableType(father) == Importable.Walls)
			{
				// A wall profile has the form "height*thickness", so "3000*200" gives "PL200".
				holePart.Profile.ProfileString = Utils.FormatRegionProfileString("PL" + father.Profile.ProfileString.Split('*')[1]);

				// The wall's plane setting is mapped onto the plate's depth setting, and the
				// wall's plane offset becomes the depth offset.
				switch (father.Position.Plane)
				{
					case Position.PlaneEnum.MIDDLE:
						holePart.Position.Depth = Position.DepthEnum.MIDDLE;
						break;
					case Position.PlaneEnum.LEFT:
						holePart.Position.Depth = Position.DepthEnum.FRONT;
						break;
					case Position.PlaneEnum.RIGHT:
						holePart.Position.Depth = Position.DepthEnum.BEHIND;
						break;
					default:
						break;
				}

				holePart.Position.DepthOffset = father.Position.PlaneOffset;
			}
			else
			{
				holePart.Position.Depth = father.Position.Depth;
				holePart.Position.DepthOffset = father.Position.DepthOffset;
				holePart.Profile.ProfileString = Utils.FormatRegionProfileString(father.Profile.ProfileString);
			}

			holePart.Name = "AXISVM_HOLE";
			// The operative class lets the plate act as a cut once it is attached to a BooleanPart
			// in InsertCuts.
			holePart.Class = BooleanPart.BooleanOperativeClassName;

			foreach (ContourPoint point in contour.ContourPoints)
			{
				holePart.AddContourPoint(point);
			}

			try
			{
				if (!holePart.Insert())
				{
					holePart.Name = "INVALID";
				}
			}
			catch (Exception)
			{
				holePart.Name = "INVALID";
			}


			return holePart;
		}

		private ContourPlate InsertPlate(List<ContourPoint> partContourPoints, List<MaterialImport> materials, ContourPlate oldPlate = null)
		{
			ContourPlate insertedPart = new ContourPlate();

			// The material name comes from the assigned material when one is set, otherwise from
			// the imported material; with a -1 marker the old plate's material is used instead.
			if (MaterialIndex != -1)
			{
				if (materials.Find(x => x.MaterialIndex == MaterialIndex).AssignedMaterial != null)
				{
					insertedPart.Material.MaterialString = materials.Find(x => x.MaterialIndex == MaterialIndex).AssignedMaterial.MaterialName;
				}
				else
				{
					insertedPart.Material.MaterialString = materials.Find(x => x.MaterialIndex == MaterialIndex).Name;
				}
			}
			else if(oldPlate != null)
			{
				insertedPart.Material.MaterialString = oldPlate.Material.MaterialString;
			}

			if (Thickness != -1)
			{
				insertedPart.Profile.ProfileString = Utils.FormatRegionProfileString("PL" + Thickness.ToString());
			}
			else if(oldPlate != null)
			{
				insertedPart.Profile.ProfileString = Utils.FormatRegionProfileString(oldPlate.Profile.ProfileString);
			}

			insertedPart.Class = "3";

			// When no material matches the index, the null-conditional yields null, which is not
			// concrete, so the name becomes "PLATE".
			insertedPart.Name = materials.Find(x => x.MaterialIndex == MaterialIndex)?.MaterialTypeImport == AxisMaterialType.MATERIAL_CONCRETE ? "SLAB" : "PLATE";

			insertedPart.Position.Depth = Position.DepthEnum.MIDDLE;


			//Contour insertion
			foreach (ContourPoint point in partContourPoints)
			{
				insertedPart.AddContourPoint(point);
			}



			insertedPart.Insert();

			// The result of Insert is not checked; InsertedId is taken from the part either way.
			InsertedId = insertedPart.Identifier;

			return insertedPart;
		}

		/// <summary>
		/// Walls are made as panel beams along the bottom axis, with a "height*thickness" profile.
		/// As for plates, a value of -1 for material or thickness keeps the old wall's value.
		/// </summary>
		private Beam InsertWall(List<MaterialImport> materials, Beam oldWall = null)
		{
			Beam insertedWall = new Beam(Beam.BeamTypeEnum.PANEL)
			{
				StartPoint = WallAxis.StartPoint,
				EndPoint = WallAxis.EndPoint
			};

			// With a -1 material marker and no old wall, the lookup below runs with index -1.
			if (MaterialIndex == -1 && oldWall != null)
			{
				insertedWall.Material.MaterialString = oldWall.Material.MaterialString;
			}
			else if (materials.Find(x => x.MaterialIndex == MaterialIndex).AssignedMaterial != null)
			{
				insertedWall.Material.MaterialString = materials.Find(x => x.MaterialIndex == MaterialIndex).AssignedMaterial.MaterialName;
			}
			else
			{
				insertedWall.Material.MaterialString = materials.Find(x => x.MaterialIndex == MaterialIndex).Name;
			}

			// A rejected thickness takes the part after '*' of the old profile. Height 3000 and
			// Thickness 200 give "3000*200".
			string thickness = Thickness == -1 && oldWall != null ? oldWall.Profile.ProfileString.Split('*')[1] : Thickness.ToString();
			insertedWall.Profile.ProfileString = Utils.FormatRegionProfileString(Height.ToString() + "*" + thickness);

			insertedWall.Position.Depth = Position.DepthEnum.FRONT;
			insertedWall.Position.Plane = Position.PlaneEnum.MIDDLE;
			insertedWall.Position.Rotation = Position.RotationEnum.TOP;

			insertedWall.Class = "11";

			insertedWall.Name = "PANEL";

			insertedWall.Insert();

			InsertedId = insertedWall.Identifier;

			return insertedWall;
		}

		/// <summary>
		/// Each hole becomes the operative part of a cut on insertedPart and is deleted afterwards.
		/// An exception is caught per hole, so one failed cut does not stop the rest.
		/// </summary>
		private static void InsertCuts(List<ContourPlate> holeParts, Part insertedPart)
		{
			foreach (ContourPlate hole in holeParts)
			{
				try
				{
					BooleanPart cutPart = new BooleanPart();
					cutPart.Father = insertedPart;
					cutPart.SetOperativePart(hole);
					cutPart.Insert();

					hole.Delete();
				}
				catch (Exception)
				{

				}
			}
		}

		/// <summary>
		/// Points of every non-hole contour are joined into one list, so several outer contours end
		/// up in a single contour plate.
		/// </summary>
		internal List<ContourPoint> GetPartContourPoints()
		{
			List<ContourPoint> contourPoints = new List<ContourPoint>();
			foreach (Contour partContour in Contours.Where(x => !x.IsHole))
			{
				foreach (ContourPoint point in partContour.ContourPoints)
				{
					contourPoints.Add(point);
				}
			}

			return new List<ContourPoint>(contourPoints);
		}

		private List<ContourPlate> GetHoleContours(Part insertedPart)
		{
			List<ContourPlate> holeParts = new List<ContourPlate>();

			foreach (Contour holeContour in Contours.Where(x => x.IsHole))
			{
				ContourPlate holePart = InsertHole(holeContour, insertedPart);

				if (holePart.Name != "INVALID")
					holeParts.Add(holePart);
			}

			return new List<ContourPlate>(holeParts);
		}

		/// <summary>
		/// Order matters: the part must exist before holes can copy its settings and be cut from
		/// it, and reinforcements are inserted last against the finished part.
		/// </summary>
		internal override void Insert(List<MaterialImport> materials, List<ProfileImport> profiles, Part oldPart = null, List<ChangeType> rejectedChanges = null)
		{
			// Rejected changes are applied before insertion, so the -1 markers steer InsertPlate
			// and InsertWall toward the old part's values.
			if (rejectedChanges == null) rejectedChanges = new List<ChangeType>();

			foreach (ChangeType change in rejectedChanges)
			{
				switch (change)
				{
					case ChangeType.Thickness:
						Thickness = -1;
						break;
					case ChangeType.Material:
						MaterialIndex = -1;
						break;
				}
			}


			List<ContourPoint> partContourPoints = GetPartContourPoints();

			Part insertedPart;
			if (isWall)
			{
				insertedPart = InsertWall(materials, oldPart as Beam);
			}
			else
			{
				insertedPart = InsertPlate(partContourPoints, materials, oldPart as ContourPlate);
			}


			List<ContourPlate> holeParts = GetHoleContours(insertedPart);

			InsertCuts(holeParts, insertedPart);

			if (Reinforcements.Count != 0)
			{
				foreach (UsefulReinforcementImport usefulReinforcement in Reinforcements)
				{
					usefulReinforcement.Insert(insertedPart, this);
				}
			}
		}

		/// <summary>
		/// Prefers the assigned material's name and falls back to the imported material's name.
		/// </summary>
		internal override string GetMaterialString(List<MaterialImport> materials)
		{

			if (materials.Find(x => x.MaterialIndex == MaterialIndex).AssignedMaterial != null)
			{
				return materials.Find(x => x.MaterialIndex == MaterialIndex).AssignedMaterial.MaterialName;
			}
			else
			{
				return materials.Find(x => x.MaterialIndex == MaterialIndex).Name;
			}
		}
	}
}

/*
 * Reads reinforcement data for one element from a binary stream. ReinforcementImportFull reads a
 * size-prefixed block holding the element index and type and a top reinforcement, plus a bottom
 * reinforcement when bytes remain inside the block. Each ReinforcementImport reads the region or
 * wall contours, then its representations, and finally its rebars. ReadDataAndCreate picks a
 * stirrup or a hairpin from a flag, and both turn their control points into contour points with
 * optional rounding chamfers.
 */
using System.Collections.Generic;
using System.IO;
using Tekla.Structures.Model;
using Tekla.Structures.Geometry3d;
using System.Linq;
using ContourPoint = Tekla.Structures.Model.ContourPoint;
using System;
using Point = Tekla.Structures.Geometry3d.Point;

namespace TeklaApiDLL
{
	internal class ReinforcementImportFull
	{
		private int streamVersion;

		private long readStartPosition;

		private long outerStreamSize;

		public int ElemIndex
		{
			get;
			private set;
		}

		public ElementType ElemType
		{
			get;
			private set;
		}

		public ReinforcementImport TopReinforcement
		{
			get;
			private set;
		}

		public ReinforcementImport BottomReinforcement
		{
			get;
			private set;
		}

		internal void ReadData(BinaryReader br)
		{
			readStartPosition = br.BaseStream.Position;
			// The size is counted from the start of the size field. With a start of 100 and a size
			// of 500, a bottom reinforcement is read only if the top one ends before position 600.
			outerStreamSize = br.ReadInt64();
			streamVersion = br.ReadInt32();
			// The stored index is decremented, so a stored 1 becomes 0.
			ElemIndex = br.ReadInt32() - 1;
			ElemType = (ElementType)br.ReadByte();
			TopReinforcement = new ReinforcementImport(ElemType);
			TopReinforcement.ReadData(br);
			if (br.BaseStream.Position < readStartPosition + outerStreamSize)
			{
				BottomReinforcement = new ReinforcementImport(ElemType);
				BottomReinforcement.ReadData(br);
			}
		}
	}
	internal class ReinforcementImport
	{
		private static Random random = new Random();

		private bool isBottomReinforcement;

		private ElementType elemType;

		public List<ReinforcementRepImport> Representations { get; private set; } = new List<ReinforcementRepImport>();


		public List<RebarImport> Rebars { get; private set; } = new List<RebarImport>();


		private List<List<Point>> contours = new List<List<Point>>();

		public ReinforcementImport(ElementType elemType)
		{
			this.elemType = elemType;
		}

		internal void ReadData(BinaryReader br)
		{
			// The leading Int64 and, for each contour, the Int32, byte and double before the point
			// count are read and dropped so the following fields line up.
			br.ReadInt64();
			isBottomReinforcement = br.ReadBoolean();
			// Contours are present only for region and wall elements; other element types go
			// straight to the representation count.
			if (elemType == ElementType.Region || elemType == ElementType.Wall)
			{
				int contourCount = br.ReadInt32();
				for (int i = 0; i < contourCount; i++)
				{
					List<Point> contourPoints = new List<Point>();
					br.ReadInt32();
					br.ReadByte();
					br.ReadDouble();
					int pointCount = br.ReadInt32();
					for (int j = 0; j < pointCount; j++)
					{
						contourPoints.Add(Utils.ReadPoint(br));
					}
					contours.Add(contourPoints);
				}
			}
			int representationCount = br.ReadInt32();
			for (int k = 0; k < representationCount; k++)
			{
				ReinforcementRepImport representation = ReinforcementRepImport.ReadDataAndCreate(br);
				Representations.Add(representation);
			}
			int rebarCount = br.ReadInt32();
			for (int l = 0; l < rebarCount; l++)
			{
				// Each rebar gets this reinforcement as its owner before it reads its own data.
				RebarImport rebarImport = new RebarImport(this);
				rebarImport.ReadData(br);
				Rebars.Add(rebarImport);
			}
		}

		internal void AddRepresentation(ReinforcementRepImport representation)
		{
			Representations.Add(representation);
		}

		internal int GetRepresentationsCount()
		{
			return Representations.Count;
		}

		/// <summary>
		/// Draws from 0 to int.MaxValue - 1 until no existing representation has that id, so a
		/// returned id is unique within Representations.
		/// </summary>
		internal int GetRandomId()
		{
			int id;
			do
			{
				id = random.Next(int.MaxValue);
			} while (Representations.Any(x => x.Id == id));

			return id;
		}
	}
	internal abstract class ReinforcementRepImport
	{
		public int Id;
		public double Diameter;

		protected double length;

		public List<ContourPoint> ContourPoints { get; private set; } = new List<ContourPoint>();

		internal ReinforcementRepImport(int id, double diameter, double length)
		{
			Id = id;
			Diameter = diameter;
			this.length = length;
		}

		/// <summary>
		/// Reads id, diameter and length, with the last two converted from m to mm, then a flag:
		/// true builds a stirrup, false builds a hairpin, and each reads its own remaining fields.
		/// </summary>
		internal static ReinforcementRepImport ReadDataAndCreate(BinaryReader br)
		{
			int id = br.ReadInt32();
			double diameter = Utils.ConvertMToMm(br.ReadDouble());
			double length = Utils.ConvertMToMm(br.ReadDouble());

			if (br.ReadBoolean())
			{
				StirrupImport stirrup = new StirrupImport(id, diameter, length);
				stirrup.ReadData(br);

				return stirrup;
			}
			else
			{
				HairpinImport hairpin = new HairpinImport(id, diameter, length);
				hairpin.ReadData(br);

				return hairpin;
			}
		}
	}

	internal class StirrupImport : ReinforcementRepImport
	{
		public List<Point> Points { get; private set; } = new List<Point>();

		public double RoundingRadius;

		public double StirrupDiameter;
		private double stirrupLength;
		private double legLength;

		internal StirrupImport(int id, double diameter, double length) : base (id, diameter, length) { }

		internal void ReadData(BinaryReader br)
		{
			int pointCount = br.ReadInt32();
			for (int i = 0; i < pointCount; i++)
			{
				Points.Add(Utils.ReadPoint(br));
			}

			int controlPointCount = br.ReadInt32();
			for (int i = 0; i < controlPointCount; i++)
			{
				Tekla.Structures.Geometry3d.Point controlPoint = Utils.ReadPoint(br);
				double radius = br.ReadDouble();
				// A radius within 0.01 of zero gets a default chamfer; any other radius becomes a
				// rounding chamfer of that radius.
				if (Utils.CloseEnough(radius, 0, 0.01))
				{
					ContourPoints.Add(new ContourPoint(new Tekla.Structures.Geometry3d.Point(controlPoint), new Chamfer()));

				}
				else
				{
					ContourPoints.Add(new ContourPoint(new Tekla.Structures.Geometry3d.Point(controlPoint), new Chamfer(radius, 0, Chamfer.ChamferTypeEnum.CHAMFER_ROUNDING)));
				}
			}

			Utils.ReadPoint(br);

			// The stirrup length, stirrup diameter and leg length are converted from m to mm;
			// RoundingRadius is stored as read.
			stirrupLength = Utils.ConvertMToMm(br.ReadDouble());
			StirrupDiameter = Utils.ConvertMToMm(br.ReadDouble());
			RoundingRadius = br.ReadDouble();
			legLength = Utils.ConvertMToMm(br.ReadDouble());

			bool hasTopPos = br.ReadBoolean();

			// Without control points, the contour is built from Points: the end points get a
			// default chamfer and each inner point is rounded by RoundingRadius. Four points give
			// two plain ends and two rounded corners.
			if (ContourPoints.Count == 0)
			{
				for (int i = 0; i < Points.Count; i++)
				{
					if (i == 0 || i == Points.Count - 1)
					{
						ContourPoints.Add(new ContourPoint(new Tekla.Structures.Geometry3d.Point(Points[i]), new Chamfer()));
					}
					else
					{
						ContourPoints.Add(new ContourPoint(new Tekla.Structures.Geometry3d.Point(Points[i]), new Chamfer(RoundingRadius, 0, Chamfer.ChamferTypeEnum.CHAMFER_ROUNDING)));
					}
				}
			}
		}
	}

	internal class HairpinImport : ReinforcementRepImport
	{
		public List<ICurve> Curves { get; private set; } = new List<ICurve>();

		internal HairpinImport(int id, double diameter, double length) : base(id, diameter, length) { }

		internal void ReadData(BinaryReader br)
		{
			int curveCount = br.ReadInt32();
			for (int i = 0; i < curveCount; i++)
			{
				try
				{
					// A guideline that throws ArgumentException is left out of Curves and the loop
					// moves on to the next one.
					ICurve guideline = Utils.ReadGuideline(br);
					Curves.Add(guideline);
				}
				catch (ArgumentException) { }
			}

			int controlPointCount = br.ReadInt32();
			for (int i = 0; i < controlPointCount; i++)
			{
				Point controlPoint = Utils.ReadPoint(br);
				double radius = br.ReadDouble();
				// Control points are handled as for stirrups: a near-zero radius gives a default
				// chamfer, any other radius gives a rounding chamfer.
				if (Utils.CloseEnough(radius, 0, 0.01))
				{
					ContourPoints.Add(new ContourPoint(new Point(controlPoint), new Chamfer()));
				}
				else
				{
					ContourPoints.Add(new ContourPoint(new Point(controlPoint), new Chamfer(radius, 0, Chamfer.ChamferTypeEnum.CHAMFER_ROUNDING)));
				}
			}
		}
	}
}

/*
 * Reads rebar records from a binary stream and turns filtered bar point lists into Tekla
 * reinforcement. RebarImport.ReadData parses one record in a fixed field order. For each surface
 * entry it either reads inline stirrup data or takes an existing id, and it registers inline
 * stirrups with its ReinforcementImport. UsefulReinforcementImport collects bar polylines for one
 * element with duplicates removed. Its Insert creates a single rebar when one polyline is held or
 * a rebar group when several are. The tapered subclass supplies its own polygon lists and keeps
 * its diameter as given.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;

namespace TeklaApiDLL
{
    internal class RebarImport
    {
        /// <summary>
        /// RepresentationIds and OperatorVectors are filled in step by ReadData, so index i of each
        /// list belongs to the same surface entry.
        /// </summary>
        public List<int> RepresentationIds { get; private set; } = new List<int>();
        public List<Vector> OperatorVectors { get; private set; } = new List<Vector>();
        public string MaterialQuality { get; private set; }
        public double Diameter;
        public int ContourId { get; private set; }
        public bool IsXDirection;

        private int id;
        private double crossSectionArea, length;
        private RebarRole rebarRole;
        private RebarSurface rebarSurface;
        private double position;
        private RebarType rebarType;
        private ReinforcementImport reinforcementImport;
        private Random r = new Random();

        internal RebarImport(ReinforcementImport reinforcementImport)
        {
            this.reinforcementImport = reinforcementImport;
        }

        /// <summary>
        /// The reads follow the stream layout exactly, so reordering or dropping any read shifts
        /// every later value. This includes fields not used afterwards, such as crossSectionArea.
        /// Diameter and length must be read before the surface loop because each inline stirrup is
        /// built from them.
        /// </summary>
        internal void ReadData(BinaryReader br)
        {
            id = br.ReadInt32();
            MaterialQuality = Utils.ReadStr(br);
            ContourId = br.ReadInt32();
            Diameter = Utils.ConvertMToMm(br.ReadDouble());
            crossSectionArea = Utils.ConvertMToMm(br.ReadDouble());
            length = Utils.ConvertMToMm(br.ReadDouble());
            rebarRole = (RebarRole)br.ReadByte();
            rebarSurface = (RebarSurface)br.ReadByte();
            IsXDirection = br.ReadBoolean();
            position = Utils.ConvertMToMm(br.ReadDouble());
            rebarType = (RebarType)br.ReadByte();

            // A count of zero leaves both lists empty; each iteration adds exactly one id and one
            // vector.
            int surfaceCount = br.ReadInt32();
            for (int i = 0; i < surfaceCount; i++)
            {
                bool isRep = br.ReadBoolean();
                // An inline entry gets a fresh id from the owning ReinforcementImport, and its
                // stirrup data is read from the same reader here, so that data sits between the
                // flag and the operator point. Other entries carry only the id of an existing
                // representation.
                if (isRep)
                {
                    int repId = reinforcementImport.GetRandomId();
                    RepresentationIds.Add(repId);

                    StirrupImport stirrupImport = new StirrupImport(repId, Diameter, length);
                    stirrupImport.ReadData(br);
                    reinforcementImport.AddRepresentation(stirrupImport);
                }
                else
                {
                    int stirrupId = br.ReadInt32();
                    RepresentationIds.Add(stirrupId);
                }

                // The operator point follows every entry, whichever branch ran.
                Point operatorPoint = Utils.ReadPoint(br);
                OperatorVectors.Add(new Vector(operatorPoint));
            }
        }
    }

    internal class UsefulReinforcementImport
    {
        public int RepresentationId { get; private set; }
        public int ElemIndex { get; private set; }
        public ElementType ElemType { get; private set; }
        /// <summary>
        /// Each entry is one bar polyline after filtering by CalculateUsefulRebarPosition; the
        /// number of entries decides in Insert between a single bar and a group.
        /// </summary>
        public List<List<ContourPoint>> RebarPositions { get; private set; } = new List<List<ContourPoint>>();
        public int NominalDiameter { get; protected set; }
        public int ActualDiameter { get; private set; }
        public int AlternativeActualDiameter { get; private set; }
        public Vector DirectionVector { get; private set; }
        public GeometricPlane DirectionPlane { get; private set; }
        public bool IsTopReinforcement { get; private set; }
        public string MaterialGrade { get; private set; } = "Undefined";

        internal UsefulReinforcementImport(int elemIndex, ElementType elemType, double actualDiameter, double alternativeActualDiameter, int repId, bool isTopRebar)
        {
            this.ElemIndex = elemIndex;
            this.ElemType = elemType;
            RepresentationId = repId;
            this.IsTopReinforcement = isTopRebar;

            // SetDiameter rounds with Convert.ToInt32, which rounds halves to even, and derives
            // NominalDiameter from the rounded value: 16.4 gives ActualDiameter 16 and
            // NominalDiameter 14.
            SetDiameter(actualDiameter);
            AlternativeActualDiameter = Convert.ToInt32(alternativeActualDiameter);
        }

        /// <summary>
        /// Keeps the first and last points and any interior point whose Chamfer.X is not within
        /// 0.01 of zero. With chamfers 0, 0.05, 0, 0 on four points, points 0, 1 and 3 remain. A
        /// one-point list is returned unchanged and an empty list stays empty.
        /// </summary>
        private List<ContourPoint> CalculateUsefulRebarPosition(List<ContourPoint> rebarPosition)
        {
            List<ContourPoint> usefulRebarPosition = new List<ContourPoint>();
            for (int i = 0; i < rebarPosition.Count; i++)
            {
                if (i == 0 || i == rebarPosition.Count - 1 || !Utils.CloseEnough(rebarPosition[i].Chamfer.X, 0.0, 0.01))
                {
                    usefulRebarPosition.Add(rebarPosition[i]);
                }
            }
            return usefulRebarPosition;
        }

        internal void SetMaterialGrade(string materialQuality)
        {
            MaterialGrade = materialQuality;
        }

        internal void AddRebarPosition(List<ContourPoint> rebarPosition)
        {
            List<ContourPoint> cleanRebarPosition = CalculateUsefulRebarPosition(rebarPosition);
            // A polyline is dropped when Utils.CloseEnough with tolerance 0.01 matches it to any
            // stored one, so repeated positions add no extra bars.
            if (!RebarPositions.Any(x => Utils.CloseEnough(x, cleanRebarPosition, 0.01)))
            {
                RebarPositions.Add(cleanRebarPosition);
            }
        }

        /// <summary>
        /// Keeps the first index + 1 positions: index 0 leaves one, -1 clears the list, and an
        /// index at or past the last entry changes nothing.
        /// </summary>
        internal void RemoveRebarPositionsAfterIndex(int index)
        {
            while (RebarPositions.Count > index + 1)
            {
                RebarPositions.RemoveAt(index + 1);
            }
        }

        internal void SetDiameter(double actualDiameter)
        {
            ActualDiameter = Convert.ToInt32(actualDiameter);
            NominalDiameter = DiameterFromActualToNominal(Convert.ToInt32(actualDiameter));
        }

        internal void SetXDirection(Vector direction)
        {
            DirectionVector = direction;
        }

        internal void SetXDirection(GeometricPlane direction)
        {
            DirectionPlane = direction;
        }

        /// <summary>
        /// The number of stored positions goes into Spacings under the exact-number spacing type.
        /// Tapered groups add one polygon per contour list. Other groups use only the first
        /// position as the shape and span from the first point of the first position to the first
        /// point of the last one. For linear elements the start eccentricity is applied to the
        /// polygon points only, not to StartPoint and EndPoint.
        /// </summary>
        private void InsertRebarGroup(Part father, ElementImport elem)
        {
            double spacing = RebarPositions.Count;
            RebarGroup group = new RebarGroup();

            double radius = CalculateRadius(father);

            if (this is UsefulTaperedRebarGroupImport tapered)
            {
                foreach (List<ContourPoint> contourPoints in tapered.ContourPointsList)
                {
                    List<ContourPoint> currentContourPoints = contourPoints;
                    if (elem is LinearElementImport linearElem)
                    {
                        currentContourPoints = linearElem.ApplyExcToLinear(currentContourPoints, linearElem.StartExc);
                    }

                    group.Polygons.Add(CreatePolygon(currentContourPoints));
                }
            }
            else
            {
                List<ContourPoint> firstContourPoints = RebarPositions[0];
                if (elem is LinearElementImport linearElem)
                {
                    firstContourPoints = linearElem.ApplyExcToLinear(firstContourPoints, linearElem.StartExc);
                }

                group.Polygons.Add(CreatePolygon(firstContourPoints));
                group.StartPoint = RebarPositions.First()[0];
                group.EndPoint = RebarPositions.Last()[0];
                
            }

            // The radius is added even when it is zero, unlike in InsertSingleRebar.
            group.RadiusValues.Add(radius);
            group.SpacingType = BaseRebarGroup.RebarGroupSpacingTypeEnum.SPACING_TYPE_EXACT_NUMBER;
            group.Spacings.Add(spacing);
            group.Father = father;
            group.Name = "RebarGroup";
            if (father is Beam || father is PolyBeam)
            {
                group.Class = 4;
            }
            else
            {
                group.Class = 2;
            }
            group.Size = NominalDiameter.ToString();
            group.Grade = MaterialGrade;
            group.Insert();
        }

        private void HandleExc()
        {

        }

        /// <summary>
        /// Builds the bar from RebarPositions[0] without any eccentricity; Insert calls it only
        /// when exactly one position is held.
        /// </summary>
        private void InsertSingleRebar(Part father)
        {
            SingleRebar single = new SingleRebar();

            single.Father = father;
            single.Size = NominalDiameter.ToString();
            single.Grade = MaterialGrade;
            single.Name = "Longitudinal";

            if (father is Beam || father is PolyBeam)
            {
                single.Class = 4;
            }
            else
            {
                single.Class = 2;
            }

            double radius = CalculateRadius(father);
            // A radius within 0.01 of zero leaves RadiusValues empty.
            if (!Utils.CloseEnough(radius, 0.0, 0.01))
            {
                single.RadiusValues.Add(radius);
            }

            single.Polygon = CreatePolygon(RebarPositions[0]);
            single.Insert();
        }

        /// <summary>
        /// Fathers whose profile item type is PROFILE_D get a fixed 60. Otherwise the radius comes
        /// from the first point of the first position with a nonzero Chamfer.X: its converted value
        /// minus half of ActualDiameter. The halving uses integer division, so a converted 50 with
        /// diameter 17 gives 50 - 8 = 42. With no such point the result is 0. RebarPositions must
        /// hold at least one entry.
        /// </summary>
        private double CalculateRadius(Part father)
        {
            if (Utils.GetProfile(father.Profile.ProfileString).ProfileItemType == Tekla.Structures.Catalogs.ProfileItem.ProfileItemTypeEnum.PROFILE_D)
            {
                return 60;
            }

            ContourPoint filteredContourPoint = RebarPositions[0].Where(x => !Utils.CloseEnough(x.Chamfer.X, 0.0, 0.01)).FirstOrDefault();

            double radius = 0;
            if (filteredContourPoint != null)
            {
                radius = (Utils.ConvertMToMm(filteredContourPoint.Chamfer.X) - ActualDiameter / 2);
            }
            return radius;
        }

        /// <summary>
        /// With no positions nothing is inserted.
        /// </summary>
        internal void Insert(Part father, ElementImport elem)
        {
            if (RebarPositions.Count > 1)
            {
                InsertRebarGroup(father, elem);
            }
            else if (RebarPositions.Count == 1)
            {
                InsertSingleRebar(father);
            }
        }

        private Polygon CreatePolygon(List<ContourPoint> contourPoints)
        {
            // ContourPoint derives from Point, so the list converts directly and the Point
            // overload adds the points to the polygon in order.
            List<Point> points = new List<Point>(contourPoints);
            return CreatePolygon(points);
        }

        private Polygon CreatePolygon(List<Point> points)
        {
            Polygon polygon = new Polygon();
            foreach (Point point in points)
            {
                polygon.Points.Add(point);
            }
            return polygon;
        }

        private int DiameterFromNominalToActual(int diameter)
        {
            switch (diameter)
            {
                case 0:
                    return 0;
                case 6:
                    return 8;
                case 8:
                    return 10;
                case 10:
                    return 12;
                case 12:
                    return 14;
                case 14:
                    return 16;
                case 16:
                    return 20;
                case 18:
                    return 21;
                case 20:
                    return 24;
                case 25:
                    return 29;
                case 32:
                    return 38;
                case 40:
                    return 46;
                default:
                    return 16;
            }
        }

        /// <summary>
        /// Maps a rounded diameter through a fixed table; 0 stays 0, and values not listed, such as
        /// 18, fall back to 14.
        /// </summary>
        private int DiameterFromActualToNominal(int diameter)
        {
            switch (diameter)
            {
                case 0:
                    return 0;
                case 6:
                    return 4;
                case 8:
                    return 6;
                case 10:
                    return 8;
                case 12:
                    return 10;
                case 14:
                    return 12;
                case 16:
                    return 14;
                case 17:
                    return 15;
                case 19:
                    return 16;
                case 20:
                    return 17;
                case 25:
                    return 22;
                case 32:
                    return 28;
                case 39:
                    return 34;
                case 41:
                    return 36;
                default:
                    return 14;
            }
        }
    }

    internal class UsefulTaperedRebarGroupImport : UsefulReinforcementImport
    {
        /// <summary>
        /// Each list becomes one polygon of the group in InsertRebarGroup, which Insert only
        /// reaches when RebarPositions holds more than one entry.
        /// </summary>
        public List<List<ContourPoint>> ContourPointsList { get; private set; }

        /// <summary>
        /// The one diameter is passed as both actual and alternative diameter; it is already
        /// nominal, so it is kept as the nominal diameter and not mapped again.
        /// </summary>
        public UsefulTaperedRebarGroupImport(int elemIndex, ElementType elemType, double nominalDiameter, int repId, List<List<ContourPoint>> contourPointsList, bool isTopRebar) : base(elemIndex, elemType, nominalDiameter, nominalDiameter, repId, isTopRebar)
        {
            // The base constructor has already set NominalDiameter through the table, for example
            // turning 16 into 14; this line restores 16, while ActualDiameter keeps the rounded
            // input.
            NominalDiameter = Convert.ToInt32(nominalDiameter);
            ContourPointsList = contourPointsList;
        }
    }
}

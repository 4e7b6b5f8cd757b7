/*
 * Reads one straight or arc-shaped member from a binary import stream and places it in the Tekla
 * model as a Beam or PolyBeam. ReadData fills in the geometry, the profile and material indices,
 * the releases and the StartExc offset, and then shifts the curve by that offset through TrMatrix.
 * ChangeIfTapered can point ProfileIndex at a combined tapered profile in the shared profile list.
 * Insert clears rejected profile or material choices and picks the straight or the curved path.
 * For straight members it also reverses or mirrors the ends and adds the profile offset and
 * rotation, then attaches reinforcements to the created part.
 */
using System.IO;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Tekla.Structures.Catalogs;
using System.Collections.Generic;
using System.Linq;
using Point = Tekla.Structures.Geometry3d.Point;
using Vector = Tekla.Structures.Geometry3d.Vector;

namespace TeklaApiDLL
{
    //Tartalmazza a linearis reszek szurese altal letrejovo tarolo strukturahoz
    //Hoz tartozo metodusokat

    internal class LinearElementImport : ElementImport
    {
        public string Guid { get; set; }
        /// <summary>
        /// Indices into the profiles list that is passed to ReadData and Insert. A value of -1
        /// means the imported profile was rejected, so the old part's profile is used instead.
        /// </summary>
        public int ProfileIndex { get; set; }
        public int EndProfileIndex { get; set; }
        /// <summary>
        /// Either a LineSegment or an Arc. For arcs, the geometry that is actually inserted comes
        /// from contourPoints and not from this curve.
        /// </summary>
        public ICurve Curve { get; set; }

        /// <summary>
        /// Local frame used by every GlobToLoc and LocToGlob offset. Row 0 is read as the member's
        /// X direction and row 2 as the vector for rotation angles. FixCurveEndPoints replaces it
        /// with a mirrored copy when the ends are swapped.
        /// </summary>
        public double[,] TrMatrix;
        public bool IsColumn;
        /// <summary>
        /// Set only by FixCurveEndPoints, when a column whose profile type is not Z, CW or L runs
        /// downwards. It flips the choice of offset direction and adjusts the rotation.
        /// </summary>
        public bool IsIncorrectColumn;

        /// <summary>
        /// Filled only for arcs, with one point per chamfer record carrying its rounding chamfer.
        /// Straight members leave it empty.
        /// </summary>
        private List<ContourPoint> contourPoints = new List<ContourPoint>();
        /// <summary>
        /// A value of 2 reverses the member ends while ReadData is running.
        /// </summary>
        private byte locX;
        private bool isTapered;
        /// <summary>
        /// Offset read from the stream and added, in local coordinates, to every curve point at the
        /// end of ReadData.
        /// </summary>
        public Point StartExc { get; private set; }

        /// <summary>
        /// Tolerance for treating chamfer radii as zero and arc ends as coincident. The constructor
        /// always replaces the 0.01 default.
        /// </summary>
        private double editingTolerance = 0.01;

        /// <summary>
        /// End releases, read only from file version 6 on. For older files they keep their freshly
        /// constructed CsukloRec values.
        /// </summary>
        public CsukloRec StartRelease = new CsukloRec();
        public CsukloRec EndRelease = new CsukloRec();

        internal LinearElementImport(double editingTolerance)
        {
            this.editingTolerance = editingTolerance;
        }

        /// <summary>
        /// Reads fields in the exact order they appear in the stream, including values that are
        /// then discarded, so moving or dropping any read shifts every later field. Versions below
        /// 5 carry no element id. Versions below 6 carry no end-change flags, no releases and no
        /// optional three doubles. The profiles list must already contain ProfileIndex and
        /// EndProfileIndex.
        /// </summary>
        internal void ReadData(BinaryReader br, List<Point> vertices,
            List<ProfileImport> profiles, int fileVersion)
        {
            if (fileVersion >= 5)
            {
                // Stored ids are one-based, so a stored 1 becomes ElementId 0.
                ElementId = br.ReadInt32() - 1;
            }

            IsColumn = br.ReadBoolean();
            br.ReadInt32(); //concrete
            TrMatrix = Utils.ReadMatrix(br);
            Guid = Utils.ReadStr(br);
            Curve = Utils.ReadCurve(br, vertices);
            // The chamfer count also sizes the radius list that follows the skipped type count, so
            // both loops run countChamfers times.
            int countChamfers = br.ReadInt32();
            List<Point> chamferPoints = new List<Point>();

            for (int i = 0; i < countChamfers; i++)
            {
                chamferPoints.Add(Utils.ReadPoint(br));
            }

            br.ReadInt32();  //chamfer types count

            List<double> chamferValues = new List<double>();

            for (int i = 0; i < countChamfers; i++)
            {
                // Radii are stored in metres: a stored 0.5 gives 500 mm, and any nonzero radius is
                // then lowered by 0.1 to 499.9. Radii within editingTolerance of 0 stay unchanged.
                double radius = Utils.ConvertMToMm(br.ReadDouble());

                if (!Utils.CloseEnough(radius, 0, editingTolerance))
                {
                    radius -= 0.1;
                }

                chamferValues.Add(radius);
            }

            // Contour points are built only for arcs; for a straight member the chamfer data is
            // read and dropped. A near-zero radius gets a default Chamfer, and any other radius
            // gets a rounding chamfer with the radius as its X.
            for (int i = 0; i < countChamfers; i++)
            {
                if (Curve is Arc)
                {
                    if (Utils.CloseEnough(chamferValues[i], 0, editingTolerance))
                    {
                        contourPoints.Add(new ContourPoint(new Point(chamferPoints[i]),
                            new Chamfer()));
                    }
                    else
                    {
                        contourPoints.Add(new ContourPoint(new Point(chamferPoints[i]),
                            new Chamfer(chamferValues[i], 0, Chamfer.ChamferTypeEnum.CHAMFER_ROUNDING)));
                    }
                }
            }

            ProfileIndex = br.ReadInt32();
            EndProfileIndex = br.ReadInt32();
            MaterialIndex = br.ReadInt32();
            locX = br.ReadByte();
            // This runs after the curve and the contour points exist, because reversing swaps the
            // line ends or reorders the contour points.
            if (locX == 2) ChangeStartAndEnd();
            isTapered = ProfileIndex != EndProfileIndex &&
                        profiles[ProfileIndex].CanBeTapered() && profiles[EndProfileIndex].CanBeTapered();
            
            br.ReadInt32(); //boreness?
            br.ReadInt32(); //hole count
            br.ReadBoolean(); //teljesen nem tul fontos, kikapcsolt lyukak
            bool endsChanged = false;
            RudExcType[] rudExcType = new RudExcType[2];

            // From version 6 on, two flags decide how many type bytes follow. There is one byte
            // when changed is set or when neither flag is set, and two bytes when only endsChanged
            // is set. Only the two-byte case is stored in rudExcType.
            if (fileVersion >= 6)
            {
                bool changed = br.ReadBoolean();
                endsChanged = br.ReadBoolean();

                if (changed)
                {
                    br.ReadByte(); // start rud exc type csomagolt enum
                }
                else
                    if (endsChanged)
                {
                    //mindkettot olvasni
                    rudExcType[0] = (RudExcType)br.ReadByte();
                    rudExcType[1] = (RudExcType)br.ReadByte();
                }
                else
                {
                    br.ReadByte(); //start rud exc type
                }
            }
            else
            {
                br.ReadByte(); //start rud exc type
            }

            // Of this block only StartExc is kept. The other points, the type byte and the double
            // are read just to advance the stream.
            StartExc = Utils.ReadPoint(br);
            Utils.ReadPoint(br); //end rud exc
            br.ReadByte(); //end rud exc type
            Utils.ReadPoint(br); //rud ecc ref
            Utils.ReadPoint(br); //rud ecc auto
            Utils.ReadPoint(br); //rud exc
            br.ReadDouble(); //rudexcoffset

            if (fileVersion >= 6)
            {
                StartRelease.ReadData(br);
                EndRelease.ReadData(br);

                // When this flag is set, three extra doubles follow and are skipped.
                if (br.ReadBoolean())
                {
                    br.ReadDouble();
                    br.ReadDouble();
                    br.ReadDouble();
                }
            }


            // The StartExc shift comes last, so it applies to geometry that has already been
            // reversed. Lines get new end points, while arcs shift their contour points in place.
            if (Curve is LineSegment)
            {
                List<Point> points = new List<Point>()
                {
                    Curve.StartPoint,
                    Curve.EndPoint
                };
                ApplyExcToLinear(points, StartExc);
                Curve = new LineSegment(points[0], points[1]);
            }
            else if (Curve is Arc)
            {
                ApplyExcToCurve(contourPoints, StartExc);
            }

            ImportableType = IsColumn ? Importable.Columns : Importable.Beams;
        }

        /// <summary>
        /// Replaces each point in the list in place: it maps the point with GlobToLoc, adds
        /// startExc, and maps it back with LocToGlob. For example, local (1000, 0, 0) with an
        /// offset of (0, 50, 0) becomes local (1000, 50, 0) before it returns to global
        /// coordinates.
        /// </summary>
        private void ApplyExcToLinear(List<Point> points, Point startExc)
        {
            for (int i = 0; i < points.Count; i++)
            {
                Point locP = Utils.GlobToLoc(points[i], TrMatrix);
                Point newP = new Point(locP.X, locP.Y, locP.Z) + startExc;
                points[i] = Utils.LocToGlob(newP, TrMatrix);
            }
        }

        /// <summary>
        /// Applies the same shift as the private overload but leaves the input list untouched. It
        /// returns new contour points that keep each original chamfer.
        /// </summary>
        internal List<ContourPoint> ApplyExcToLinear(List<ContourPoint> points, Point startExc)
        {
            List<ContourPoint> resultContourPoints = new List<ContourPoint>();

            for (int i = 0; i < points.Count; i++)
            {
                Point locP = Utils.GlobToLoc(points[i], TrMatrix);
                Point newP = new Point(locP.X, locP.Y, locP.Z) + startExc;
                resultContourPoints.Add(new ContourPoint(Utils.LocToGlob(newP, TrMatrix),
                    points[i].Chamfer));
            }

            return resultContourPoints;
        }

        /// <summary>
        /// Shifts the arc contour points in place. The chamfer X values are saved first because the
        /// points are rebuilt. A saved X within editingTolerance of 0 gets a default Chamfer again,
        /// and any other X gets a rounding chamfer with that value.
        /// </summary>
        private void ApplyExcToCurve(List<ContourPoint> contourPoints, Point startExc)
        {
            List<double> chamferData = contourPoints.Select(x => x.Chamfer.X).ToList();

            List<Point> points = contourPoints.Select(x => new Point(x.X, x.Y, x.Z)).ToList();
            ApplyExcToLinear(points, startExc);

            for (int i = 0; i < contourPoints.Count; i++)
            {
                if (Utils.CloseEnough(chamferData[i], 0, editingTolerance))
                {
                    contourPoints[i] = new ContourPoint(new Point(points[i]),
                        new Chamfer());
                }
                else
                {
                    contourPoints[i] = new ContourPoint(points[i],
                        new Chamfer(chamferData[i], 0, Chamfer.ChamferTypeEnum.CHAMFER_ROUNDING));
                }
            }
        }

        /// <summary>
        /// Moves each point in local Y and Z by amounts taken from the profile at ProfileIndex. For
        /// example, with hy 300 and ey 100, depthoffset is 300/2 - 100 = 50. The signs depend on
        /// the profile type and on IsIncorrectColumn.
        /// </summary>
        private void ApplyProfileExcToLinear(List<Point> points, List<ProfileImport> profiles, ProfileItem.ProfileItemTypeEnum profileItemType)
        {
            double depthoffset = profiles[ProfileIndex].hy / 2 - profiles[ProfileIndex].ey;
            double widthoffset = profiles[ProfileIndex].hz / 2 - profiles[ProfileIndex].ez;

            for (int i = 0; i < points.Count; i++)
            {
                var pointLoc = Utils.GlobToLoc(points[i], TrMatrix);
                Point resLoc;

                // Without IsIncorrectColumn: Z or CW gives minus on both axes, L gives minus Y and
                // plus Z, and other types give plus on both. With it set, the XOR flips each test:
                // Z and CW give minus Y and plus Z, while L and other types give minus on both.
                if (IsIncorrectColumn ^ (profileItemType == ProfileItem.ProfileItemTypeEnum.PROFILE_Z ||
                    profileItemType == ProfileItem.ProfileItemTypeEnum.PROFILE_CW))
                {
                    resLoc = new Point(pointLoc.X, pointLoc.Y - depthoffset, pointLoc.Z - widthoffset);
                }
                else if (IsIncorrectColumn ^ profileItemType == ProfileItem.ProfileItemTypeEnum.PROFILE_L)
                {
                    resLoc = new Point(pointLoc.X, pointLoc.Y - depthoffset, pointLoc.Z + widthoffset);
                }
                else
                {
                    resLoc = new Point(pointLoc.X, pointLoc.Y + depthoffset, pointLoc.Z + widthoffset);
                }

                points[i] = Utils.LocToGlob(resLoc, TrMatrix);
            }
        }

        /// <summary>
        /// Arc version of the profile offset, using the same chamfer save-and-rebuild as
        /// ApplyExcToCurve.
        /// </summary>
        private void ApplyProfileExcToCurve(List<ContourPoint> contourPoints, List<ProfileImport> profiles, ProfileItem.ProfileItemTypeEnum profileItemType)
        {
            List<double> chamferData = contourPoints.Select(x => x.Chamfer.X).ToList();

            List<Point> points = contourPoints.Select(x => new Point(x.X, x.Y, x.Z)).ToList();
            ApplyProfileExcToLinear(points, profiles, profileItemType);

            for (int i = 0; i < contourPoints.Count; i++)
            {
                if (Utils.CloseEnough(chamferData[i], 0, editingTolerance))
                {
                    contourPoints[i] = new ContourPoint(new Point(points[i]),
                        new Chamfer());
                }
                else
                {
                    contourPoints[i] = new ContourPoint(points[i],
                        new Chamfer(chamferData[i], 0, Chamfer.ChamferTypeEnum.CHAMFER_ROUNDING));
                }
            }
        }

        /// <summary>
        /// Points ProfileIndex at a tapered profile built from the start and end profiles. The name
        /// from CreateTaperedProfileName is looked up in the shared list, so members with the same
        /// pair reuse one entry. A new profile is appended and its index is taken before Add, so
        /// with 4 profiles it lands at index 4. EndProfileIndex is left unchanged.
        /// </summary>
        internal void ChangeIfTapered(List<ProfileImport> profiles)
        {
            if (ProfileIndex != EndProfileIndex &&
                profiles[ProfileIndex].CanBeTapered() && profiles[EndProfileIndex].CanBeTapered())
            {
                // megkeresni hol van az adott taperelt profil
                string taperedName = Utils.CreateTaperedProfileName(profiles[ProfileIndex], profiles[EndProfileIndex]);

                if (!profiles.Any(x => x.Name == taperedName))
                {
                    // letrehozni a profilt ha nincs meg.
                    ProfileImport tapered = new ProfileImport(profiles[ProfileIndex], profiles[EndProfileIndex]);
                    ProfileIndex = profiles.Count; // beallitjuk.
                    profiles.Add(tapered);
                }else
                    ProfileIndex = profiles.FindIndex(x => x.Name == taperedName);
            }
        }

        /// <summary>
        /// Z, CW and L profiles always have their ends reversed and TrMatrix mirrored. Other types
        /// get this only for a column whose start is higher than its end, which also sets
        /// IsIncorrectColumn. The profile offset is applied last, so it sees the final ends, matrix
        /// and flag.
        /// </summary>
        internal void FixCurveEndPoints(ProfileItem.ProfileItemTypeEnum profileItemType, List<ProfileImport> profiles)
        {
            bool needFix = profileItemType == ProfileItem.ProfileItemTypeEnum.PROFILE_Z ||
                           profileItemType == ProfileItem.ProfileItemTypeEnum.PROFILE_CW ||
                           profileItemType == ProfileItem.ProfileItemTypeEnum.PROFILE_L;

            if (needFix)
            {
                ChangeStartAndEnd();
                TrMatrix = Utils.MirrorTrMatrix(TrMatrix, IsColumn);
            }
            else
            {
                bool runsDownwards = IsColumn && Curve.StartPoint.Z > Curve.EndPoint.Z;

                if (runsDownwards && !needFix)
                {
                    ChangeStartAndEnd();
                    
                    TrMatrix = Utils.MirrorTrMatrix(TrMatrix, IsColumn);
                    IsIncorrectColumn = true;
                }
            }

            ApplyProfileExc(profileItemType, profiles);
        }

        /// <summary>
        /// Needs a valid ProfileIndex, because the offsets are read from that profile.
        /// </summary>
        internal void ApplyProfileExc(ProfileItem.ProfileItemTypeEnum profileItemType, List<ProfileImport> profiles)
        {
            if (Curve is LineSegment)
            {
                List<Point> points = new List<Point>()
                {
                    Curve.StartPoint,
                    Curve.EndPoint
                };
                ApplyProfileExcToLinear(points, profiles, profileItemType);
                Curve = new LineSegment(points[0], points[1]);
            }
            else if (Curve is Arc)
            {
                ApplyProfileExcToCurve(contourPoints, profiles, profileItemType);
            }
        }

        /// <summary>
        /// For an arc, only the order of the contour points is reversed and Curve stays as read.
        /// For any other curve, a new LineSegment with swapped ends replaces it.
        /// </summary>
        private void ChangeStartAndEnd()
        {
            //contour pointok megforditasa
            if (Curve is Arc)
            {
                List<ContourPoint> reversedContourPoints = new List<ContourPoint>();

                for (int i = contourPoints.Count - 1; i >= 0; i--)
                {
                    reversedContourPoints.Add(contourPoints[i]);
                }

                contourPoints = new List<ContourPoint>(reversedContourPoints);
            }
            else
            { 
            //curve megforditasa
                Curve = new LineSegment(Curve.EndPoint, Curve.StartPoint);  
            }
        }

        /// <summary>
        /// Measures a signed angle from the placed beam's Y axis to TrMatrix row 2, passing row 0
        /// as the third vector. The profile type comes from ProfileIndex, or otherwise from the old
        /// part; with neither it stays -1 and the default case applies. For incorrect columns with
        /// a known profile, row 0 is negated, and Z, CW and L also subtract 90.
        /// </summary>
        internal double CalculateColumnRotationAngle(Beam myBeam, List<ProfileImport> profiles, Part oldBeam)
        {
            CoordinateSystem currentCS = myBeam.GetCoordinateSystem();
            Vector CSY = currentCS.AxisY.GetNormal();

            Vector ColumnGlobX = new Vector(TrMatrix[0, 0], TrMatrix[0, 1], TrMatrix[0, 2]);
            double rotationCol = 0;
            ProfileItem.ProfileItemTypeEnum profileItemType = (ProfileItem.ProfileItemTypeEnum)(-1);

            if (ProfileIndex != -1)
            {
                profileItemType = profiles[ProfileIndex].ProfileItemType;
            }
            else if (oldBeam != null)
            {
                profileItemType = Utils.GetProfile(oldBeam.Profile.ProfileString).ProfileItemType;
            }

            if (IsIncorrectColumn && ProfileIndex != -1)
            {
                ColumnGlobX *= -1;
            }

            switch (profileItemType)
            {
                case ProfileItem.ProfileItemTypeEnum.PROFILE_Z:
                case ProfileItem.ProfileItemTypeEnum.PROFILE_CW:
                case ProfileItem.ProfileItemTypeEnum.PROFILE_L:
                    rotationCol = Utils.SignedAngleBetweenVectors(CSY, new Vector(TrMatrix[2, 0], TrMatrix[2, 1], TrMatrix[2, 2]),
                        ColumnGlobX);

                    if (IsIncorrectColumn && ProfileIndex != -1)
                    {
                        rotationCol -= 90;
                    }
                    break;
                case ProfileItem.ProfileItemTypeEnum.PROFILE_T:
                case ProfileItem.ProfileItemTypeEnum.PROFILE_I:
                    rotationCol = Utils.SignedAngleBetweenVectors(CSY, new Vector(TrMatrix[2, 0], TrMatrix[2, 1], TrMatrix[2, 2]),
                        ColumnGlobX);
                    break;
                default:
                    rotationCol = Utils.SignedAngleBetweenVectors(CSY, new Vector(TrMatrix[2, 0], TrMatrix[2, 1], TrMatrix[2, 2]),
                        ColumnGlobX);
                    break;
            }

            return rotationCol;
        }

        /// <summary>
        /// Returns null when the ends lie within 1 of each other or when the model rejects the
        /// beam. When a profile index is set, the ends and the profile offset are fixed first.
        /// </summary>
        private Beam InsertBeam(List<MaterialImport> materials, List<ProfileImport> profiles,
            Part oldBeam = null)
        {
            if (ProfileIndex != -1)
                FixCurveEndPoints(profiles[ProfileIndex].ProfileItemType, profiles);

            //ha a curvenak tul rovidek a vegei, akkor 1 pontot kitoroljuk
            if (Utils.CloseEnough(Curve.StartPoint, Curve.EndPoint, 1))
                return null;

            Beam myBeam = new Beam(Curve.StartPoint, Curve.EndPoint);
            myBeam.StartPoint = Curve.StartPoint;
            myBeam.EndPoint = Curve.EndPoint;

            // The assigned material's name takes precedence over the imported name. When the
            // material was rejected, the old part's material is copied; with no old part, no
            // material string is set.
            if (MaterialIndex != -1)
            {
                if (materials.Find(x => x.MaterialIndex == MaterialIndex).AssignedMaterial != null)
                    myBeam.Material.MaterialString = materials.Find(x => x.MaterialIndex == MaterialIndex).AssignedMaterial.MaterialName;
                else
                    myBeam.Material.MaterialString = materials.Find(x => x.MaterialIndex == MaterialIndex).Name;
            }
            else if (oldBeam != null)
            {
                myBeam.Material.MaterialString = oldBeam.Material.MaterialString;
            }

            if (ProfileIndex != -1)
            {
                myBeam.Profile.ProfileString = GetProfileString(profiles);
            }
            else if (oldBeam != null)
            {
                myBeam.Profile.ProfileString = oldBeam.Profile.ProfileString;
            }

            // Class and name come from the old part when one is given, and otherwise from fixed
            // values chosen by IsColumn.
            if (oldBeam != null)
            {
                myBeam.Class = oldBeam.Class;
                myBeam.Name = oldBeam.Name;
            }
            else
            {
                myBeam.Class = IsColumn ? "13" : "6";
                myBeam.Name = IsColumn ? "COLUMN" : "BEAM";
            }

            myBeam.Position.Depth = Position.DepthEnum.MIDDLE;
            myBeam.Position.Plane = Position.PlaneEnum.MIDDLE;
            myBeam.Position.Rotation = Position.RotationEnum.TOP;

            // The rotation is computed only after Insert because it needs the placed beam's
            // coordinate system. It is then written back with Modify.
            if (myBeam.Insert())
            {
                double rotationAngleDeg = 0.0;

                ProfileItem.ProfileItemTypeEnum profileItemType = (ProfileItem.ProfileItemTypeEnum)(-1);

                if (ProfileIndex != -1)
                {
                    profileItemType = Utils.GetProfile(GetProfileString(profiles)).ProfileItemType;
                }
                else if (oldBeam != null)
                {
                    profileItemType = Utils.GetProfile(oldBeam.Profile.ProfileString).ProfileItemType;
                }

                rotationAngleDeg = Utils.RotationFromAxisToTekla(myBeam.GetCoordinateSystem(), TrMatrix,
                    profileItemType, IsIncorrectColumn, ProfileIndex != -1 ? profiles[ProfileIndex].extraRotation : 0);

                myBeam.Position.RotationOffset = rotationAngleDeg;
                myBeam.Modify();

                InsertedId = myBeam.Identifier;
            }
            else
                return null;

            return myBeam;
        }

        /// <summary>
        /// Inserts a temporary straight Beam from the arc start to its end only to get a coordinate
        /// system for the rotation, then deletes it. The PolyBeam is then built from contourPoints
        /// with that rotation offset.
        /// </summary>
        private PolyBeam InsertCurvedBeam(List<MaterialImport> materials, List<ProfileImport> profiles, Part oldBeam)
        {
            Point startPoint = Curve.StartPoint;
            Point endPoint = Curve.EndPoint;

            // When the arc closes on itself, its start and end coincide, so the second-to-last
            // contour point becomes the end of the temporary beam.
            if (Utils.CloseEnough(startPoint, endPoint, editingTolerance))
            {
                endPoint = contourPoints[contourPoints.Count - 2];
            }

            Beam myBeam = new Beam(startPoint, endPoint);

            if (MaterialIndex != -1)
            {
                if (materials.Find(x => x.MaterialIndex == MaterialIndex).AssignedMaterial != null)
                    myBeam.Material.MaterialString = materials.Find(x => x.MaterialIndex == MaterialIndex).AssignedMaterial.MaterialName;
                else
                    myBeam.Material.MaterialString = materials.Find(x => x.MaterialIndex == MaterialIndex).Name;
            }
            else if (oldBeam != null)
            {
                myBeam.Material.MaterialString = oldBeam.Material.MaterialString;
            }

            if (ProfileIndex != -1)
            {
                myBeam.Profile.ProfileString = GetProfileString(profiles);
            }
            else if (oldBeam != null)
            {
                myBeam.Profile.ProfileString = oldBeam.Profile.ProfileString;
            }

            myBeam.Position.Depth = Position.DepthEnum.MIDDLE;
            myBeam.Position.Plane = Position.PlaneEnum.MIDDLE;
            myBeam.Position.Rotation = Position.RotationEnum.TOP;
            myBeam.Insert();
            double rotationAngleDeg = 0.0;

            ProfileItem.ProfileItemTypeEnum profileItemType = (ProfileItem.ProfileItemTypeEnum)(-1);

            if (ProfileIndex != -1)
            {
                profileItemType = Utils.GetProfile(GetProfileString(profiles)).ProfileItemType;
            }
            else if (oldBeam != null)
            {
                profileItemType = Utils.GetProfile(oldBeam.Profile.ProfileString).ProfileItemType;
            }
            
            rotationAngleDeg = Utils.RotationFromAxisToTekla(myBeam.GetCoordinateSystem(), TrMatrix,
                profileItemType, IsIncorrectColumn, ProfileIndex != -1 ? profiles[ProfileIndex].extraRotation : 0);

            myBeam.Delete();

            PolyBeam polyBeam = new PolyBeam();

            foreach (ContourPoint cp in contourPoints)
            {
                polyBeam.AddContourPoint(cp);
            }

            if (MaterialIndex != -1)
            {
                if (materials.Find(x => x.MaterialIndex == MaterialIndex).AssignedMaterial != null)
                    polyBeam.Material.MaterialString = materials.Find(x => x.MaterialIndex == MaterialIndex).AssignedMaterial.MaterialName;
                else
                    polyBeam.Material.MaterialString = materials.Find(x => x.MaterialIndex == MaterialIndex).Name;
            }
            else if (oldBeam != null)
            {
                polyBeam.Material.MaterialString = oldBeam.Material.MaterialString;
            }

            if (ProfileIndex != -1)
            {
                polyBeam.Profile.ProfileString = GetProfileString(profiles);
            }
            else if (oldBeam != null)
            {
                polyBeam.Profile.ProfileString = oldBeam.Profile.ProfileString;
            }

            polyBeam.Position.Depth = Position.DepthEnum.MIDDLE;
            polyBeam.Position.Plane = Position.PlaneEnum.MIDDLE;
            polyBeam.Position.Rotation = Position.RotationEnum.TOP;
            polyBeam.Position.RotationOffset = rotationAngleDeg;

            if (oldBeam != null)
            {
                polyBeam.Class = oldBeam.Class;
                polyBeam.Name = oldBeam.Name;
            }
            else
            {
                polyBeam.Class = "6";
                polyBeam.Name = "BEAM";
            }


            // A part that the model refuses is not returned, so nothing is attached to it.
            if (!polyBeam.Insert())
                return null;

            InsertedId = polyBeam.Identifier;

            return polyBeam;
        }

        /// <summary>
        /// Each rejected change resets the matching index to -1, so the old part's profile or
        /// material is used instead. Arcs take the PolyBeam path and every other curve takes the
        /// straight Beam path.
        /// </summary>
        internal override void Insert(List<MaterialImport> materials, List<ProfileImport> profiles, Part oldPart = null, List<ChangeType> rejectedChanges = null)
        {
            if (rejectedChanges == null)
                rejectedChanges = new List<ChangeType>();

            foreach (ChangeType changeType in rejectedChanges)
            {
                switch (changeType)
                {
                    case ChangeType.Profile:
                        ProfileIndex = -1;
                        break;
                    case ChangeType.Material:
                        MaterialIndex = -1;
                        break;
                }
            }

            Part insertedBeam;
            if (Curve is Arc)
                insertedBeam = InsertCurvedBeam(materials, profiles, oldPart);
            else
                insertedBeam = InsertBeam(materials, profiles, oldPart);

            // Reinforcements are inserted only when a part was created, and each one receives the
            // new part and this element.
            if (Reinforcements.Count > 0 && insertedBeam != null)
            {
                foreach(UsefulReinforcementImport reinforcement in Reinforcements)
                {
                    reinforcement.Insert(insertedBeam, this);
                }
            }
        }

        /// <summary>
        /// Requires a valid ProfileIndex. Parametric profiles return their parametric string, and
        /// all others return their name.
        /// </summary>
        internal string GetProfileString(List<ProfileImport> profiles)
        {
            if (profiles[ProfileIndex].IsParametric)
                return profiles[ProfileIndex].ToParametricString();

            return profiles[ProfileIndex].Name;
        }

        /// <summary>
        /// Uses the same preference as the insert methods: the assigned material's name first,
        /// otherwise the imported name.
        /// </summary>
        internal override string GetMaterialString(List<MaterialImport> materials)
        {
            if (materials.Find(x => x.MaterialIndex == MaterialIndex).AssignedMaterial != null)
                return materials.Find(x => x.MaterialIndex == MaterialIndex).AssignedMaterial.MaterialName;

            return materials.Find(x => x.MaterialIndex == MaterialIndex).Name;
        }
    }
}

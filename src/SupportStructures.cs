/*
 * Writes analysis supports to a binary stream, and reads support records from another binary
 * stream to create footing beams in the Tekla model. SupportData takes entries 0 to 5 of an
 * AnalysisNode's Support and Spring arrays. It writes them after its own type, id and the shared
 * ExportData fields, and only for Rev2022 or later targets. NodalSupportData and LinearSupportData
 * then append a position or an axis. SupportElementImport.ReadData walks a version-dependent
 * record and keeps the vertex or line index, workflow guid and stiffness arrays. Its Insert turns
 * the result into a strip or pad footing.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Tekla.Structures.Analysis;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;

namespace TeklaApiDLL
{
    internal class SupportStiffness
    {
        public AnalysisSupport.SupportEnum SupportType { get; private set; }
        public double Spring { get; private set; }

        internal SupportStiffness(AnalysisSupport.SupportEnum type, double spring)
        {
            this.SupportType = type;
            this.Spring = spring;
        }
    }

    /// <summary>
    /// All six fields must be set before WriteData, which writes a type as an int and a spring as a
    /// double for each, in Ux, Uy, Uz, Rx, Ry, Rz order.
    /// </summary>
    internal class Support
    {
        public SupportStiffness Ux, Uy, Uz, Rx, Ry, Rz;

        internal void WriteData(BinaryWriter bw)
        {
            bw.Write((int)Ux.SupportType);
            bw.Write(Ux.Spring);
            bw.Write((int)Uy.SupportType);
            bw.Write(Uy.Spring);
            bw.Write((int)Uz.SupportType);
            bw.Write(Uz.Spring);
            bw.Write((int)Rx.SupportType);
            bw.Write(Rx.Spring);
            bw.Write((int)Ry.SupportType);
            bw.Write(Ry.Spring);
            bw.Write((int)Rz.SupportType);
            bw.Write(Rz.Spring);
        }
    }

    internal abstract class SupportData : ExportData
    {
        protected SupportType supportType;
        public string Guid { get; set; }
        protected Support support = new Support();

        /// <summary>
        /// Id equals Name, built from the analysis node's ID. Guid is a new random value on each
        /// construction, so exporting the same node twice gives different Guid strings. Array
        /// entries 0 to 5 map to Ux, Uy, Uz, Rx, Ry and Rz, matching the order Support.WriteData
        /// uses.
        /// </summary>
        internal SupportData(AnalysisNode analysisSupport, LevelsData levelsData, TargetVersion targetVersion) : base(analysisSupport, levelsData, targetVersion)
        {
            Category = RevitCategory.OST_StructuralFoundation;

            Name = "Support" + analysisSupport.ID.ID.ToString();
            Id = Name;
            Guid = System.Guid.NewGuid().ToString();
            support.Ux = new SupportStiffness(analysisSupport.Support.Support[0], analysisSupport.Support.Spring[0]);
            support.Uy = new SupportStiffness(analysisSupport.Support.Support[1], analysisSupport.Support.Spring[1]);
            support.Uz = new SupportStiffness(analysisSupport.Support.Support[2], analysisSupport.Support.Spring[2]);
            support.Rx = new SupportStiffness(analysisSupport.Support.Support[3], analysisSupport.Support.Spring[3]);
            support.Ry = new SupportStiffness(analysisSupport.Support.Support[4], analysisSupport.Support.Spring[4]);
            support.Rz = new SupportStiffness(analysisSupport.Support.Support[5], analysisSupport.Support.Spring[5]);
        }

        /// <summary>
        /// Field order is the output format: type, Id, the base fields, the stiffness block only
        /// for Rev2022 or later targets, then Guid. For older targets, Guid therefore follows the
        /// base fields directly. Subclasses call this first and append their geometry.
        /// </summary>
        internal override void WriteData(BinaryWriter bw)
        {
            bw.Write((int)supportType);
            Utils.WriteStr(Id, bw);
            base.WriteData(bw);
            
            if (targetVersion >= TargetVersion.Rev2022)
            {
                support.WriteData(bw);
            }

            Utils.WriteStr(Guid, bw);
        }
    }

    internal class NodalSupportData : SupportData
    {
        private Point position;

        internal NodalSupportData(AnalysisNode support, LevelsData levelsData, TargetVersion targetVersion) : base(support, levelsData, targetVersion)
        {
            supportType = SupportType.Nodal;
            position = support.Position;
        }

        /// <summary>
        /// Appends the point and three false flags after the shared fields.
        /// </summary>
        internal override void WriteData(BinaryWriter bw)
        {
            base.WriteData(bw);
            Utils.WritePoint(position, bw);
            bw.Write(false);
            bw.Write(false);
            bw.Write(false);
        }
    }

    internal class LinearSupportData : SupportData
    {
        protected List<Point> curvePoints;

        /// <summary>
        /// Only the start node's support data, name and id are used; the end node contributes only
        /// its position to the two-point axis.
        /// </summary>
        internal LinearSupportData(AnalysisNode startPoint, AnalysisNode endPoint, LevelsData levelsData, TargetVersion targetVersion) : base(startPoint, levelsData, targetVersion)
        {
            supportType = SupportType.Linear;
            curvePoints = new List<Point> { startPoint.Position, endPoint.Position };
        }

        private void WriteAxis(BinaryWriter bw)
        {
            // Axis block: a count of 1, a zero type byte, then the point count and the points.
            bw.Write(1);
            bw.Write((byte)0);
            bw.Write(curvePoints.Count);
            foreach (Point point in curvePoints)
            {
                Utils.WritePoint(point, bw);
            }
        }
        internal override void WriteData(BinaryWriter bw)
        {
            base.WriteData(bw);
            WriteAxis(bw);
        }
    }

    internal class SupportElementImport
    {
        /// <summary>
        /// VertexIndex and lineIndex index into the vertices and lines lists passed to Insert.
        /// </summary>
        public int VertexIndex { get; set; }
        private int lineIndex { get; set; }
        public SupportTypeImport SupportType { get; set; }
        public string WorkflowGuid { get; set; }

        public double[] TamaszMerevsegek;
        public double[] RacsTipusok;
        public double[] HatarErok;

        /// <summary>
        /// Reads one support record whose layout depends on SupportType and fileVersion. Every
        /// branch must consume exactly the bytes present, and values read into locals or discarded
        /// serve only to advance the stream.
        /// </summary>
        internal void ReadData(BinaryReader br, int fileVersion)
        {
            VertexIndex = br.ReadInt32();
            SupportType = (SupportTypeImport)br.ReadByte();
            List<SupportTypeImport> lineIndexSupportTypes = new List<SupportTypeImport>
            {
                SupportTypeImport.Cspt_Rudlok,
                SupportTypeImport.Cspt_Elrelativ,
                SupportTypeImport.Elmenti_Glob,
                SupportTypeImport.Elmenti_lok
            };
            // For these types a line index is followed by four more ints, plus one more from
            // version 6.
            if (lineIndexSupportTypes.Contains(SupportType))
            {
                lineIndex = br.ReadInt32();
                br.ReadInt32();
                br.ReadInt32();
                br.ReadInt32();
                br.ReadInt32();
                if (fileVersion >= 6)
                {
                    br.ReadInt32();
                }
            }
            else if (SupportType == SupportTypeImport.Cspt_Referencia)
            {
                br.ReadInt32();
            }
            else if (SupportType == SupportTypeImport.Cspt_Trieder)
            {
                // Cspt_Trieder adds two ints only from version 6; types not listed in this chain
                // add nothing here.
                if (fileVersion >= 6)
                {
                    br.ReadInt32();
                    br.ReadInt32();
                }
            }

            if (fileVersion >= 6)
            {
                List<SupportTypeImport> guidSupportTypes = new List<SupportTypeImport>
                {
                    SupportTypeImport.Cspt_Glob,
                    SupportTypeImport.Cspt_Rudlok,
                    SupportTypeImport.Cspt_Elrelativ,
                    SupportTypeImport.Cspt_Referencia,
                    SupportTypeImport.Cspt_Trieder,
                    SupportTypeImport.Cspt_Izolator,
                    SupportTypeImport.Elmenti_lok,
                    SupportTypeImport.Elmenti_Glob
                };
                // An empty or null string leaves WorkflowGuid unset, so it stays null.
                if (guidSupportTypes.Contains(SupportType))
                {
                    string wfGuid = Utils.ReadStr(br);
                    if (!string.IsNullOrEmpty(wfGuid))
                    {
                        WorkflowGuid = wfGuid;
                    }
                }
            }
            if (fileVersion >= 6)
            {
                List<SupportTypeImport> origoCentricWithStiffness = new List<SupportTypeImport>
                {
                    SupportTypeImport.Cspt_Glob,
                    SupportTypeImport.Cspt_Rudlok,
                    SupportTypeImport.Cspt_Elrelativ,
                    SupportTypeImport.Cspt_Trieder
                };
                // Stiffness data is present only from version 6. For older files, or for types
                // outside these lists, TamaszMerevsegek, RacsTipusok and HatarErok remain null.
                if (origoCentricWithStiffness.Contains(SupportType))
                {
                    int stiffnessCount = br.ReadInt32();
                    TamaszMerevsegek = new double[stiffnessCount];
                    for (int i = 0; i < stiffnessCount; i++)
                    {
                        TamaszMerevsegek[i] = br.ReadDouble();
                    }
                }
                else
                {
                    List<SupportTypeImport> type3Types = new List<SupportTypeImport>
                    {
                        SupportTypeImport.Elmenti_Glob,
                        SupportTypeImport.Elmenti_lok,
                        SupportTypeImport.Cspt_Referencia
                    };
                    // These types carry three length-prefixed arrays followed by seven doubles
                    // that are read and discarded; RacsTipusok stores its bytes widened to double.
                    if (type3Types.Contains(SupportType))
                    {
                        int stiffnessCount = br.ReadInt32();
                        TamaszMerevsegek = new double[stiffnessCount];
                        for (int i = 0; i < stiffnessCount; i++)
                        {
                            TamaszMerevsegek[i] = br.ReadDouble();
                        }
                        
                        int racsTipusokMerete = br.ReadInt32();
                        RacsTipusok = new double[racsTipusokMerete];
                        for (int i = 0; i < racsTipusokMerete; i++)
                        {
                            RacsTipusok[i] = br.ReadByte();
                        }
                        int hatarErokMerete = br.ReadInt32();
                        HatarErok = new double[hatarErokMerete];
                        for (int i = 0; i < hatarErokMerete; i++)
                        {
                            HatarErok[i] = br.ReadDouble();
                        }

                        br.ReadDouble();
                        br.ReadDouble();
                        br.ReadDouble();
                        br.ReadDouble();
                        br.ReadDouble();
                        br.ReadDouble();
                        br.ReadDouble();
                    }
                    else
                    {
                        List<SupportTypeImport> type5dTypes = new List<SupportTypeImport>
                        {
                            SupportTypeImport.Cspt_Izolator
                        };
                        if (type5dTypes.Contains(SupportType))
                        {
                            br.ReadDouble();
                        }
                    }
                }
            }

            // The associated geometry and foundation blocks always follow and are parsed only to
            // move the reader past them; their contents are not kept.
            AssocGeom assocGeom = new AssocGeom();
            assocGeom.ReadData(br);

            Foundation foundation = new Foundation();
            foundation.ReadData(br);
        }
        /// <summary>
        /// Elmenti_Glob and Elmenti_lok produce a strip footing along lines[lineIndex]. Every other
        /// type produces a pad footing under vertices[VertexIndex], unless an existing analysis
        /// support lies within 0.01 of that vertex. The indices must be in range of the lists
        /// passed in.
        /// </summary>
        internal void Insert(List<Point> vertices, List<ICurve> lines, DefaultSupportParams supportParams, List<AnalysisNode> currentSupports)
        {
            if (SupportType == SupportTypeImport.Elmenti_Glob || SupportType == SupportTypeImport.Elmenti_lok)
            {
                Beam beam = new Beam(Beam.BeamTypeEnum.STRIP_FOOTING);
                Point startPoint = new Point(lines[lineIndex].StartPoint);
                // Both ends are lowered by half of LinearSupportHeight, so a height of 500 moves
                // each end down 250.
                startPoint.Z -= supportParams.LinearSupportHeight / 2;
                Point endPoint = new Point(lines[lineIndex].EndPoint);
                endPoint.Z -= supportParams.LinearSupportHeight / 2;

                beam.StartPoint = startPoint;
                beam.EndPoint = endPoint;
                beam.Material.MaterialString = "Concrete_Undefined";
                beam.Profile.ProfileString = Utils.FormatRegionProfileString(supportParams.LinearSupportHeight.ToString() + "*" + supportParams.LinearSupportWidth.ToString());
                beam.Position.Depth = Position.DepthEnum.MIDDLE;
                beam.Position.Plane = Position.PlaneEnum.MIDDLE;
                beam.Class = "8"; // footing class
                beam.Name = "FOOTING";
                beam.Insert();
            }
            else
            {
                // Skipping vertices that already carry an analysis support prevents a second
                // footing at the same place.
                bool currentSupportsContainsElem = currentSupports.Any(x => Utils.CloseEnough(vertices[VertexIndex], x.Position, 0.01));
                if (!currentSupportsContainsElem)
                {
                    // The pad runs vertically from NodalSupportHeight below the vertex up to the
                    // vertex, with NodalSupportWidth used for both section sides.
                    Beam beam = new Beam(Beam.BeamTypeEnum.PAD_FOOTING);
                    beam.EndPoint = vertices[VertexIndex];
                    Point startPoint = new Point(vertices[VertexIndex]);
                    startPoint.Z -= supportParams.NodalSupportHeight;
                    beam.StartPoint = startPoint;
                    beam.Material.MaterialString = "Concrete_Undefined";
                    beam.Profile.ProfileString = Utils.FormatRegionProfileString(supportParams.NodalSupportWidth.ToString() + "*" + supportParams.NodalSupportWidth.ToString());
                    beam.Position.Depth = Position.DepthEnum.MIDDLE;
                    beam.Position.Plane = Position.PlaneEnum.MIDDLE;
                    beam.Class = "8"; // footing class
                    beam.Name = "FOOTING";
                    beam.Insert();
                }
            }
        }
    }

    /// <summary>
    /// Reads a flag and, when it is set, a geometry type followed by a lower and an upper item of
    /// that type. When the flag is false only that one byte is consumed.
    /// </summary>
    struct AssocGeom
    {
        private SupportAssocGeomItem lowerGeom;
        private SupportAssocGeomItem upperGeom;

        internal void ReadData(BinaryReader br)
        {
            bool hasCurveElemAssocGeom = br.ReadBoolean();
            if (!hasCurveElemAssocGeom)
            {
                return;
            }
            AssocGeomType assocGeomType = (AssocGeomType)br.ReadByte();

            lowerGeom = new SupportAssocGeomItem();
            lowerGeom.ReadData(br, assocGeomType);

            upperGeom = new SupportAssocGeomItem();
            upperGeom.ReadData(br, assocGeomType);
        }
    }

    /// <summary>
    /// Each item starts with a presence flag. When present, it reads an int of flags, a double
    /// coordinate and two booleans. It then reads an int and two booleans for Node, a double for
    /// Line, and nothing more for other types. The values are read only to advance the stream.
    /// </summary>
    struct SupportAssocGeomItem
    {
        internal void ReadData(BinaryReader br, AssocGeomType type)
        {
            bool hasSupportAssocGeom = br.ReadBoolean();
            if (!hasSupportAssocGeom)
            {
                return;
            }

            int bitflags = br.ReadInt32();
            double loadCoordinate = br.ReadDouble();
            bool MNusEl = br.ReadBoolean();
            bool MNusAn = br.ReadBoolean();
            switch (type)
            {
                case AssocGeomType.Node:
                    int nodeId = br.ReadInt32();
                    bool begN = br.ReadBoolean();
                    bool upN = br.ReadBoolean();
                    break;
                case AssocGeomType.Line:
                    double coordinate = br.ReadDouble();
                    break;
            }
        }
    }
}

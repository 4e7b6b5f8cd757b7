using System.Collections.Generic;
using System.IO;

namespace TeklaApiDLL
{
    /// <summary>
    /// One polygon of a section or region, in the local plane of its element, in metres.
    /// Layout, the one CurveLoop.WriteData writes on export: Boolean isHole, Boolean isPlanar,
    /// four Booleans, then the curves as Utils.WriteCurves writes them: Int32 count, and per curve
    /// Byte kind (0 line, 1 arc), Int32 id, then for a line Point start, Point end; for an arc
    /// Point centre, Point start, Point end, Vector normal, Double radius. Only X and Y of the
    /// points and Z of the normal are used. Roundings are filled later by Utils.ReadSection.
    /// </summary>
    internal class CustomPolygon
    {
        public List<double> Roundings { get; } = new List<double>();
        public bool IsHole { get; private set; }
        public List<CustomEdge> Edges { get; } = new List<CustomEdge>();

        internal void ReadData(BinaryReader br)
        {
            IsHole = br.ReadBoolean();
            for (int i = 0; i < 5; i++)
            {
                br.ReadBoolean();
            }

            int count = br.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                CustomEdge edge = new CustomEdge();
                bool isArc = br.ReadByte() == 1;
                br.ReadInt32();
                if (isArc)
                {
                    edge.Info.EdgeType = EdgeType.etCircleArc;
                    edge.Info.CPX = br.ReadDouble();
                    edge.Info.CPY = br.ReadDouble();
                    br.ReadDouble();
                }
                else
                {
                    edge.Info.EdgeType = EdgeType.etLine;
                }
                edge.X1 = br.ReadDouble();
                edge.Y1 = br.ReadDouble();
                br.ReadDouble();
                edge.X2 = br.ReadDouble();
                edge.Y2 = br.ReadDouble();
                br.ReadDouble();
                if (isArc)
                {
                    br.ReadDouble();
                    br.ReadDouble();
                    edge.Info.NormalZ = br.ReadDouble();
                    br.ReadDouble();
                }
                Edges.Add(edge);
            }
        }
    }

    internal class CustomEdge
    {
        public CustomEdgeInfo Info { get; } = new CustomEdgeInfo();
        public double X1 { get; set; }
        public double Y1 { get; set; }
        public double X2 { get; set; }
        public double Y2 { get; set; }
    }

    internal class CustomEdgeInfo
    {
        public EdgeType EdgeType { get; set; }
        public double CPX { get; set; }
        public double CPY { get; set; }
        public double NormalZ { get; set; }
    }
}

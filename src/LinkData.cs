/*
 * Exports a rigid analysis link as a record that holds the positions of its two nodes.
 */
using Tekla.Structures.Analysis;
using Point = Tekla.Structures.Geometry3d.Point;

using System.IO;

namespace TeklaApiDLL
{
    internal class LinkData: ExportData
    {
        private Point startPoint, endPoint;

        internal LinkData(AnalysisNodeLink link, LevelsData levelsData, TargetVersion targetVersion) : base(link, levelsData, targetVersion)
        {
            Category = RevitCategory.OST_RigidLinksAnalytical;
            Name = "RigidLink" + link.ID.ID;
            startPoint = link.StartNode.Position;
            endPoint = link.EndNode.Position;
        }

        internal override void WriteData(BinaryWriter bw)
        {
            // The base record is written first, followed by the start point and then the end
            // point.
            base.WriteData(bw);
            Utils.WritePoint(startPoint, bw);
            Utils.WritePoint(endPoint, bw);
        }
    }
}

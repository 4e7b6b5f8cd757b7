using System.Collections.Generic;
using System.Linq;
using Tekla.Structures;
using Tekla.Structures.Geometry3d;
using TSA = Tekla.Structures.Analysis;

namespace TeklaApiDLL
{
    /// <summary>
    /// One analysis part of a model part: its first bar for members, its first area for slabs and
    /// walls, and the changes found against the file.
    /// </summary>
    internal class AnalPart
    {
        internal AnalPart(TSA.AnalysisPart analysisPart)
        {
            AnalysisPart = analysisPart;
            AnalysisBar = analysisPart.AnalysisBars.FirstOrDefault();
            AnalysisArea = analysisPart.AnalysisAreas.FirstOrDefault();
        }

        public TSA.AnalysisPart AnalysisPart { get; }
        public TSA.AnalysisBar AnalysisBar { get; }
        public TSA.AnalysisArea AnalysisArea { get; }
        public Identifier PartId => AnalysisPart.PartID;
        public Vector UpDirection => AnalysisPart.UpDirection;
        public List<ChangeType> ChangeTypes { get; set; } = new List<ChangeType>();
    }
}

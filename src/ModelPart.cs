using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.Structures;
using TSA = Tekla.Structures.Analysis;
using TSM = Tekla.Structures.Model;

namespace TeklaApiDLL
{
    /// <summary>
    /// One part of the Tekla model with the analysis parts that stand for it, as the Update import
    /// compares it with the file. Only columns, beams, walls and slabs or plates take part; any
    /// other object throws ArgumentException.
    /// </summary>
    internal class ModelPart
    {
        internal ModelPart(Identifier partId, List<TSA.AnalysisPart> analysisParts)
        {
            Part = new TSM.Model().SelectModelObject(partId) as TSM.Part;
            if (Part == null)
                throw new ArgumentException("The analysis parts do not belong to a model part.", nameof(partId));

            ImportableType = Utils.ConvertModelObjectToImportableType(Part);
            if (ImportableType != Importable.Columns && ImportableType != Importable.Beams && ImportableType != Importable.Walls && ImportableType != Importable.SlabsAndPlates)
                throw new ArgumentException("The part is not a column, beam, wall, slab or plate.", nameof(partId));

            string guid = "";
            Part.GetUserProperty(Constants.WorkflowGuidName, ref guid);
            WorkflowGuid = guid ?? "";
            AnalysisParts = analysisParts.Select(x => new AnalPart(x)).ToList();
        }

        public TSM.Part Part { get; }
        public List<ElementImport> RelatedElements { get; set; } = new List<ElementImport>();
        public WorkflowType WorkflowType { get; set; }
        public Importable ImportableType { get; }
        public string WorkflowGuid { get; }
        public List<AnalPart> AnalysisParts { get; }
        public List<ChangeType> ChangeTypes { get; set; } = new List<ChangeType>();
    }
}

/*
 * Writes load records and load-combination entries to a binary stream.
 */
using System.IO;
using Tekla.Structures.Analysis;

namespace TeklaApiDLL
{
    internal class LoadData : ExportData
    {
        protected LoadType loadType;

        internal LoadData(AnalysisObject load, LevelsData levelsData, TargetVersion targetVersion): base(load, levelsData, targetVersion)
        {

        }

        internal override void WriteData(BinaryWriter bw)
        {
            // The load type is written before the base record, and this class never assigns
            // loadType itself.
            bw.Write((int)loadType);
            base.WriteData(bw);
        }
    }

    /// <summary>
    /// Pairs a load case id with its factor, written as an int followed by a double.
    /// </summary>
    internal class LoadCombElement
    {
        private int loadCaseId;
        private double factor;

        internal LoadCombElement(int id, double fact)
        {
            loadCaseId = id;
            factor = fact;
        }

        internal void WriteData(BinaryWriter bw)
        {
            bw.Write(loadCaseId);
            bw.Write(factor);
        }
    }

}

/*
 * Base of all export records: holds the id, category, level and name, and writes them as the
 * common header of each record.
 */
using System.IO;
using System.Linq;

namespace TeklaApiDLL {
    abstract class ExportData {
        public string Id { get; set; }
        public RevitCategory Category { get; set; }
        public int LevelId { get; set; }
        public string Name { get; set; }
        private LevelsData levelsData;
        protected TargetVersion targetVersion;

        internal ExportData(Tekla.Structures.Analysis.AnalysisObject element, LevelsData levelsData, TargetVersion targetVersion) {
            Id = element.ID.ID.ToString();
            this.levelsData = levelsData;
            // GetLevelId reads levelsData, so levelsData must be assigned first.
            LevelId = GetLevelId();
            this.targetVersion = targetVersion;
        }

        internal ExportData(Tekla.Structures.Model.Part element, LevelsData levelsData) {
            Id = element.Identifier.ID.ToString();
            this.levelsData = levelsData;
            LevelId = GetLevelId();
        }

        /// <summary>
        /// Every element gets the first level's Id, or 0 when there are no levels.
        /// </summary>
        private int GetLevelId() {
            if (levelsData.Levels.Count() > 0) {
                return levelsData.Levels[0].Id;
            }

            return 0;
        }

        /// <summary>
        /// Writes the category as an int, then the Id and Name strings, then the level id.
        /// </summary>
        internal virtual void WriteData(BinaryWriter bw) {
            bw.Write((int)Category);
            Utils.WriteStr(Id.ToString(), bw);
            Utils.WriteStr(Name, bw);
            bw.Write(LevelId);
        }
    }
}

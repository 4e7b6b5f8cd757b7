// Stand-in for Tekla Structures, written only from the calls that the TeklaApiDLL plug-in makes.
// It is not Tekla's code: it holds the few root types of namespace Tekla.Structures that the plug-in uses.
using System;

namespace Tekla.Structures
{
    /// <summary>Identifies an object of the model; equal when the IDs are equal.</summary>
    public class Identifier
    {
        public Identifier() { GUID = Guid.Empty; }

        public Identifier(int id) { ID = id; GUID = Guid.Empty; }

        internal Identifier(int id, Guid guid) { ID = id; GUID = guid; }

        public int ID { get; internal set; }

        public Guid GUID { get; internal set; }

        public override bool Equals(object obj)
        {
            return obj is Identifier other && other.ID == ID;
        }

        public override int GetHashCode()
        {
            return ID.GetHashCode();
        }

        public override string ToString()
        {
            return ID.ToString();
        }
    }

    /// <summary>Object types that a filter can ask for.</summary>
    public enum TeklaStructuresDatabaseTypeEnum
    {
        UNKNOWN = 0,
        PART = 1,
        GRID = 2,
    }

    public class TeklaStructuresInfo
    {
        /// <summary>The version of the stand-in host; its first four characters are the year.</summary>
        public static string GetCurrentProgramVersion()
        {
            return "2019.0";
        }
    }
}

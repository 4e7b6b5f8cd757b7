namespace TeklaApiDLL
{
	/// <summary>
	/// The types of objects that can be exported into axis
	/// </summary>
	internal enum Importable { Columns, Beams, Walls, SlabsAndPlates, Supports, Reinforcement, Other };
	/// <summary>
	/// Converts an Importable enum value to a human readable string
	/// </summary>
	static class ImportableExtensions
	{
		/// <summary>
		/// Returns an empty string for a value outside the declared members, so a cast integer
		/// never throws here.
		/// </summary>
		internal static string ToFriendlyString(this Importable importable)
		{
			switch (importable)
			{
				case Importable.Columns: return "Columns";
				case Importable.Beams: return "Beams";
				case Importable.Walls: return "Walls";
				case Importable.SlabsAndPlates: return "Slabs and plates";
				case Importable.Supports: return "Supports";
				case Importable.Reinforcement: return "Reinforcement";
				case Importable.Other: return "Other";
				default: return "";
			}
		}

		/// <summary>
		/// True for columns, beams, reinforcement and other; false only for slabs and plates, walls
		/// and supports.
		/// </summary>
		internal static bool IsSzerkelem(this Importable importable)
		{
			return importable != Importable.SlabsAndPlates && importable != Importable.Walls && importable != Importable.Supports;
		}
	}
}

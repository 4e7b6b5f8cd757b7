/*
 * Maps each ChangeType value to a display label, with a space in the multi-word case and "Other"
 * for any value without a case.
 */
namespace TeklaApiDLL
{
  internal static class ChangeTypeExtensions
  {
    public static string ToFriendlyString(this ChangeType changeType)
    {
      switch (changeType)
      {
        case ChangeType.Geometry:
          return "Geometry";
        case ChangeType.Profile:
          return "Profile";
        case ChangeType.Thickness:
          return "Thickness";
        case ChangeType.Material:
          return "Material";
        case ChangeType.SpringCharacteristics:
          return "Spring characteristics";
        // Any value not listed above, including values added to ChangeType later, falls back to
        // "Other".
        default:
          return "Other";
      }
    }
  }
}

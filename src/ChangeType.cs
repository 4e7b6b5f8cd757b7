namespace TeklaApiDLL
{
  /// <summary>
  /// Kinds of difference between an imported element and the part it replaces.
  /// </summary>
  public enum ChangeType
  {
    /// <summary>
    /// The geometry has changed.
    /// </summary>
    Geometry,
    /// <summary>
    /// The profile has changed.
    /// </summary>
    Profile,
    /// <summary>
    /// The thickness has changed.
    /// </summary>
    Thickness,
    /// <summary>
    /// The material has changed.
    /// </summary>
    Material,
    /// <summary>
    /// The spring characteristics has changed.
    /// </summary>
    SpringCharacteristics,
    /// <summary>
    /// Some other change has occured.
    /// </summary>
    Other
  }

  internal static class ChangeTypeExtensions
  {
    /// <summary>
    /// Any value not listed, including later additions, falls back to "Other".
    /// </summary>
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
        default:
          return "Other";
      }
    }
  }
}

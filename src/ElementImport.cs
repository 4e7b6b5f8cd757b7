/*
 * Holds the shared state of one element being imported, including its reinforcements.
 */
using System.Collections.Generic;
using Tekla.Structures;
using Tekla.Structures.Model;

namespace TeklaApiDLL
{
  /// <summary>
  ///  Base class for elements to be imported.
  ///  Stores import result.
  /// </summary>
  internal abstract class ElementImport
  {
    /// <summary>
    /// These properties are plain auto-properties; nothing shown here sets InsertedId, so it is
    /// presumably assigned after the insertion.
    /// </summary>
    public Identifier InsertedId { get; set; }
    public Importable ImportableType { get; set; }
    public string WorkflowGuid { get; set; }
    public int ElementId { get; set; }
    public int MaterialIndex { get; set; }

    /// <summary>
    /// Starts as an empty list, so callers can add to it without a null check.
    /// </summary>
    public List<UsefulReinforcementImport> Reinforcements { get; set; } = new List<UsefulReinforcementImport>();

    /// <summary>
    /// Subclasses receive the shared material and profile lists; oldPart and rejectedChanges
    /// default to null when there is no existing part to update.
    /// </summary>
    internal abstract void Insert(List<MaterialImport> materials, List<ProfileImport> profiles,
      Part oldPart = null, List<ChangeType> rejectedChanges = null);
    internal abstract string GetMaterialString(List<MaterialImport> materials);
  }
}

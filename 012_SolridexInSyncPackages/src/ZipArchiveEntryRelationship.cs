/*
 * Holds a relationship's id, target mode, target URI and type as a plain serializable data holder.
 */
using System;

namespace Solridex.InSync.Packages
{
  [Serializable]
  public class ZipArchiveEntryRelationship
  {
    public string Id { get; set; }
    public string TargetMode { get; set; }
    public Uri Target { get; set; }
    public string Type { get; set; }
  }
}

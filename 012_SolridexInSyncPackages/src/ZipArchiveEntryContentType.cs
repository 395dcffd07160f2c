/*
 * Pairs an archive entry name with its content type as a plain serializable data holder.
 */
using System;

namespace Solridex.InSync.Packages
{
  [Serializable]
  public class ZipArchiveEntryContentType
  {
    public string EntryName { get; set; }
    public string ContentType { get; set; }
  }
}

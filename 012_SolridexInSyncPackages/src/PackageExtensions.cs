/*
 * Extension helpers for the Solridex.OpenPackagingConventions package. The Try methods skip or
 * return null when a part or relationship is missing, instead of failing. The serialize helpers
 * also reorder delegate arguments from the (stream, model) order used here to the (model, stream)
 * order the library's Serialize expects.
 */
using System;
using System.IO;
using Solridex.OpenPackagingConventions;
using Package = Solridex.OpenPackagingConventions.Package;

namespace Solridex.InSync.Packages
{
  internal static class PackageExtensions
  {
    /// <summary>
    /// Looks the part up by its entry name. A missing part returns null; otherwise the library's
    /// Deserialize reads the part with the given delegate.
    /// </summary>
    public static T TryDeserialize<T>(this Package package, string entryName, Func<Stream, T> deserialize) where T : class
    {
      var srcPart = package.GetPartFromEntryName(entryName);
      if (srcPart != null)
        return Solridex.OpenPackagingConventions.PackageExtensions.Deserialize<T>(package, srcPart, deserialize);

      return null;
    }

    /// <summary>
    /// Same lookup as TryDeserialize, for value types; both a missing part and a delegate result of
    /// null come back as null.
    /// </summary>
    public static T? TryDeserializeStruct<T>(this Package package, string entryName, Func<Stream, T?> deserialize) where T : struct
    {
      var srcPart = package.GetPartFromEntryName(entryName);
      if (srcPart != null)
        return Solridex.OpenPackagingConventions.PackageExtensions.Deserialize<T?>(package, srcPart, deserialize);

      return null;
    }

    public static Uri TryGetRelationshipUri(this Package package, string relationshipType)
    {
      // The type string must be an absolute URI, because new Uri throws UriFormatException for
      // relative text such as "foo".
      var relUri = new Uri(relationshipType);
      var srcRel = package.GetRelationship(relUri);
      if (srcRel == null)
      {
        return null;
      }
      // The target may be relative or absolute; text that is not a valid URI returns null.
      if (Uri.TryCreate(srcRel.Target, UriKind.RelativeOrAbsolute, out var relationshipTargetUri))
      {
        return relationshipTargetUri;
      }
      return null;
    }

    /// <summary>
    /// A null part writes nothing.
    /// </summary>
    public static void TrySerialize<T>(this Package package, Part part, T model, Action<Stream, T> serialize)
    {
      if (part != null)
      {
        Solridex.OpenPackagingConventions.PackageExtensions.Serialize<T>(package, part, model, (m, s) => serialize(s, m));
      }
    }
    /// <summary>
    /// When part is non-null, model must have a value, since reading Value on an empty nullable
    /// throws InvalidOperationException.
    /// </summary>
    public static void TrySerialize<T>(this Package package, Part part, T? model, Action<Stream, T> serialize) where T : struct
    {
      if (part != null)
      {
        Solridex.OpenPackagingConventions.PackageExtensions.Serialize<T>(package, part, model.Value, (m, s) => serialize(s, m));
      }
    }

    /// <summary>
    /// A null targetUri adds nothing. relationshipType must be an absolute URI string.
    /// </summary>
    public static void TryAddRelationship(this Package package, string id, Uri targetUri, string relationshipType, RelationshipMode targetMode)
    {
      if (targetUri != null)
      {
        // The target is stored as its ToString text, which TryGetRelationshipUri parses back.
        var rel = new Solridex.OpenPackagingConventions.Relationship() { Id = id, Target = targetUri.ToString(), Mode = targetMode, Type = new Uri(relationshipType) };
        package.AddRelationship(rel);
      }
    }
  }
}

/*
 * Splits an absolute URI into its scheme/authority/path part, its parsed query parameters and its
 * fragment. TrySplitQuery returns false with every out value null when the input is null, the path
 * part cannot be rebuilt as an absolute URI, or the query parser yields null.
 */
using System;
using System.Collections.Generic;

using Microsoft.Extensions.Primitives;

using Solridex.Core;

namespace Solridex.OAuth2 {

  public static class UriExtensions {

    /// <summary>
    /// Shared empty dictionary for callers that need a query map with no entries.
    /// </summary>
    public static readonly IReadOnlyDictionary<string, IReadOnlyList<string>> EmptyQuery =
      new Dictionary<string, IReadOnlyList<string>>();

    /// <summary>
    /// Extracts the query string and fragment from a uri instance.
    /// </summary>
    public static bool TrySplitQuery(this Uri target, out Uri uri, out ChannelParameters query, out string fragment) {
      if (target == null) {
        uri = null;
        query = null;
        fragment = null;
        return false;
      }

      var maybeFragment = target.Fragment;
      // Uri.Fragment keeps the leading '#', so "#x" becomes "x", while a lone "#" or no fragment
      // gives an empty string.
      if (maybeFragment != null && maybeFragment.Length > 1) {
        fragment = maybeFragment.Substring(startIndex: 1);
      } else {
        fragment = string.Empty;
      }

      var maybeUri = target.GetLeftPart(UriPartial.Path);
      if (maybeUri == null || !Uri.TryCreate(maybeUri, UriKind.Absolute, out uri)) {
        uri = null;
        query = null;
        fragment = null;
        return false;
      }

      var maybeQuery = target.Query;
      // A lone "?" counts as no query and yields ChannelParameters.Empty rather than a parse.
      if (maybeQuery != null && maybeQuery.Length > 1) {
        var d = Microsoft.AspNetCore.WebUtilities.QueryHelpers.ParseQuery(maybeQuery);
        if (d == null) {
          uri = null;
          query = null;
          fragment = null;
          return false;
        }

        query = ChannelParameters.Convert(d, i => i);
      } else {
        query = ChannelParameters.Empty;
      }
      return true;

    }


  }

}

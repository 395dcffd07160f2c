/*
 * Maps a SessionTokenType to its scheme string: Solridex gives "SolridexSession" and Bearer gives
 * "Bearer".
 */
using System;
namespace Solridex.InSync.ServiceProxy.Extensions
{
  using InSync.ServiceProxy.Data;

  public static class SessionTokenTypeExtensions
  {
    public static string ToAuthenticationScheme(this SessionTokenType tokenType)
    {
      switch (tokenType)
      {
        case SessionTokenType.Solridex:
          return "SolridexSession";

        case SessionTokenType.Bearer:
          return "Bearer";
      }

      // Any other value, such as an undefined integer cast to the enum, throws.
      throw new InvalidOperationException("Invalid token type");
    }
  }
}

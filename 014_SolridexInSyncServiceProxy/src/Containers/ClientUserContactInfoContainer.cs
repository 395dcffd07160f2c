using Solridex.ShadowSync.Model;

namespace Solridex.InSync.ServiceProxy.Containers
{
  using System;

  /// <summary>
  /// Pairs a user's contact information with its Uri and its e-mail verification link.
  /// </summary>
  public class ClientUserContactInfoContainer : IContainer<ClientUserContactInfo>
  {
    #region Properties / Public

    public Uri Id { get; set; }

    public ClientUserContactInfo Content { get; set; }

    public Uri EmailVerificationURL { get; set; }

    #endregion
  }
}

using Solridex.ShadowSync.Model;

namespace Solridex.InSync.ServiceProxy.Containers
{
  using System;

  /// <summary>
  /// Pairs the client settings with the Uri that identifies them.
  /// </summary>
  public class ClientSettingsContainer : IContainer<ClientSettings>
  {
    #region Properties / Public

    public Uri Id { get; set; }

    public ClientSettings Content { get; set; }

    #endregion
  }
}

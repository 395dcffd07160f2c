using Solridex.Model.HeaderConfiguration;

namespace Solridex.InSync.ServiceProxy.Containers
{
  using System;

  /// <summary>
  /// Pairs a header configuration with its Uri and its alternate link.
  /// </summary>
  public class HeaderConfigurationContainer : IContainer<Configuration>
  {
    #region Properties / Public

    public Uri Id { get; set; }

    public Configuration Content { get; set; }

    public Uri ConfigurationURL { get; set; }

    #endregion
  }
}

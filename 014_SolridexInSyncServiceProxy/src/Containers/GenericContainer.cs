namespace Solridex.InSync.ServiceProxy.Containers
{
  using System;

  /// <summary>
  /// Pairs any model with the Uri that identifies it.
  /// </summary>
  public class GenericContainer<T> : IContainer<T>
  {
    #region Properties / Public

    public Uri Id { get; set; }

    public T Content { get; set; }

    #endregion
  }
}

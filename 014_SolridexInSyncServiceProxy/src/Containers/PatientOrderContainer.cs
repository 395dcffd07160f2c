/*
 * Pairs a PatientOrder model with its identifying Uri, as an IContainer of PatientOrder.
 */
using Solridex.InSync.ServiceProxy;
using Solridex.ShadowSync.Model;

namespace Solridex.InSync.ServiceProxy.Containers
{
  using System;

  public class PatientOrderContainer : IContainer<PatientOrder>
  {
    #region Properties / Public

    public Uri Id { get; set; }

    public PatientOrder Content { get; set; }

    #endregion
  }
}

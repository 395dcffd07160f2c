/*
 * Pairs a PatientVisit model with its identifying Uri and a separate Uri for its associates.
 */
using Solridex.InSync.ServiceProxy;
using Solridex.ShadowSync.Model;

namespace Solridex.InSync.ServiceProxy.Containers
{
  using System;

  public class PatientVisitContainer : IContainer<PatientVisit>
  {
    #region Properties / Public

    public Uri Id { get; set; }

    public PatientVisit Content { get; set; }

    public Uri AssociatesURL { get; set; }

    #endregion
  }
}

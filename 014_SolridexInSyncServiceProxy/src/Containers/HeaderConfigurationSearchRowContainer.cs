/*
 * Holds one header-configuration search Row with its identifier and links to its alternate view,
 * patient, patient visit and patient order.
 */
using Solridex.InSync.ServiceProxy;
using Solridex.Model.HeaderConfiguration.Searching;

namespace Solridex.InSync.ServiceProxy.Containers
{
  using System;

  public class HeaderConfigurationSearchRowContainer : IContainer<Row>
  {
    #region Properties / Public

    public Uri Id { get; set; }

    public Uri AlternateLink { get; set; }

    public Uri PatientLink { get; set; }

    public Uri PatientVisitLink { get; set; }

    public Uri PatientOrderLink { get; set; }

    public Row Content { get; set; }

    #endregion
  }
}

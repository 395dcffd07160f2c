/*
 * Pairs a Patient model with the Uri that identifies it, as an IContainer of Patient.
 */
using Solridex.InSync.ServiceProxy;
using Solridex.ShadowSync.Model;

namespace Solridex.InSync.ServiceProxy.Containers
{
  using System;

  public class PatientContainer : IContainer<Patient>
  {
    #region Properties / Public

    public Uri Id { get; set; }

    public Patient Content { get; set; }

    #endregion
  }
}

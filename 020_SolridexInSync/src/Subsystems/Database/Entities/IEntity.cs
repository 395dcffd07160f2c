/*
 * Minimal entity contract: a settable Uri identifier, grouped as a serialized property.
 */
using System;

namespace Solridex.InSync.Subsystems.Database.Entities
{
    public interface IEntity
    {
        #region Serialized Properties

        Uri Id { get; set; }

        #endregion
    }
}

/*
 * Pairs a schedule resource Id with a flag marking whether it is selected.
 */
using System;

namespace Solridex.InSync.Subsystems.Preferences
{
    public class UserScheduleResource
    {
        #region Properties

        public Uri ResourceId { get; set; }

        public bool IsSelected { get; set; }

        #endregion Properties
    }
}

/*
 * Keeps, for one user Id, the set of appointment Ids that are hidden.
 */
using System;
using System.Collections.Generic;

namespace Solridex.InSync.Subsystems.Preferences
{
    public class UserHiddenAppointments
    {
        public Uri UserId { get; set; }
        /// <summary>
        /// A HashSet stores each appointment Id only once, and adding an Id already present leaves
        /// the set unchanged.
        /// </summary>
        public HashSet<Uri> Appointments { get; set; }
    }
}

/*
 * Links a user Id to that user's default location Id.
 */
using System;

namespace Solridex.InSync.Subsystems.Preferences
{
    public class UserDefaultLocation
    {
        public Uri UserId { get; set; }

        public Uri LocationId { get; set; }
    }
}

/*
 * Groups a list of UserFavorite entries under one user Id.
 */
using System;
using System.Collections.Generic;

namespace Solridex.InSync.Subsystems.Preferences
{
    public class UserFavorites
    {
        public Uri UserId { get; set; }

        public List<UserFavorite> Favorites { get; set; }
    }
}

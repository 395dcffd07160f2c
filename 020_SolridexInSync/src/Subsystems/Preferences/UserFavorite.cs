using System;

namespace Solridex.InSync.Subsystems.Preferences
{
    /// <summary>
    /// Whether one document type or location is among a user's favorites; a null IsFavorite counts
    /// as a favorite.
    /// </summary>
    public class UserFavorite
    {
        public Uri FavoriteId { get; set; }

        public bool? IsFavorite { get; set; }
    }
}

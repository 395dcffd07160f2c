/*
 * Defines fixed sentinel URIs on one host, plus a check for whether a Uri is one of them.
 */
using System;

namespace Solridex.InSync.Common
{
    public static class Uris
    {
        /// <summary>
        /// Uri's == operator compares addresses by value, so a separately parsed Uri with the same
        /// text matches, while null or any other address returns false. All eight sentinels are
        /// checked.
        /// </summary>
        public static bool Contains(Uri uri)
        {
            return uri == AtomDefault
                || uri == UserDefault
                || uri == ClientDefault
                || uri == WorkstationDefault
                || uri == PromptForValue
                || uri == All
                || uri == None
                || uri == Specific;
        }

        public static readonly Uri AtomDefault = new Uri("http://atom.solridex.com");
        public static readonly Uri UserDefault = new Uri("http://atom.solridex.com/UserDefault");
        public static readonly Uri ClientDefault = new Uri("http://atom.solridex.com/ClientDefault");
        public static readonly Uri WorkstationDefault = new Uri("http://atom.solridex.com/WorkstationDefault");
        public static readonly Uri PromptForValue = new Uri("http://atom.solridex.com/PromptForValue");

        /// <summary>
        /// These three sit beside the defaults, and Contains checks them as well.
        /// </summary>
        public static readonly Uri All = new Uri("http://atom.solridex.com/All");
        public static readonly Uri None = new Uri("http://atom.solridex.com/None");
        public static readonly Uri Specific = new Uri("http://atom.solridex.com/Specific");
    }
}

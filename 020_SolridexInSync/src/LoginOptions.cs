/*
 * Login bit flags. None is 0, and the other values combine with bitwise OR, so both flags together
 * give 3.
 */
using System;

namespace Solridex.InSync
{
    [Flags]
    public enum LoginOptions : uint
    {
        None = 0,
        AttemptAutoLogin = 1 << 0,
        RequireSpecificClient = 1 << 1
    }
}

/*
 * Flags in a byte: Both is Locally | Remotely, value 3; None is 0.
 */
using System;

namespace Loyalty.Mobile.Enums
{
    [Flags]
    public enum DownloadTypes : byte
    {
        None = 0,
        Locally = 1,
        Remotely = 2,
        Both = Locally | Remotely
    }
}

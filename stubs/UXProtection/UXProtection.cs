// Stand-in for the protected drive's registration reader, which is not in this source. There is
// no registered drive to read here, so it always refuses.
using System;

public static class UXProtection
{
    public static string ReadDrive()
    {
        throw new UnauthorizedAccessException("No registered drive.");
    }
}

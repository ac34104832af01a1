/*
 * Starts another program; returns its process id, or 0 when it could not be started.
 */
using System.Diagnostics;

public static class StartExternalProcess
{
    public static int Start(string exe, string args)
    {
        try
        {
            using (Process process = Process.Start(exe, args))
            {
                return process == null ? 0 : process.Id;
            }
        }
        catch
        {
            return 0;
        }
    }
}

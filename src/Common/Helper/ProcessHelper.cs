using System.Diagnostics;

namespace Common.Helper
{
    public static class ProcessHelper
    {
        /// <summary>
        /// Runs the file with the arguments and waits for it
        /// </summary>
        /// <param name="path">the file to run</param>
        /// <param name="arguments">its arguments</param>
        /// <param name="timeout">milliseconds to wait; 0 waits with no limit</param>
        /// <returns>true if it ended within the timeout with exit code 0</returns>
        public static bool ExecuteBatch(string path, string arguments, int timeout)
        {
            using (var process = Process.Start(new ProcessStartInfo(path, arguments) { UseShellExecute = false }))
            {
                if (timeout > 0 && !process.WaitForExit(timeout))
                {
                    process.Kill(true);
                    return false;
                }

                process.WaitForExit();
                return process.ExitCode == 0;
            }
        }
    }
}

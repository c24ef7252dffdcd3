/*
 * Process entry point: marks the thread single-threaded apartment for Windows Forms and returns
 * Main.main's result as the exit code.
 */
using System;

namespace CheckSoftwareSupport
{
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            return CheckSoftwareSupport.Main.main(args);
        }
    }
}

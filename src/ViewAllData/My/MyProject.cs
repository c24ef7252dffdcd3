/*
 * Holds one shared Computer that gives the program file-system and registry access.
 */
using Microsoft.VisualBasic.Devices;

namespace CheckSoftwareSupport.My
{
    internal static class MyProject
    {
        internal static readonly Computer Computer = new Computer();
    }
}

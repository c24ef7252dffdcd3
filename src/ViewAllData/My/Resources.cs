/*
 * Looks up strings by name in the assembly's embedded resource set; GetString returns null when
 * the set lacks that name.
 */
using System.Resources;

namespace CheckSoftwareSupport.My.Resources
{
    internal static class Resources
    {
        private static readonly ResourceManager m_resourceManager = new ResourceManager("CheckSoftwareSupport.My.Resources", typeof(Resources).Assembly);

        internal static string SN_SUPPORTEXPIRED
        {
            get { return m_resourceManager.GetString("SN_SUPPORTEXPIRED"); }
        }
    }
}

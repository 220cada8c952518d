using System;

namespace IEProxySwitch.updates
{
    class Updater
    {
        /// <summary>
        /// True when the given version (from the vendor's page) is newer than this program's.
        /// </summary>
        public static bool isUpdatesAvailable(Version version)
        {
            return version > general.getAPPVersion();
        }
    }
}

using UnityEngine;

namespace Utilities
{
    public static class NetworkUtilities
    {
        /// <summary>
        /// True while the device has a network route; it does not ask any server.
        /// </summary>
        public static bool IsInternetAvailable()
        {
            return Application.internetReachability != NetworkReachability.NotReachable;
        }
    }
}

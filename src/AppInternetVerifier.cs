/*
 * Adapts the network verification singleton to IInternetVerifier. Only a VERIFIED_ONLINE result
 * reports online, and every other state reports offline.
 */
using MelriTix;
using MelriTix.Interfaces;

public class AppInternetVerifier : IInternetVerifier
{
    public TELDETORNetworkStateType GetNetworkState()
    {
        if (NetworkInternetVerification.instance.VerifyInternetAvailability() == NetworkInternetVerification.NET_STATES.VERIFIED_ONLINE)
        {
            return TELDETORNetworkStateType.TELDETOR_NETWORK_VERIFIED_ONLINE;
        }
        return TELDETORNetworkStateType.TELDETOR_NETWORK_VERIFIED_OFFLINE;
    }
}

/*
 * Reports the device offline only when Unity says no network is reachable; carrier data and local
 * network both count as verified online.
 */
using MelriTix;
using MelriTix.Interfaces;
using UnityEngine;

public class DefaultInternetVerifier : IInternetVerifier
{
    public TELDETORNetworkStateType GetNetworkState()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
            return TELDETORNetworkStateType.TELDETOR_NETWORK_VERIFIED_OFFLINE;

        return TELDETORNetworkStateType.TELDETOR_NETWORK_VERIFIED_ONLINE;
    }
}

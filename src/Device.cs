/*
 * Exposes a phone flag and whether the network is reachable.
 */
using UnityEngine;

public static class Device
{
    public const bool phone = false;

    public static bool InternetConnection => Application.internetReachability != NetworkReachability.NotReachable;
}

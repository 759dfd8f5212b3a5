/* Stand-in for Windows' wininet.dll under Mono: InternetGetConnectedState is true
   when a network interface other than loopback is up and running. */
#include <ifaddrs.h>
#include <net/if.h>

int InternetGetConnectedState(int *flags, int reserved)
{
    struct ifaddrs *interfaces, *item;
    int connected = 0;
    *flags = 0;
    if (getifaddrs(&interfaces) != 0)
    {
        return 0;
    }
    for (item = interfaces; item; item = item->ifa_next)
    {
        if ((item->ifa_flags & (IFF_UP | IFF_RUNNING | IFF_LOOPBACK)) == (IFF_UP | IFF_RUNNING))
        {
            connected = 1;
        }
    }
    freeifaddrs(interfaces);
    return connected;
}

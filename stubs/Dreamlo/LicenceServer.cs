// Stand-in for the dreamlo licence server that redeems the game's serial codes: it accepts no code.
// WWW hands it every request for its host before any setting or network is consulted, and each
// one is answered with a refusal.
using System;
using System.Text;

namespace Dreamlo
{
    static class LicenceServer
    {
        const string HostName = "dreamlo.com";

        public static bool Serves(string url) => Uri.TryCreate(url, UriKind.Absolute, out var uri) && uri.Host == HostName;

        public static byte[] Answer() => Encoding.UTF8.GetBytes("ERROR|Invalid code");
    }
}

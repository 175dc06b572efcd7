// The start: boots the game's project context on the stand-in host.
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        Host.Reset();
        Host.RunFrames(1);
        Debug.Log("host started");
    }
}

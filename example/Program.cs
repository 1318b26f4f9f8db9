using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The start: boots the game as Unity would (project context, logo scene), answers the logo
/// windows as a user would with the age given on the command line, and runs until the main menu
/// has loaded. The stand-in ad server serves the ad configs and images meanwhile, and the stand-in
/// time server answers TimeService's request for the current UTC time.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        var age = args.Length > 0 ? int.Parse(args[0]) : 30;
        using var adServer = AdServerStandIn.LocalAdServer.Start();
        using var timeServer = TimeServerStandIn.LocalTimeServer.Start();
        GameBoot.Boot();
        var loaded = GameBoot.PlayLogo(age);
        Console.WriteLine(loaded
            ? $"Main menu loaded after {Time.time:0.0} s of game time."
            : $"Stopped in scene {SceneManager.GetActiveScene().name}: the main menu did not load.");
        foreach (var exception in EngineHost.Exceptions)
        {
            Console.WriteLine(exception);
        }

        return loaded && EngineHost.Exceptions.Count == 0 ? 0 : 1;
    }
}

using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// The two levels that only the cheat panel's level list reaches: the spark-catching mini-game
/// (CatchSparksController, the Sparkle prefab, DustCleaner) with the part reward popup it opens,
/// and the full-screen wash (FullScreenWashConroller).
/// </summary>
public static class MiniGameScenes
{
    /// <summary>The spark-catching scene that loaded last.</summary>
    public static CatchSparksScene CatchSparks { get; private set; }

    /// <summary>The full-screen wash scene that loaded last.</summary>
    public static FullScreenWashScene FullScreenWash { get; private set; }

    public static void Register()
    {
        var spark = Prefabs.Create<Sparkle>("Sparkle");
        GameBoot.SceneBuilders[LevelId.CatchSparks.ToString()] = root => CatchSparks = new CatchSparksScene(root, spark);
        GameBoot.SceneBuilders[LevelId.FullScreenWash.ToString()] = root => FullScreenWash = new FullScreenWashScene(root);
    }
}

/// <summary>
/// The spark game: two spark areas, the dust cleaner (pipe, glass, storage), the progress bar and
/// the UI locker. Three catches win; at most two sparks wait on screen; each lives 4 to 6 s.
/// </summary>
public class CatchSparksScene
{
    public const int CatchesToWin = 3;
    public const float BarMaxX = 6;

    public readonly CatchSparksController Controller;
    public readonly DustCleaner Cleaner;
    public readonly List<Transform> Areas = new List<Transform>();
    public readonly Transform BarMask;
    public readonly TextMeshPro BarLabel;

    public CatchSparksScene(Transform root, Sparkle sparkPrefab)
    {
        Cleaner = Prefabs.CreateObject<DustCleaner>("DustCleaner", root);
        GameBoot.SetField(Cleaner, "_storageSize", new Vector2(2, 1));
        GameBoot.SetField(Cleaner, "_maxSpeed", 0.02f);
        GameBoot.SetField(Cleaner, "_sparkleEndPath", new List<Transform> { Point("PathA", Cleaner.transform, 1, 1), Point("PathB", Cleaner.transform, 0, 0) });

        Controller = GameBoot.Add<CatchSparksController>("CatchSparksController", root);
        GameBoot.SetField(Controller, "_miniGame", MiniGameId.CatchSparks);
        GameBoot.SetField(Controller, "_gameActionId", GameActionId.MiniGame);
        GameBoot.SetField(Controller, "_catshesToWin", CatchesToWin);
        GameBoot.SetField(Controller, "_sparksMaxCountInScreen", 1);
        GameBoot.SetField(Controller, "_lifeTimeRange", new Vector2(4, 10));
        GameBoot.SetField(Controller, "_delayBeforeSpawn", 0.5f);
        GameBoot.SetField(Controller, "_progressBarMaxXpos", BarMaxX);
        GameBoot.SetField(Controller, "_sparkPrefab", sparkPrefab);
        GameBoot.SetField(Controller, "_dustCleaner", Cleaner);
        Areas.Add(Point("AreaLeft", root, -10, 0));
        Areas.Add(Point("AreaRight", root, 10, 0));
        GameBoot.SetField(Controller, "_sparkleAreas", Areas);
        BarMask = Point("ProgressBarMask", root, 0, 5);
        GameBoot.SetField(Controller, "_progressBarMask", BarMask);
        BarLabel = GameBoot.Add<TextMeshPro>("ProgressBarLabel", root);
        GameBoot.SetField(Controller, "_progressBarLabel", BarLabel);
        Prefabs.Fill(Controller, 1);
    }

    /// <summary>The sparks on screen in the areas (caught ones have left them).</summary>
    public List<Sparkle> Sparks()
    {
        var sparks = new List<Sparkle>();
        Areas.ForEach(a => sparks.AddRange(a.GetComponentsInChildren<Sparkle>()));
        return sparks;
    }

    private static Transform Point(string name, Transform parent, float x, float y)
    {
        var point = new GameObject(name).transform;
        point.SetParent(parent, false);
        point.localPosition = new Vector3(x, y, 0);
        return point;
    }
}

/// <summary>
/// The full-screen wash: the render camera and the watching camera, the dirt layer, the canvas,
/// the brush with its mesh, and three game icons under the dirt.
/// </summary>
public class FullScreenWashScene
{
    public readonly FullScreenWashConroller Controller;
    public readonly List<GameObject> Icons = new List<GameObject>();
    public readonly Camera Watcher;

    public FullScreenWashScene(Transform root)
    {
        Controller = GameBoot.Add<FullScreenWashConroller>("FullScreenWashConroller", root);
        Watcher = GameBoot.Add<Camera>("Watcher", root);
        Watcher.transform.position = new Vector3(0, 0, -10);
        GameBoot.SetField(Controller, "_watcher", Watcher);
        for (var i = 0; i < 3; i++)
        {
            var icon = new GameObject("Icon" + i);
            icon.transform.SetParent(root, false);
            Icons.Add(icon);
        }

        GameBoot.SetField(Controller, "_gameIcons", Icons);
        Prefabs.Fill(Controller, 1);
    }
}

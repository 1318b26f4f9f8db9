/*
 * Game action that starts at the base fixing room and chooses which appliance is repaired next.
 * The constructor fills a table pairing each appliance with its main mini-game. GenerateMiniGame
 * draws a main mini-game and an appliance that differ from the ones stored last in PlayerPrefs,
 * stores the new ones and switches LevelId to the item preview. GetPreviewPath only names the
 * drawn appliance after GenerateMiniGame has run. GenerateFinalMiniGame sends the action to the
 * heli wash room instead.
 */
using System.Linq;
using UnityEngine;
using Zenject;

public class ActMiniGame : BaseGameAction
{
    private System.Collections.Generic.List<LevelId> _miniGames;
    [Inject] private readonly CheatPanel _cheatPanel;
    [Inject] private readonly LevelChanger _levelChanger;

    private System.Collections.Generic.List<ApplianceDependense> _applianceDependences =
        new System.Collections.Generic.List<ApplianceDependense>();

    private ApplianceId _currentAppliance;

    private MiniGameId _currentMainMiniGame;

    public ActMiniGame(LevelChanger levelChanger)
        : base(LevelId.BaseFixingRoom, levelChanger)
    {
        _applianceDependences.Add(new ApplianceDependense(ApplianceId.E_CoffeeMachine,
            MiniGameId.BaseFixingRoom));
        _applianceDependences.Add(new ApplianceDependense(ApplianceId.E_Console,
            MiniGameId.BaseFixingRoom));
        _applianceDependences.Add(new ApplianceDependense(ApplianceId.E_Microwave,
            MiniGameId.BaseFixingRoom));
        _applianceDependences.Add(new ApplianceDependense(ApplianceId.E_Teapot,
            MiniGameId.BaseFixingRoom));
        _applianceDependences.Add(new ApplianceDependense(ApplianceId.E_TV,
            MiniGameId.BaseFixingRoom));
    }

    public string GetPreviewPath()
    {
        // The enum prints by name, so E_TV yields "Appliances/E_TV"; before any draw the field
        // holds the enum's default value.
        return $"Appliances/{_currentAppliance}";
    }

    public void GenerateMiniGame()
    {
        // Distinct mini-game ids from the table; with every appliance mapped to BaseFixingRoom
        // this list has one entry.
        var allMainMiniGames = new System.Collections.Generic.List<MiniGameId>();
        foreach (var dependence in _applianceDependences)
            if (!allMainMiniGames.Contains(dependence.MiniGameId))
                allMainMiniGames.Add(dependence.MiniGameId);

        var allAppliances = new System.Collections.Generic.List<ApplianceId>();
        foreach (var dependence in _applianceDependences)
            if (!allAppliances.Contains(dependence.ApplianceId))
                allAppliances.Add(dependence.ApplianceId);

        // On first run the stored value is 0 cast to the enum. With only one main mini-game,
        // excluding the last one leaves nothing, so that one is drawn again.
        var lastMainMiniGame = (MiniGameId) PlayerPrefs.GetInt("LastMainMiniGame");
        var otherMainMiniGames = allMainMiniGames.Where(mainMg => mainMg != lastMainMiniGame).ToList();
        lastMainMiniGame = (otherMainMiniGames.Count > 0 ? otherMainMiniGames : allMainMiniGames).GetRandomItem();
        PlayerPrefs.SetInt("LastMainMiniGame", (int) lastMainMiniGame);

        var lastAppliance = (ApplianceId) PlayerPrefs.GetInt("LastAppliance");
        // With the five table appliances the draw is from the other four. For example, after E_TV
        // it picks among coffee machine, console, microwave and teapot.
        lastAppliance = allAppliances.Where(appliance => appliance != lastAppliance)
            .ToList().GetRandomItem();
        PlayerPrefs.SetInt("LastAppliance", (int) lastAppliance);
        _currentAppliance = lastAppliance;
        _currentMainMiniGame = lastMainMiniGame;
        // Moving the action to the preview level happens only after both choices are saved.
        LevelId = LevelId.FixingItemPreview;
    }

    public void GenerateFinalMiniGame()
    {
        LevelId = LevelId.HeliWashRoom;
    }
}

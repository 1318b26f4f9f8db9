using System.Globalization;
using Advertisment;
using Logo.DefaultScreens;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartShowsTheLogoAsksTheAgeAndTermsThenLoadsTheMainMenuWithoutLoadScreen()
    {
        var container = GameBoot.Boot();
        var loadscreen = container.Resolve<LoadscreenManager>();
        EngineHost.RunFrames(2);
        Assert.Equal(LevelId.Logo.ToString(), SceneManager.GetActiveScene().name);
        Assert.False(GameBoot.GetWindow(GameBoot.Logo.AgeWindow).activeSelf);

        EngineHost.RunUntil(() => GameBoot.GetWindow(GameBoot.Logo.AgeWindow).activeSelf, 300);
        Assert.True(Time.time > 2f);
        var sawLoadScreen = false;
        Assert.True(EngineHost.RunUntil(() =>
        {
            GameBoot.Logo.Answer(9);
            sawLoadScreen |= loadscreen.IsLoadScreenShowed;
            return SceneManager.GetActiveScene().name == LevelId.MainMenu.ToString();
        }, 600));

        Assert.False(sawLoadScreen);
        Assert.Equal(9, PlayerPrefs.GetInt("USER_AGE"));
        Assert.True(container.Resolve<COPPA>().IsUnderAge);
        Assert.False(PlayerPrefs.GetInt("TERMSOFUSE_ANSWERED", 1) == 1);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void StoredAgeSkipsTheAgeWindowAndConsentIsAskedWhereTheRegionNeedsIt()
    {
        var culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            var container = GameBoot.Boot(() => PlayerPrefs.SetInt("USER_AGE", 30));
            var consentShown = false;
            var ageShown = false;
            Assert.True(EngineHost.RunUntil(() =>
            {
                ageShown |= GameBoot.GetWindow(GameBoot.Logo.AgeWindow).activeSelf;
                consentShown |= GameBoot.GetWindow(GameBoot.Logo.ConsentWindow).activeSelf;
                GameBoot.Logo.Answer(30);
                return SceneManager.GetActiveScene().name == LevelId.MainMenu.ToString();
            }, 600));

            Assert.False(ageShown);
            Assert.True(consentShown);
            Assert.True(container.Resolve<IAskForConsent>().ConsentResult);
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }
}

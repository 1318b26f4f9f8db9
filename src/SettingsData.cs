/*
 * Serializable tutorial timing values in seconds, read by TutorialController through GameData.
 */
using System;

[Serializable]
public class SettingsData
{
    public float DelayBeforeShowTutorial;
    public float TutorialShowTime;
}

/// <summary>
/// The kinds of sound, each switched on and off on its own. The names are the AudioMixer group
/// names in Sounds/MasterMixer (SoundItemPoolObject looks the group up by ToString()).
/// </summary>
public enum SoundGroup
{
    Sfx,
    Music,
    Voice
}

/// <summary>
/// What a stop or volume request matches playing sounds by: the sound's key (its SoundId) or the
/// tag it was started with.
/// </summary>
public enum SoundKeyType
{
    key,
    tag
}

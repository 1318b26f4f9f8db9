/*
 * Plays background music in an endless chain. On start it stops the music group and waits half a
 * second. It then plays a track whose completion callback calls the same method again to pick the
 * next one. With more than one track, the previous track is left out of the draw, so no track
 * plays twice in a row.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;

public class BGMusicController : MonoBehaviour
{
    [SerializeField] private List<string> _bgMusic = new() { "bgMusic1", 
                                                             "bgMusic2",
                                                             "bgMusic3",
                                                             "bgMusic4",};
    [Inject] private readonly SoundManager _soundManager;
    
    /// <summary>
    /// Last track played. It starts empty, so the first draw can pick any entry.
    /// </summary>
    private string _cachedMusic = "";
    
    private void Start()
    {
        _soundManager.StopSoundGroup(SoundGroup.Music);
        Invoke(nameof(PlayCommonBgMusic), 0.5f);
    }

    private void PlayCommonBgMusic()
    {
        if (_bgMusic.Count > 1)
        {
            // Leaves out the last track. For example, with two entries and "bgMusic1" just played,
            // "bgMusic2" is the only candidate.
            var randomMusic = _bgMusic.FindAll(a =>a != _cachedMusic).GetRandomItem();
            
            _soundManager.PlaySound(randomMusic, SoundGroup.Music, SoundManager.MusicTag, false, false, PlayCommonBgMusic);
            
            _cachedMusic = randomMusic;
            
            ("PlayMusic" + randomMusic).LogEditor(Color.green);
            
        }
        else
        {
            _soundManager.PlaySound(_bgMusic[0], SoundGroup.Music, SoundManager.MusicTag, false, false, PlayCommonBgMusic);
            "PlayMusic".LogEditor(Color.green);
        }
    }
}

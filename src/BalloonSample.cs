/*
 * Gives one balloon its look and its burst. On start it paints the first sprite a random color
 * from the list and gives the burst particles the same start color. Kill marks the balloon killed,
 * plays the burst, scales the first sprite up, plays the pop sound and fades every sprite out over
 * 0.1 seconds.
 */
using System.Collections.Generic;
using DG.Tweening;
using SVGImporter;
using UnityEngine;
using Zenject;
using Random = UnityEngine.Random;

public class BalloonSample : MonoBehaviour
{
    [Inject] private readonly SoundManager _soundManager;

    [SerializeField] private List<SVGRenderer> _balloonSprites;
    [SerializeField] private ParticleSystem _balloonExplosion;

    [SerializeField] private List<Color> _balloonColors;
    
    private bool _isKilled;
        
    public bool IsKilled
    {
        get { return _isKilled; }
    }

    void Start()
    {
        // Only the first sprite is recolored here; the other sprites keep their own colors but
        // still fade in ShowAnim.
        _balloonSprites[0].color = _balloonColors.GetRandomItem();
        var main = _balloonExplosion.main;
        main.startColor = _balloonSprites[0].color;
    }

    public void Kill()
    {
        ShowAnim();
    }
    
    private void ShowAnim()
    {
        _isKilled = true;
        
        _balloonExplosion.Play();
        _balloonSprites[0].transform.DOScale(new Vector3(1.2f, 1.2f, 1f), .1f);
        _soundManager.PlaySfx("s_simpleObstacle_balloon_kill", "", null, false, false);
        
        foreach (var sprite in _balloonSprites)
        {
            // Only alpha is tweened: the setter rebuilds the color from the sprite's current RGB,
            // so each sprite keeps its hue while fading from its present alpha to 0.
            DOTween.To(() => sprite.color.a, (float newAlpha) => sprite.color = new Color(
                sprite.color.r, 
                sprite.color.g, 
                sprite.color.b, 
                newAlpha), 0f, .1f);
        }
    }
}

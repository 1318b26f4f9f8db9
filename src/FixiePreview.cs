/*
 * Presents a chosen friend in a preview scene and takes it away again. Init applies the palette
 * matching the friend and starts Show, which brings the friend to _fixieWp and animates
 * background, rays and name label. HidePreview plays Hide, which reverses those steps and fades
 * the friend remembered by Init. In edit mode, Update lets a palette be applied by index from the
 * inspector.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Localization;
using SVGImporter;
using TMPro;
using UnityEngine;
using Zenject;

[ExecuteInEditMode]
public class FixiePreview : MonoBehaviour
{
    [Inject] private readonly ILocalizationController _localizationController;
    [Inject] private readonly SoundManager _soundManager;
    
    [SerializeField] private Transform _fixieWp;
    [SerializeField] private TextMeshPro _tmpLabelName;
    [SerializeField] private SpriteRenderer _bg;
    [SerializeField] private SVGRenderer _rays;
    [SerializeField] private SVGRenderer _frame;
    [SerializeField] private SVGRenderer _labelName;
    [SerializeField] private List<PreviewPallete> _palletes;
    [Header("For Editor mode only")]
    [SerializeField] private int _currentPallete;
    [SerializeField] private bool _setPallete;

    private ButtonCumFriend _currentFriend;

    /// <summary>
    /// Uses the palette whose FiendId matches the friend; if none matches, colours and name stay as
    /// they were and the friend keeps its collider, yet it is still the friend that HidePreview hides.
    /// </summary>
    public void Init(ButtonCumFriend friend)
    {
        gameObject.SetActive(true);
        _currentFriend = friend;
        foreach (var pallete in _palletes)
        {
            if (pallete.FiendId == friend.FriendId)
            {
                _bg.color = pallete.BgColor;
                _rays.color = pallete.RaysColor;
                _frame.color = pallete.FrameColor;
                _labelName.color = pallete.LabelNameColor;
                _tmpLabelName.text = _localizationController.GetText("Fixie.Name." + friend.FriendId);
                friend.SetColliderState(false);
                break;
            }
        }
                
        StartCoroutine(Show(friend));
    }

    public void HidePreview()
    {
        StartCoroutine(Hide());
    }

    public void Update()
    {
        if (Application.isPlaying)
        {
            return;
        }

        // One-shot editor switch: ticking _setPallete applies palette _currentPallete and unticks
        // it; an index past the list is ignored and the switch stays ticked.
        if (_setPallete && _currentPallete < _palletes.Count)
        {
            _setPallete = false;
            _bg.color = _palletes[_currentPallete].BgColor;
            _rays.color = _palletes[_currentPallete].RaysColor;
            _frame.color = _palletes[_currentPallete].FrameColor;
            _labelName.color = _palletes[_currentPallete].LabelNameColor;
            _tmpLabelName.text = _palletes[_currentPallete].Name;
        }
    }

    private IEnumerator Show(ButtonCumFriend friend)
    {
        // The friend jumps to the waypoint's depth first, so the later move only travels in x and
        // y.
        friend.transform.position = new Vector3(friend.transform.position.x, friend.transform.position.y,
            _fixieWp.position.z);
        // The background snaps to transparent, then fades in over 0.2 s before the sound and the
        // move start.
        _bg.SetAlpha(0, 0);
        _bg.SetAlpha(1, 0.2f);
        yield return new WaitForSeconds(0.2f);
        
        _soundManager.PlaySfx("s_fixikChoosed");
        
        friend.transform.DOMove(_fixieWp.position, 0.5f);
        friend.transform.DOScale(Vector3.one * 1.3f, 0.5f);
        // The rays' tweens of an earlier showing are killed first, so spins do not stack.
        _rays.transform.DOKill();
        _rays.transform.DOScale(Vector3.one * 10, 0.5f).SetEase(Ease.OutBack);
        // Speed-based, so 20 is degrees per second: one full clockwise turn takes 360 / 20 = 18 s,
        // looping until the tween is killed.
        _rays.transform.DOLocalRotate(Vector3.forward * (-360), 20, RotateMode.LocalAxisAdd).SetSpeedBased().SetEase(Ease.Linear)
            .SetLoops(-1, LoopType.Restart);
        yield return new WaitForSeconds(0.5f);
        _labelName.transform.DOScale(Vector3.one * 2.7f, 0.5f).SetEase(Ease.OutBack);
        
        yield return new WaitForSeconds(2f);
    }

    private IEnumerator Hide()
    {
        // The label shrinks first; 0.1 s later the rays shrink, the frame grows, the friend's
        // meshes fade and the background fades out over 2 s.
        _labelName.transform.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack);
        yield return new WaitForSeconds(0.1f);
        _rays.transform.DOScale(Vector3.zero, 0.15f).SetEase(Ease.InBack);
        _frame.transform.DOScale(Vector3.one * 20, 0.5f);
        // _currentFriend comes from Init, so HidePreview needs an earlier Init.
        _currentFriend.Hide();
        _bg.SetAlpha(0, 2f);
    }
}

[System.Serializable]
public class PreviewPallete
{
    /// <summary>
    /// Shown as the label only by the editor-mode Update; Init uses the localized name instead.
    /// </summary>
    public string Name;
    public FixiFriendId FiendId;
    public Color BgColor;
    public Color RaysColor;
    public Color LabelNameColor;
    public Color FrameColor;
}

/*
 * Slides the character's local Y to 0 over _showTime seconds when shown. Once the slide completes,
 * it plays a random voice clip from its list through the injected sound manager. The Animator is
 * fetched on Awake and exposed to other code.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

public class Npc2D : MonoBehaviour
{
    [SerializeField]
    private NpcId _npcId;
    public NpcId NpcId => _npcId;

    [SerializeField]
    private float _showTime;

    [SerializeField]
    private List<string> _voiceSpeechList;

    [Inject]
    private readonly GameData _gameData;

    [Inject]
    private readonly SoundManager _sndManager;

    private Animator _animator;
    public Animator Animator => _animator;

    private void Awake()
    {
        _animator = GetComponent<Animator>();
    }

    public void Show()
    {
        transform.DOLocalMoveY(0, _showTime).OnComplete(Say);
    }

    public void Say()
    {
        _sndManager.PlayVoice(_voiceSpeechList.GetRandomItem());
    }
}

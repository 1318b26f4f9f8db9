/*
 * A Zenject-initialised service holding a persisted flag for whether voting is still offered.
 * Initialize creates the flag under an encoded key, so it must run before RateNow. RateNow sets
 * the flag to false and opens the voting URL.
 */
using Common.ContentService;
using UnityEngine;
using Zenject;

public class RateController : IInitializable
{
    public SerializedPrefsBool IsVotingAvailable;
    [Inject] private readonly IContentService _contentService;
    [Inject] private readonly IParentalControl _parentalControl;
    [Inject] private readonly IOSNativeReview _iosNativeReview;
    
    public void Initialize()
    {
        IsVotingAvailable = 
            new SerializedPrefsBool("RateController.IsVotingAvailibale_01".EncryptToBase64(), true);
    }

    public void RateNow()
    {
        Transition();
    }

    private void Transition()
    {
        IsVotingAvailable.Value = false;
        Application.OpenURL(ServicesIds.VotingURL);
    }
}

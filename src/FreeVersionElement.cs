/*
 * Hides this object when in-app purchases are disabled or everything is unlocked. It checks at
 * Start and again whenever the content service raises OnUnlockAll.
 */
using UnityEngine;
using Common.ContentService;
using Zenject;


public class FreeVersionElement : MonoBehaviour {

	[Inject] private IContentService _contentService;
		
	void OnEnable() {
		_contentService.OnUnlockAll += CheckFullVersion;
	}

	void OnDisable() {
		_contentService.OnUnlockAll -= CheckFullVersion;
	}

	void Start() {
		CheckFullVersion ();
	}

	/// <summary>
	/// Only ever deactivates; deactivating also runs OnDisable, which drops the subscription.
	/// </summary>
	void CheckFullVersion() {
		if (!_contentService.InAppsEnabled || _contentService.IsUnlockAll) {
			gameObject.SetActive (false);
		}
	}
}

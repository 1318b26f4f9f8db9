/*
 * Each time the label is enabled, it writes a version text. The text combines the app version, the
 * lowercased first letter of the content service's build type, the cached resource version and a
 * debug marker.
 */
using Common.ContentService;
using TMPro;
using UnityEngine;
using Zenject;

public class BuildVersionLabel : MonoBehaviour
{
    [Inject]
    private readonly IContentService _contentService;
    [SerializeField]
    private TMP_Text _textMesh;

    private void OnEnable()
    {
        // Example: app version 1.2 with a build type named Release gives "1.2r".
        var apkState = string.Format("{0}{1}", Application.version, _contentService.BuildType.ToString().ToLower()[0]);
        var version = string.Format("{0}{1}", BuildVersionHolder.GetVersion(), Debug.isDebugBuild ? "d" : string.Empty);
        // Continuing the example, a resource version of 5 in a debug build gives "v1.2r(5d)".
        _textMesh.text = string.Format("v{0}({1})", apkState, version);
        
    }
}

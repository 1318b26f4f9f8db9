/*
 * Base for native ad views that MediationNativeAdsView shows with network-specific arguments and
 * hides.
 */
using UnityEngine;

namespace Advertisment.Mediation.Adapters
{
    public abstract class AbstractNativeAdsView : MonoBehaviour
    {
        public abstract void Show(params object[] args);

        public abstract void Hide();
    }
}

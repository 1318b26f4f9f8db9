/*
 * Registers as the Crosspromo mediation network and initializes the injected CrosspromoContoller
 * on Awake, the controller type the cross-promo zones and views also inject for readiness and
 * sprites.
 */
using UnityEngine;
using Zenject;
using Advertisment.Mediation.Crosspromo;

namespace Advertisment.Mediation.Adapters.Crosspromo
{
    public class CrosspromoAdapter : AbstractMediationNetworkAdapter
    {
        [Inject]
        private readonly CrosspromoContoller _crosspromoContoller;

        public override MediationNetwork Network
        {
            get
            {
                return MediationNetwork.Crosspromo;
            }
        }

        private void Awake()
        {
            _crosspromoContoller.Init();
        }
    }
}

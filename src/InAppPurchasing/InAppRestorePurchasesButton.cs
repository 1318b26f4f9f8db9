/*
 * Restore button: it hides itself on Awake and, when pressed, asks the controller to restore
 * without a failure callback, so a lost connection gives no message.
 */
using Zenject;

namespace InAppPurchasing
{
    public class InAppRestorePurchasesButton : AbstractButton
    {
        [Inject] protected readonly InAppController _inAppController;
        
        protected override void Awake()
        {
            base.Awake();
            gameObject.SetActive(false);
        }

        protected override void ButtonAction()
        {
            _inAppController.RestorePurchases();
        }
    }
}

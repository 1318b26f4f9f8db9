/*
 * Store whose purchase and restore calls do nothing, so it never raises any event.
 */
namespace InAppPurchasing
{
    public class DisabledStore : AbstractStore
    {
        public override void PurchaseProduct(InAppProduct productType)
        {
        }

        public override void RestorePurchases()
        {
        }
    }
}

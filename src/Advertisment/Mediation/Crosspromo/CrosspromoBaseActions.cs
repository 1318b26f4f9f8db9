/*
 * Carries out the action attached to closing a crosspromo banner: opening a link, buying an in-app
 * product by id, or showing a popup. Each action is virtual so a subclass can replace it, and a
 * null action data or an empty id does nothing.
 */
using InAppPurchasing;
using UnityEngine;
using Zenject;

namespace Advertisment.Mediation.Crosspromo
{
    public class CrosspromoBaseActions
    {
        [Inject] private readonly InAppController _inAppController;
        
        [Inject] private readonly InAppDictionary _inAppDictionary;
        
        public void BannerCloseClick(CrosspromoCloseActionData closeActionData)
        {
            if (closeActionData == null)
                return;
            
            // Any action type other than these three is ignored.
            switch (closeActionData.ActionType)
            {
                case CrosspromoCloseActionType.Url:
                    OpenUrl(closeActionData.Url);
                    break;
                case CrosspromoCloseActionType.InApp:
                    // For this action type the Url field holds the in-app product id.
                    StartInApp(closeActionData.Url);
                    break;
                case CrosspromoCloseActionType.Popup:
                    OpenPopup();
                    break;
            }
        }

        protected virtual void OpenUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
                return;
            
            Application.OpenURL(url);
        }

        protected virtual void StartInApp(string inAppId)
        {
            if (string.IsNullOrEmpty(inAppId))
                return;

            var inAppData = _inAppDictionary.GetProductDataByInAppId(inAppId);
            // An id unknown to the dictionary returns without starting a purchase.
            if (inAppData == null)
                return;
            
            // No completion callback is passed to the purchase.
            _inAppController.PurchaseProduct(inAppData.InApp, null);
        }
        
        protected virtual void OpenPopup()
        {
            throw new System.NotImplementedException();
        }
    }
}

/*
 * Single entry point for purchases: it picks the real or emulated IStore, forwards that store's
 * events through its own events, and shows the connection screen while the store reports a
 * connection. Purchase and restore calls first go through the internet check, and the dialog
 * properties build localized message boxes for purchase outcomes.
 */
using System;
using System.Collections.Generic;
using Localization;
using UnityEngine;
using UnityEngine.Purchasing;
using Zenject;
using Debug = UnityEngine.Debug;

namespace InAppPurchasing
{
    public class InAppController : MonoBehaviour
    {
        /// <summary>
        /// Start with empty handlers so the forwarding handlers can Invoke them without a null
        /// check.
        /// </summary>
        public event Action OnProductListReceived = () => { };
        public event Action<InAppProduct> OnPurchaseSuccesses = (inAppProduct) => { };
        public event Action OnPurchaseCancel = () => { };
        public event Action<bool> OnConnectionStateChange = (state) => { };
        
        /// <summary>
        /// These ids must match the WithId bindings in InAppPurchasingInstaller, or the two
        /// injected stores won't resolve.
        /// </summary>
        public const string EmulationStoreId = "EmulationStore";
        public const string RealStoreId = "RealStore";

        [Inject(Id = RealStoreId)] private readonly IStore _realStore;
        [Inject(Id = EmulationStoreId)] private readonly IStore _emulationStore;
        [Inject] private readonly IDebugService _debugService;
        [Inject] private readonly InAppDictionary _inAppDic;
        [Inject] private readonly ILocalizationController _localizationController;
        [Inject] private readonly IInternetConnection _internetConnection;

        [SerializeField] private GameObject _connectionToStoreScreen;

        private bool _isEmulationActive;

        /// <summary>
        /// The setter detaches handlers from the current Store, changes the flag, and then attaches
        /// them to the store the flag now selects. Flipping the flag first would detach from the
        /// wrong store and leave the old one still wired. In non-debug builds Store stays the real
        /// store, so the net subscriptions are unchanged.
        /// </summary>
        public bool IsEmulationActive
        {
            get => _isEmulationActive;
            set
            {
                Store.OnConnectionStateChange -= ConnectionToStoreStateChangeHandler;
                Store.OnProductListReceived -= ProductListReceivedHandler;
                Store.OnPurchaseSuccesses -= PurchaseSuccessesHandler;
                Store.OnPurchaseCancel -= PurchaseCancelHandler;
                _isEmulationActive = value;
                Store.OnConnectionStateChange += ConnectionToStoreStateChangeHandler;
                Store.OnProductListReceived += ProductListReceivedHandler;
                Store.OnPurchaseSuccesses += PurchaseSuccessesHandler;
                Store.OnPurchaseCancel += PurchaseCancelHandler;
            }
        }

        /// <summary>
        /// Emulation needs both a debug build and IsEmulationActive; in any other case the real
        /// store is returned.
        /// </summary>
        public IStore Store
        {
            get
            {
                if (Debug.isDebugBuild && IsEmulationActive)
                    return _emulationStore;
                return _realStore;
            }
        }

        /// <summary>
        /// Handlers are bound to whichever store Store returns now; IsEmulationActive moves them
        /// when the selection changes.
        /// </summary>
        private void OnEnable()
        {
            Store.OnConnectionStateChange += ConnectionToStoreStateChangeHandler;
            Store.OnProductListReceived += ProductListReceivedHandler;
            Store.OnPurchaseSuccesses += PurchaseSuccessesHandler;
            Store.OnPurchaseCancel += PurchaseCancelHandler;
        }
        
        private void OnDisable()
        {
            Store.OnConnectionStateChange -= ConnectionToStoreStateChangeHandler;
            Store.OnProductListReceived -= ProductListReceivedHandler;
            Store.OnPurchaseSuccesses -= PurchaseSuccessesHandler;
            Store.OnPurchaseCancel -= PurchaseCancelHandler;
        }

        /// <summary>
        /// The purchase only starts once the internet check passes. With a failedInternet callback
        /// a lost connection is shown as a tip; without one it is shown as a dialog.
        /// </summary>
        public void PurchaseProduct(InAppProduct productType, Action failedInternet = null)
        {
            _internetConnection.CheckConnection(() => { Store.PurchaseProduct(productType); }, failedInternet,
                failedInternet != null ? LostInternetMessage.Tip : LostInternetMessage.Dialog);
        }

        /// <summary>
        /// Same as PurchaseProduct, but without a callback a lost connection is silent rather than
        /// a dialog.
        /// </summary>
        public void RestorePurchases(Action failedInternet = null)
        {
            _internetConnection.CheckConnection(() => { Store.RestorePurchases(); }, failedInternet,
                failedInternet != null ? LostInternetMessage.Tip : LostInternetMessage.Silence);
        }

        private void ProductListReceivedHandler()
        {
            OnProductListReceived.Invoke();
        }

        private void PurchaseSuccessesHandler(InAppProduct productType)
        {
            OnPurchaseSuccesses.Invoke(productType);
        }

        private void PurchaseCancelHandler()
        {
            OnPurchaseCancel.Invoke();
        }

        /// <summary>
        /// Shows the connection screen while state is true and hides it when false, before passing
        /// the state on.
        /// </summary>
        private void ConnectionToStoreStateChangeHandler(bool state)
        {
            _connectionToStoreScreen.SetActive(state);
            OnConnectionStateChange.Invoke(state);
        }

        public void DebugMessage(string text)
        {
            
        }

        /// <summary>
        /// Each access builds a new dialog from the current localized texts with one OK button, so
        /// it follows language changes. The three properties below differ only in their message
        /// key.
        /// </summary>
        public MobileSystemDialog SuccesBuy => new MobileSystemDialog(
            _localizationController.GetText("Store.Dialog.Title"),
            _localizationController.GetText("Store.Dialog.PurchaseSuccesses"),
            new List<MobileSystemDialogButton>
                {new MobileSystemDialogButton(_localizationController.GetText("Store.Dialog.Ok"), null)}, null);

        public MobileSystemDialog SuccesRestore => new MobileSystemDialog(
            _localizationController.GetText("Store.Dialog.Title"),
            _localizationController.GetText("Store.Dialog.RestoreSuccesses"),
            new List<MobileSystemDialogButton>
                {new MobileSystemDialogButton(_localizationController.GetText("Store.Dialog.Ok"), null)}, null);

        public MobileSystemDialog NothingToRestore => new MobileSystemDialog(
            _localizationController.GetText("Store.Dialog.Title"),
            _localizationController.GetText("Store.Dialog.NothingToRestore"),
            new List<MobileSystemDialogButton>
                {new MobileSystemDialogButton(_localizationController.GetText("Store.Dialog.Ok"), null)}, null);

        public MobileSystemDialog AlreadyRestored => new MobileSystemDialog(
            _localizationController.GetText("Store.Dialog.Title"),
            _localizationController.GetText("Store.Dialog.AlreadyRestored"),
            new List<MobileSystemDialogButton>
                {new MobileSystemDialogButton(_localizationController.GetText("Store.Dialog.Ok"), null)}, null);
    }
}

/*
 * Loads the popup list from the resources config when constructed and registers with PopupManager
 * once initialized. It looks up entries by id and instantiates their prefabs with injection.
 */
using System.Collections.ObjectModel;
using UnityEngine;
using Common.Utils;
using System.Linq;
using Zenject;

public class PopupFactory : IInitializable
{
    [Inject] protected readonly DiContainer _diContainer;
    [Inject] protected readonly PopupManager _popupManager;

    protected readonly ReadOnlyCollection<PopupData> _data;

    public PopupFactory()
    {
        _data = FileManager.LoadFromResources<ReadOnlyCollection<PopupData>>("Configs/PopupsConfig.json");
    }

    /// <summary>
    /// Registers here, not in the constructor, because injected fields are unset during
    /// construction.
    /// </summary>
    public void Initialize()
    {
        _popupManager.RegisterFactory(this);
    }

    public PopupData GetPopupData(PopupId popupId)
    {
        // First match wins; a missing id logs a warning and returns null.
        var popupData = _data.FirstOrDefault(a => a.PopupId == popupId);
        if (popupData == null)
        {
            Debug.LogWarningFormat("Popup with id: {0} not found in dictionary", popupId.ToString());
        }
        
        return popupData;
    }

    public virtual AbstractPopupScreen Create(PopupData popupData, params object[] args)
    {
        // Instantiates under the manager's transform, passing args as extra injection arguments. A
        // prefab without the component logs a warning and yields null.
        var screen = _diContainer.InstantiatePrefabResourceForComponent<AbstractPopupScreen>(popupData.ResourcesPath, _popupManager.transform, args);
        if (screen == null)
        {
            Debug.LogWarningFormat("Popup with id: {0} AbstractPopupScreen component not found with path: {1}", 
                popupData.PopupId.ToString(), popupData.ResourcesPath);
        }
        
        return screen;
    }
}

/*
 * A vertical tool bar that rebuilds its slots when the set of offered items changes. SpawnItems
 * shuts down the tutorial, schedules InitItems 0.6 s later and starts a coroutine that compares
 * the new items with the current slots by name. The coroutine clears everything for an empty list
 * and rebuilds all slots when there are more items or more than one difference. When exactly one
 * current item is gone, it removes only that slot. New slots stack downward and only the first
 * three stay active, while Update pauses the tutorial whenever an item is held or frozen.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Zenject;

public class ToolBar : MonoBehaviour
{
    [Inject] private readonly DiContainer _diContainer;
    [SerializeField] private ItemSlot _slotPrefab;
    [SerializeField] private List<BaseFixingTool> _allTools;
    [SerializeField] private List<ItemSlot> _slots = new List<ItemSlot>();
    [SerializeField] private Camera _camera;
    [SerializeField] private FixingPlateController _fixingPlateController;
    [SerializeField] private TutorialController _tutorialController;

    /// <summary>
    /// Vertical spacing: slot n sits at local y = -n * 2.5.
    /// </summary>
    private float _slotOffset = 2.5f;
    private int _maxVisibleSlots = 3;

    public List<ItemSlot> Slots => _slots;

    private void DestroySlots()
    {
        // The list is cleared at once while the 0.25 s shrink tweens still hold each slot; callers
        // wait 0.25 s before building new ones.
        foreach (var itemSlot in _slots)
        {
            itemSlot.transform.DOScale(Vector3.zero, 0.25f).OnComplete(() =>
            {
                Destroy(itemSlot.gameObject);
            });
        }
        
        _slots.Clear();
    }

    private IEnumerator SwitchOnSlots()
    {
        yield return new WaitForEndOfFrame();
        for (var index = 0; index < _slots.Count; index++)
        {
            // Slots at index 3 and above are deactivated; items start at zero scale.
            _slots[index].gameObject.SetActive(index < _maxVisibleSlots);

            if (_slots[index].DragItem != null)
            {
               _slots[index].DragItem.transform.localScale = Vector3.zero;
               _slots[index].DragItem.SetIconScale(0);
            }
        }
    }

    private void CreateNewItemsOnNewSlots(List<DragItem> items)
    {
        foreach (var item in items)
        {
            var slotItem = _diContainer.InstantiatePrefabForComponent<ItemSlot>(_slotPrefab, transform);
            // The position uses the count before Add, so the third slot (count 2) sits at y = -5.
            slotItem.transform.localPosition = new Vector3(0, -_slots.Count * _slotOffset, 0);
            _slots.Add(slotItem);
            DragItem itemInstance;
            // Items without a RadioComponent are treated as tool prefabs and instantiated. A radio
            // component is moved into the slot as it is, not copied.
            if (item.GetComponent<RadioComponent>() == null)
            {
                itemInstance = _diContainer.InstantiatePrefabForComponent<DragItem>(item, slotItem.transform);
                ((BaseFixingTool) itemInstance).SetFixingController(slotItem.transform, _fixingPlateController);
            }
            else
                itemInstance = item;
            
            // The prefab name is copied onto the clone so the name comparisons in FindDifferences
            // and SpawnItemsYield match.
            itemInstance.name = item.name;
            itemInstance.transform.SetParent(slotItem.transform);
            itemInstance.transform.localPosition = new Vector3(0, 0, -0.1f);
            itemInstance.Camera = _camera;
            slotItem.DragItem = itemInstance;
        }
    }

    /// <summary>
    /// Counts the size difference plus, for each of the first min(items, slots) positions, an empty
    /// slot or an item name found in no slot. Example: slots [A,B,C] with items [A,C] gives 1;
    /// items [A,D] gives 1 + 1 = 2.
    /// </summary>
    private int FindDifferences(List<DragItem> items)
    {
        var result = Mathf.Abs(items.Count - _slots.Count);
        var count = items.Count < _slots.Count ? items.Count : _slots.Count;

        var slotsNames = new List<string>();
        foreach (var itemSlot in _slots)
            if (itemSlot.DragItem != null)
                slotsNames.Add(itemSlot.DragItem.name);

        for (int i = 0; i < count; i++)
        {
            if (_slots[i].DragItem == null || !slotsNames.Contains(items[i].name))
            {
                result++;
                continue;
            }
        }

        return result;
    }

    private void DestroyOneSlot(int index)
    {
        // A radio component still parented to the slot is detached first, so it survives the
        // slot's destruction.
        if (_slots[index].DragItem.transform.parent == _slots[index].transform && _slots[index].DragItem is RadioComponent)
        {
            StringExtensions.LogEditor("Transform exception", Color.red);
            _slots[index].DragItem.transform.SetParent(null);
            _slots[index].DragItem = null;
        }
        
        _slots[index].transform.DOScale(Vector3.zero, 0.25f).OnComplete(() =>
        {
            // After the 0.25 s shrink, the slot is removed and each later slot slides up to y = -i
            // * 2.5 over 0.5 s.
            Destroy(_slots[index].gameObject);
            _slots.RemoveAt(index);
            for (int i = index; i < _slots.Count; i++)
            {
                _slots[i].transform.DOLocalMoveY(-i *_slotOffset, 0.5f);
            }
        });
    }

    public void SpawnItems(List<DragItem> items)
    {
        if (_tutorialController != null)
            _tutorialController.DeInit();
        // The 0.6 s delay lets the coroutine's 0.25 s removals and rebuilds finish before items
        // are initialized.
        Invoke(nameof(InitItems), 0.6f);
        StartCoroutine(SpawnItemsYield(items));
    }

    public IEnumerator SpawnItemsYield(List<DragItem> items)
    {
        yield return new WaitForEndOfFrame();
        if (items == null || items.Count == 0)
        {
            DestroySlots();
            yield return new WaitForSeconds(0.25f);
            yield break;
        }

        // Covers more items than slots, or two or more differences: a full rebuild.
        if (_slots == null || items.Count > _slots.Count || FindDifferences(items) > 1)
        {
            DestroySlots();
            yield return new WaitForSeconds(0.25f);
            CreateNewItemsOnNewSlots(items);
            StartCoroutine(SwitchOnSlots());
            ShowSlots();
            yield break;
        }

        // A single slot swapped for a single new item counts as one difference. Without this
        // branch, the next one would only remove the old slot and add nothing.
        if (items.Count == 1 && _slots.Count == 1 && FindDifferences(items) == 1)
        {
            DestroySlots();
            yield return new WaitForSeconds(0.25f);
            CreateNewItemsOnNewSlots(items);
            StartCoroutine(SwitchOnSlots());
            ShowSlots();
            yield break;
        }

        // Covers one removed item, e.g. slots [A,B,C] and items [A,C]: only B's slot goes. With
        // zero differences nothing changes.
        if (FindDifferences(items) == 1)
        {
            var itemsNames = new List<string>();
            foreach (var item in items)
                itemsNames.Add(item.name);

            for (int i = 0; i < _slots.Count; i++)
            {
                if (_slots[i].DragItem != null && !itemsNames.Contains(_slots[i].DragItem.name))
                {
                    DestroyOneSlot(i);
                    yield return new WaitForSeconds(0.25f);
                    StartCoroutine(SwitchOnSlots());
                    yield break;
                }
            }
        }
    }

    private void InitItems()
    {
        // Rebuilds the tutorial's object list from the current slots.
        if (_tutorialController != null)
            _tutorialController._tutorialGameObjects.Clear();
        
        foreach (var itemSlot in _slots)
        {
            itemSlot.DragItem.Init(_camera);
            if (_tutorialController == null)
                continue;
            
            _tutorialController._tutorialGameObjects.Add(itemSlot.DragItem.gameObject);
        }

        var isGrabbed = false;
        foreach (var itemSlot in _slots)
        {
            if (itemSlot.DragItem.IsFreeze || itemSlot.DragItem.IsHold)
                isGrabbed = true;
        }
        
        if (_tutorialController == null)
            return;
        // The tutorial starts only when no item is held or frozen.
        if (isGrabbed == false)
            _tutorialController.Init();
        else
            _tutorialController.DeInit();
    }

    /// <summary>
    /// Every frame, keeps the tutorial paused and its timer refreshed while any item is held or
    /// frozen.
    /// </summary>
    private void Update()
    {
        if (_tutorialController == null)
            return;
        
        var isItemGrab = false;
        foreach (var itemSlot in _slots)
        {
            if (itemSlot.DragItem == null)
                continue;

            if (itemSlot.DragItem.IsFreeze || itemSlot.DragItem.IsHold)
                isItemGrab = true;
        }
        
        _tutorialController.IsFreezeWork = isItemGrab;
        if (isItemGrab)
            _tutorialController.RefreshTime();
    }

    private void ShowSlots()
    {
        // The bar jumps to local y -15 and slides up to 0 over 1 s.
        transform.SetLocalY(-15);
        transform.DOLocalMoveY(0, 1f);
    }
}

/*
 * Bindable model for one slot-machine reel cell, exposing its size, background image path, content
 * prefab path and a text field. The reward cards create these and set ImagePathBg and
 * ContentPathPrefabs when they build the slot machine's item list.
 */
using Game;
using UnityEngine;

public class UISlotMachineItemModel : EVLAVIK.DictionaryModel
{
    private IServices _services;
    public RandomBonus randomBonus;

    public TimeBonusTypes timeBonusType;

    public UISlotMachineItemModel()
    {
        // Both constructors set the same 304.2 by 340.2 cell size.
        Size = new Vector2(304.2f, 340.2f);
    }

    public UISlotMachineItemModel(IServices services)
    {
        Size = new Vector2(304.2f, 340.2f);
        _services = services;
    }

    public Vector2 Size
    {
        get => GetProperty<Vector2>();
        set => SetProperty(value);
    }

    public string ContentPathPrefabs
    {
        get => GetProperty<string>();
        set => SetProperty(value);
    }

    public string ImagePathBg
    {
        get => GetProperty<string>();
        set => SetProperty(value);
    }
    
    public string TestText
    {
        get => GetProperty<string>();
        set => SetProperty(value);
    }
}

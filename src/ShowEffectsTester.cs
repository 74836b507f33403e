/*
 * Spawns a CountX by CountY grid of copies of one effect prefab, Step units apart, and Next moves
 * on to the following prefab, destroying the previous grid first. Awake initializes the effects
 * controller with null before Start shows the first prefab.
 */
using System.Collections.Generic;
using Game;
using UnityEngine;

public class ShowEffectsTester : MonoBehaviour
{
    public EffectsController FxController;

    public GameObject[] EffectObjects;
    public int CountX;
    public int CountY;
    public float Step;

    private GameObject _currentObject;
    private List<GameObject> _instances = new List<GameObject>();
    private int _curentIndex = 0;

    void Awake()
    {
        ((IInitalizable)FxController).Init(null);
    }

    // Use this for initialization
    void Start()
    {
        Show(0);
    }

    public void Next()
    {
        _curentIndex++;
        // Wraps after the last prefab: with three prefabs the index goes 0, 1, 2, 0.
        if (_curentIndex >= EffectObjects.Length)
        {
            _curentIndex = 0;
        }

        Show(_curentIndex);
    }


    private void Show(int index)
    {
        Clear();
        _curentIndex = index;
        // EffectObjects must be non-empty, or the Show(0) call from Start throws.
        _currentObject = EffectObjects[_curentIndex];


        //Генерируем эффекты
        for (int xIndex = 0; xIndex < CountX; xIndex++)
        {
            for (int yIndex = 0; yIndex < CountY; yIndex++)
            {
                GameObject newEf = Instantiate(_currentObject);
                _instances.Add(newEf);
                newEf.SetActive(true);
                // Copies lie on the z = 0 plane; with Step 2, a 3 by 3 grid ends at (4, 4).
                newEf.transform.position = new Vector3(xIndex*Step, yIndex*Step, 0);
            }
        }
    }

    private void Clear()
    {
        foreach (var fx in _instances)
        {
            Destroy(fx);
        }
        // Destroy runs at the end of the frame, but the list is emptied now so it tracks only the
        // next grid.
        _instances.Clear();
    }
}

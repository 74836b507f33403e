/*
 * Applies a character's equipped head, body, legs and vehicle to its sprites, vehicle object and
 * animators. Each Set method stores the item, looking it up in the database first when given an
 * id, then calls UpdateViewSkin. UpdateViewSkin also passes the item's speed multiplier to an
 * ICharacter on the character view's parent. Init hooks input movement for the local player only,
 * and that movement drives the vehicle's walk animation; OnDestroy removes the hook.
 */
using System;
using Game;
using Mirror;
using UnityEngine;

public class CharacterCustomizeController : MonoBehaviour
{
    private IServices _services;
    [SerializeField]
    private CharacterView _characterView;

    [SerializeField]
    [Header("Database Items")]
    private ItemsDatabasePartBody _itemsDatabase;

    [SerializeField]
    [Header("Data Body Part Player")]
    private ItemBodyPartHead _itemsHead;
    [SerializeField]
    private ItemBodyPartBody _itemsBody;
    [SerializeField]
    private ItemBodyPartLegs _itemsLegs;
    [SerializeField]
    private ItemBodyPartVehicle _itemsVehicle;
    
    
    
    [SerializeField]
    [Header("Sprites Body Part Player")]
    private SpriteRenderer _headRenderer;
    [SerializeField]
    private SpriteRenderer _bodyRenderer;
    [SerializeField]
    private SpriteRenderer _legsRenderer;
    [SerializeField]
    private Transform _vehicleConteiner;
    [SerializeField]
    private Animator _animatorPlayer;
    
    /// <summary>
    /// Taken from the instantiated vehicle prefab; stays null until a vehicle with a prefab is
    /// shown.
    /// </summary>
    Animator vechicleAnimator;

    private GameObject _vehicleObj;
    
    public Animator AnimatorPlayer
    {
        get { return _animatorPlayer; }
    }

    public Animator VechicleAnimator
    {
        get { return vechicleAnimator;}
    }

    public ItemBodyPartHead ItemsHead
    {
        get { return _itemsHead; }
    }

    public ItemBodyPartBody ItemsBody
    {
        get { return _itemsBody; }
    }

    public ItemBodyPartLegs ItemsLegs
    {
        get { return _itemsLegs; }
    }

    public ItemBodyPartVehicle ItemsVehicle
    {
        get { return _itemsVehicle; }
    }

    public void Init(IServices services, bool isLocal)
    {
        _services = services;

        if (isLocal)
        {
            _services.GetService<IInputManager>().OnMove += Move;
        }
    }

    public void Move(Vector2 step)
    {
        if (vechicleAnimator == null)
            return;
        
        // Only horizontal movement counts, so a step of (0, 1) sets walk to false while (-0.5, 0)
        // sets it true.
        if (step.x > 0 || step.x < 0)
        {
            vechicleAnimator.SetBool("walk", true);
        }
        else
        {
            vechicleAnimator.SetBool("walk", false);
        }
    }

    private void Start()
    {
        // Applies the four items set in the inspector; a null one trips the assertion in
        // UpdateViewSkin and is skipped.
        UpdateViewSkin(_itemsHead);
        UpdateViewSkin(_itemsBody);
        UpdateViewSkin(_itemsLegs);
        UpdateViewSkin(_itemsVehicle);
    }
    private ICharacter GetCharacter()
    {
        // The ICharacter is looked for on the parent of the character view, not on this object.
        return _characterView.transform.parent.GetComponent<ICharacter>();
    }

    public void SetHead(int id)
    {
        _itemsHead = _itemsDatabase.GetItemHead(id);
        SetHead(_itemsHead);
    }

    public void SetHead(ItemBodyPartHead value)
    {
        _itemsHead = value;
        UpdateViewSkin(_itemsHead);
    }

    public void SetBody(int id)
    {
        _itemsBody = _itemsDatabase.GetItemBody(id);
        SetBody(_itemsBody);
    }

    public void SetBody(ItemBodyPartBody value)
    {
        _itemsBody = value;
        UpdateViewSkin(_itemsBody);
    }
    
    public void SetLegs(int id)
    {
        _itemsLegs = _itemsDatabase.GetItemLegs(id);
        SetLegs(_itemsLegs);
    }

    public void SetLegs(ItemBodyPartLegs value)
    {
        _itemsLegs = value;
        UpdateViewSkin(_itemsLegs);
    }
    
    public void SetVehicle(int id)
    {
        _itemsVehicle = _itemsDatabase.GetItemVehicle(id);
        SetVehicle(_itemsVehicle);
         
    }

    public void SetVehicle(ItemBodyPartVehicle value,bool changeViewPivote = true)
    {
        _itemsVehicle = value;
        UpdateViewSkin(_itemsVehicle,changeViewPivote);
    }

    /// <summary>
    /// The switch picks the slot from part, but each case reads the stored field such as
    /// _itemsHead, so the field must already hold part; every Set method assigns it first.
    /// </summary>
    private void UpdateViewSkin(ItemBodyPart part, bool changeViewPivote = true)
    {
        Debug.Assert(part != null, gameObject);

        if (part == null)
        {
            return;
        }
        
        ICharacter character;

        switch (part.EquipmentType)
        {
            case EquipmentTypes.Head:

                if (_headRenderer != null)
                {
                    _headRenderer.sprite = Resources.Load<Sprite>(_itemsHead.Image);
                }
                break;

            case EquipmentTypes.Body:
                
                if (_bodyRenderer != null)
                {
                    _bodyRenderer.sprite = Resources.Load<Sprite>(_itemsBody.Image);
                }

                break;
            case EquipmentTypes.Legs:
                
                if (_legsRenderer != null)
                {
                    _legsRenderer.sprite = Resources.Load<Sprite>(_itemsLegs.Image);
                    // The legs walk sound is set only when a legs renderer exists.
                    _characterView.SetSfxWalk(_itemsLegs.Sfx);
                }

                break;
            case EquipmentTypes.Hover:

                if (_vehicleObj != null)
                {
                    // The previous vehicle object is destroyed before a new one is made, so only
                    // one vehicle object is kept under the container.
                    Destroy(_vehicleObj);
                }

                // A vehicle without a prefab counts as riding nothing, so the
                // player's own shadow is shown.
                if (string.IsNullOrEmpty(_itemsVehicle.Prefabs))
                {
                    _characterView.playerShadow.gameObject.SetActive(true);
                    _characterView.vehicleShadow.gameObject.SetActive(false);
                }
                else
                {
                    _characterView.SetSfxWalk(_itemsVehicle.Sfx);
                    
                    _characterView.playerShadow.gameObject.SetActive(false);
                    _characterView.vehicleShadow.gameObject.SetActive(true);
                    _vehicleObj = Instantiate(Resources.Load<GameObject>(_itemsVehicle.Prefabs));
                    // Passing false keeps the prefab's local position, rotation and scale relative
                    // to the container.
                    _vehicleObj.transform.SetParent(_vehicleConteiner.transform, false);
                    vechicleAnimator = _vehicleObj.GetComponent<Animator>();
                    if (changeViewPivote)
                    {
                        // Raises the character view to local y 1 and lowers the legs pivot to y
                        // -3; callers can pass false to keep the current positions.
                        _characterView.transform.localPosition = new Vector3(_characterView.transform.localPosition.x, 1f, _characterView.transform.localPosition.z);
                        var legsTransform = _characterView.legsPivot;;
                        legsTransform.localPosition = new Vector3(legsTransform.localPosition.x, -3f, legsTransform.localPosition.z);
                    }
                }
                
                // Walk and Idle indices come from the vehicle item in both branches, including the
                // no-prefab case.
                _animatorPlayer.SetInteger("Walk", _itemsVehicle.IndexAnimationWalk);
                _animatorPlayer.SetInteger("Idle", _itemsVehicle.IndexAnimationIdle);
                break;
            default:
                // Any equipment type other than head, body, legs or hover throws.
                throw new ArgumentOutOfRangeException();
        }

        character = GetCharacter();
        if (character == null)
        {
            return;
        }

        character.ChangeEquipmentSpeedMod(part.EquipmentType, part.SpeedMultiplier);
    }

    private void OnDestroy()
    {
        // _services is set only by Init, so when Init was never called nothing is unsubscribed.
        if (_services != null)
        {
            _services.GetService<IInputManager>().OnMove -= Move;
        }
    }
}

/*
 * Defines an emoji as a Unity asset that holds what the store and the match need about it: catalog
 * id, localized name, image path, single and pack prices, default, pack and maximum counts, usage
 * rules, coin changes, effect, send sound and the TextMeshPro sprite asset used to place it in
 * text. Each private serialized field is edited in the inspector and exposed through a property.
 * Most properties also have setters, so runtime code can overwrite values on a loaded instance.
 * The shares offer code reads Image and CountDefault to build its reward slots.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using I2.Loc;

namespace Game
{
    /// <summary>
    /// Assets are created from the editor's create menu, one asset per emoji. The class implements
    /// IStoreItem so the store can handle it like other sellable items.
    /// </summary>
    [CreateAssetMenu(menuName = "Emoji/Create", fileName = "Emoji Data")]
    [System.Serializable]
    public class EmojiItem : ScriptableObject, IStoreItem
    {
        /// <summary>
        /// Backing value for Id, which has no setter; only the inspector or direct access to this
        /// public field changes it.
        /// </summary>
        [UniqueIdentifier]
        public int uniqueId;
        public int Id { get { return uniqueId; } }

        /// <summary>
        /// Defaults to Emoji, so a new asset is tagged as an emoji resource unless the inspector or
        /// GameResourceType changes it.
        /// </summary>
        [SerializeField]
        private GameResourceTypes _gameResourceType = GameResourceTypes.Emoji;
        [Header("Store Settings")]
        [SerializeField]
        private string _inAppId;

        /// <summary>
        /// Public so the inspector edits it directly; Name converts it to a string on every read.
        /// </summary>
        public LocalizedString localizedName;

        /// <summary>
        /// Held as a path string, not a texture. The shares offer copies it into the slot icon of
        /// emoji rewards.
        /// </summary>
        [SerializeField]
        [PreviewTexture(100)]
        private string _image;

        /// <summary>
        /// Defaults to uint.MaxValue on new assets, so an unset value reads as the largest possible
        /// number rather than zero.
        /// </summary>
        [SerializeField]
        private uint _value = uint.MaxValue;

        /// <summary>
        /// An array, so one emoji can list several prices, each with its own currency.
        /// </summary>
        [SerializeField]
        private CurrencyDefinition[] _purchasePrice; //розничная цена

        [Header("Stack Settings")]
        [SerializeField]
        private CurrencyDefinition[] _purchasePricePack; //оптовая цена

        [SerializeField]
        private uint _countInPack;   //emoji consum в паке


        /// <summary>
        /// The shares offer treats exactly zero as a special item and gives it a different slot
        /// background. Leaving this default keeps the usual background.
        /// </summary>
        [Header("Other Settings")]
        [SerializeField]
        private uint _countDefault = uint.MaxValue; //стандартное кол-во emoji

        [SerializeField]
        private CurrencyDefinition _changeYouCoin;

        [SerializeField]
        private CurrencyDefinition _changeHimCoin;

        [SerializeField]
        private uint _countMax;  //максимальное кол-во emoji

        [SerializeField]
        private uint _accessLikes; //разрешить использовать если у пользователя больше лайков

        [SerializeField]
        private CurrencyDefinition _salePrice; //цена продажи

        [SerializeField]
        private uint _cooldown; //задержка использования

        [SerializeField]
        private float _timeShow; //время отображения

        [SerializeField]
        private EffectDescription _effect;

        [SerializeField]
        private bool _useOnlyOneSelf; //использовать сам на себя

        [SerializeField]
        private bool _useOneSelf; //использовать сам на себя

        [SerializeField]
        private bool _useAllNpc; //использовать на матч

        [SerializeField]
        private bool _acceptOneSelfReward; ///разрешить награду за использования на себя 

        [SerializeField]
        private Sounds _sendSfx;

        /// <summary>
        /// Min и max дальности трансляции, за которыми звук либо перестает  доходить,  либо не отличается по силе.
        /// x - min
        /// y - max
        /// </summary>
        [SerializeField]
        private Vector2 _sfxMinMaxDistance;

        /// <summary>
        /// TextTagName reads the name of the first sprite in this asset.
        /// </summary>
        [SerializeField]
        private TMP_SpriteAsset _textTagAsset;

        /// <summary>
        /// Gets the Shop catalog identifier for this item.
        /// </summary>
        public string InAppId
        {
            get { return _inAppId; }
            set { _inAppId = value; }
        }

        public GameResourceTypes GameResourceType
        {
            get
            {
                return _gameResourceType;
            }
            set
            {
                _gameResourceType = value;
            }
        }

        /// <summary>
        /// Not stored: each read converts localizedName through its implicit string conversion, and
        /// there is no setter.
        /// </summary>
        public string Name
        {
            get
            {
                return localizedName;
            }
        }

        public string Image
        {
            get
            {
                return _image;
            }
            set
            {
                _image = value;
            }
        }

        public uint Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
            }
        }

        public CurrencyDefinition[] PurchasePrice
        {
            get
            {
                return _purchasePrice;
            }
            set
            {
                _purchasePrice = value;
            }
        }

        public CurrencyDefinition[] PurchasePricePack
        {
            get
            {
                return _purchasePricePack;
            }
            set
            {
                _purchasePricePack = value;
            }
        }

        public uint CountInPack
        {
            get
            {
                return _countInPack;
            }
            set
            {
                _countInPack = value;
            }
        }
        public uint CountDefault
        {
            get
            {
                return _countDefault;
            }
            set
            {
                _countDefault = value;
            }
        }

        public CurrencyDefinition ChangeYouCoin
        {
            get
            {
                return _changeYouCoin;
            }
            set
            {
                _changeYouCoin = value;
            }
        }

        public CurrencyDefinition ChangeHimCoin
        {
            get
            {
                return _changeHimCoin;
            }
            set
            {
                _changeHimCoin = value;
            }
        }

        public uint CountMax
        {
            get
            {
                return _countMax;
            }
            set
            {
                _countMax = value;
            }
        }

        public uint AccessLikes
        {
            get
            {
                return _accessLikes;
            }
            set
            {
                _accessLikes = value;
            }
        }

        public CurrencyDefinition SalePrice
        {
            get
            {
                return _salePrice;
            }
            set
            {
                _salePrice = value;
            }
        }

        public uint Cooldown
        {
            get
            {
                return _cooldown;
            }
            set
            {
                _cooldown = value;
            }
        }

        public float TimeShow
        {
            get
            {
                return _timeShow;
            }
            set
            {
                _timeShow = value;
            }
        }

        /// <summary>
        /// Read-only, like AcceptOneSelfReward, SendSfx and SfxMinMaxDistance, so these values come
        /// only from the serialized asset.
        /// </summary>
        public EffectDescription Effect
        {
            get
            {
                return _effect;
            }
        }

        public bool UseOnlyOneSelf
        {
            get
            {
                return _useOnlyOneSelf;
            }
            set
            {
                _useOnlyOneSelf = value;
            }
        }

        public bool UseOneSelf
        {
            get
            {
                return _useOneSelf;
            }
            set
            {
                _useOneSelf = value;
            }
        }

        public bool UseAllNpc
        {
            get
            {
                return _useAllNpc;
            }
            set
            {
                _useAllNpc = value;
            }
        }

        public bool AcceptOneSelfReward
        {
            get
            {
                return _acceptOneSelfReward;
            }
        }

        public Sounds SendSfx
        {
            get
            {
                return _sendSfx;
            }
        }

        /// <summary>
        /// Returned as stored; nothing here checks that x is not above y.
        /// </summary>
        public Vector2 SfxMinMaxDistance
        {
            get
            {
                return _sfxMinMaxDistance;
            }
        }

        /// <summary>
        /// Uses the first entry of spriteInfoList, so an assigned asset must hold at least one
        /// sprite or the index throws. With no asset assigned, a fixed fallback tag name is
        /// returned. Example: an asset whose first sprite is named "smile" yields "smile".
        /// </summary>
        public string TextTagName
        {
            get
            {
                if (_textTagAsset != null)
                    return _textTagAsset.spriteInfoList[0].name;
                else
                    return "IcoEmojiNone";
            }
        }
    }

    /// <summary>
    /// Empty subclass that closes the generic IUnifiedContainer over IStoreItem. This gives Unity a
    /// concrete serializable type it can store in fields.
    /// </summary>
    [System.Serializable]
    public class IStoreItemContainer : IUnifiedContainer<IStoreItem>
    {
    }
}

/*
 * Asset holding the shared bonus event settings, loaded from an asset bundle by CommonDataLoader.
 */
using UnityEngine;

namespace Game
{
    [CreateAssetMenu(menuName = "Custom/CommonDataHolder", fileName = "CommonDataHolder")]
    public class CommonDataHolder : ScriptableObject
    {
        public BonusEventsSettings BonusEventsSettings; 
    }
}

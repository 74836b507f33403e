/*
 * Check-in asset whose Id is the inherited uniqueId and which stores a UI icon name.
 */
using UnityEngine;

namespace Game
{
    [System.Serializable]
    [CreateAssetMenu(menuName = "Level/Checkin", fileName = "Checkin Data")]
    public class CheckinDescription : UniqueObject
    {
        public int Id => uniqueId;
        [PreviewTexture(100)]
        public string IconUI;
    }
}

/*
 * Asset exposing one minimum speed value, set in the inspector and read through MinSpeed.
 */
using UnityEngine;

namespace Game
{
    [CreateAssetMenu(menuName = "Custom/CommonSettings", fileName = "CommonSettings_")]
    public class CommonSettings : ScriptableObject
    {
        [SerializeField] private float _minSpeed = default;
        public float MinSpeed => _minSpeed;
    }
}

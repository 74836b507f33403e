/*
 * Holds challenge timing values in an asset made from the Custom/ChallengeManagerSettings menu.
 * Each value is set in the inspector and read through a getter-only property.
 */
using UnityEngine;

namespace Game
{
    [CreateAssetMenu(menuName = "Custom/ChallengeManagerSettings", fileName = "ChallengeManagerSettings_")]
    public class ChallengeManagerSettings : ScriptableObject
    {
        public float UpdateDelay { get { return _updateDelay; } }
        public float ActionsPoolDuration { get { return _actionsPoolDuration; } }
        public Vector2 BetweenChallengePause { get { return _betweenChallengePause; } }

        [SerializeField]
        private float _updateDelay = 1;
        [SerializeField]
        private float _actionsPoolDuration = 1000;

        /// <summary>
        /// This field has no initializer, so a new asset starts with (0, 0), unlike the two
        /// defaults above.
        /// </summary>
        [SerializeField]
        private Vector2 _betweenChallengePause;
    }
}

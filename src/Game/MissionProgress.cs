/*
 * Serializable progress for one required action, with MessagePack keys fixing the order in which
 * its current count, action hash and desired count are stored and restored.
 */
using MessagePack;
using UnityEngine;

namespace Game {
    [MessagePackObject(false)]
    public class MissionProgress {
        [Key(0)]
        public int CurrentCount;
        [Key(1)]
        public long PlayerActionId;
        [Key(2)]
        public int DesiredCount;

        [SerializationConstructor]
        public MissionProgress(int currentCount, long playerActionId, int desiredCount) {
            CurrentCount = currentCount;
            PlayerActionId = playerActionId;
            DesiredCount = desiredCount;
        }
    }
}

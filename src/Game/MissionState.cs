/*
 * A per-player snapshot of one mission, serialized by MessagePack under fixed integer keys.
 * CopyProgressTo pushes its current counts into another progress list of equal length.
 */
using System.Collections.Generic;
using MessagePack;
using UnityEngine;

namespace Game
{
    [MessagePackObject]
    public class MissionState
    {
        [Key(0)] public int Id;
        [Key(1)] public MissionTypes MissionType;
        [Key(2)] public MissionStates State;
        [Key(3)] public int Issuer;
        [Key(4)] public float Time;
        [Key(5)] public List<MissionProgress> Progress = new List<MissionProgress>();

        public void CopyProgressTo(List<MissionProgress> progress)
        {
            // When the lengths differ, the target list is left exactly as it was, with no partial
            // copy.
            if (Progress.Count == progress.Count)
            {
                for (int i = 0; i < Progress.Count; i++)
                {
                    progress[i].CurrentCount = Progress[i].CurrentCount;
                }
            }
        }
    }
}

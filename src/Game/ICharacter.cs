using UnityEngine;

namespace Game
{
    /// <summary>
    /// A networked character that walks, teleports and carries speed modifiers.
    /// </summary>
    public interface ICharacter : INetworkObject
    {
        uint NetId { get; }
        string Name { get; }
        void SetName(string name);
        ICharacterView CharacterView { get; }
        Transform CharacterTransform { get; }
        bool EnableMoving { get; set; }
        bool isMoving { get; }
        Vector3 TargetPosition { get; }
        float Speed { get; }
        float Velocity { get; }
        float Duration { get; }
        /// <summary>
        /// Returns the id to pass to RemoveSpeedMod.
        /// </summary>
        int AddSpeedMod(float speed);
        void RemoveSpeedMod(int id);
        void ChangeEquipmentSpeedMod(EquipmentTypes equipmentType, float speed);
        void MoveTo(Vector2 target);
        void TeleportTo(Vector2 target);
    }
}

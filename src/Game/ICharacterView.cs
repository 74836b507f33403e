/*
 * Declares the drawn side of a character: its labels, animator, pivots, cast receiver, effects,
 * outline and customize controllers. NewBot calls Init with itself. It then calls SetName and
 * SetLikes, and finally sets the head, body, legs and vehicle through the customize controller.
 */
using TMPro;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// The drawn side of a character or bot; a bot's view has no character.
    /// </summary>
    public interface ICharacterView
    {
        void Init(IServices services, ICharacter character = null, bool isLocal = false);
        ICharacter GetCharacter { get; }
        int LocalId { get; set; }
        Color NameColor { get; set; }
        void SetName(string characterName);
        /// <summary>
        /// Both icon names default to the same sprite name. NewBot passes only the count, so it
        /// gets that icon.
        /// </summary>
        void SetLikes(int count, string iconLike = "IconStatusLikes", string iconDislike = "IconStatusLikes",
            bool onlyIcons = false);
        void EnableTopData(bool value);
        void ShowChatMessage(string message);
        void UpdateMove(Vector2 dir);
        /// <summary>
        /// These flags are set-only, so callers cannot read them back through this interface.
        /// </summary>
        bool isMoving { set; }
        bool isMovingCamera { set; }
        bool ShowProgressBar { set; }
        float LifeProgress { set; }
        SpriteRenderer Radius { get; }
        Animator GetAnimator { get; }
        ICastReceiver GetCastReceiver { get; }
        IEffectsController GetEffectsController { get; }
        TextMeshPro GetLikesLabel { get; }
        TextMeshPro GetNameLabel { get; }
        Transform GetSmilePivot { get; }
        Transform GetTopPivot { get; }
        Transform GetLegsPivot { get; }
        Transform GetTopInfoHolder { get; }
        Transform GetViewTransform { get; }
        CharacterCustomizeController GetCustomizeController();
        OutlineObjectController GetOutlineController();
    }
}

/*
 * Drives a speaker on the client from the same DjDto the DJ uses: quest 0 hides the bubble and
 * plays the stop clip, and any other quest shows the needed emoji and count, with quest 1 also
 * playing the fire clip and a countdown of the remaining time. The AnimState setter controls the
 * coroutines, stopping all of them on each change before starting what the new state needs.
 */
using System.Collections;
using System.Text;
using MessagePack;
using UnityEngine;
namespace Game
{
    public class SpeakerCtrl : DefaultLevelObject, IClientActionObject
    {
        [SerializeField]
        private GameObject _speakerBubbleHolder;
        [SerializeField]
        private Animator _animator;
        private ILevelBubble _speakerBubble;
        private float _remainingTime;
        private string _bubbleText;
        private readonly int _animIceQuest = Animator.StringToHash("DJ_fire");
        private readonly int _animSpeakerQuest = Animator.StringToHash("DJ_stop");

        private int _animState = -1;

        private int AnimState
        {
            set
            {
                if (_animState != value)
                {
                    _animState = value;
                    StopAllCoroutines();
                    if (_animState == 1)
                    {
                        _animator.Play(_animIceQuest);
                        StartCoroutine(IceCountDown());
                        return;
                    }
                    _animator.Play(_animSpeakerQuest);
                }
            }
        }

        public override void Init(IServices services)
        {
            base.Init(services);
            Services.GetService<IClientManager>().ActionObjects.Add(GetUniqueId, this);
            _speakerBubble = _speakerBubbleHolder.GetComponent<ILevelBubble>();
            _speakerBubble.Active = false;
            ClientTransmitter.ActionObjectRequestData(GetUniqueId);
        }

        void IClientActionObject.ApplyData(byte[] data)
        {
            DjQuest.DjDto dto = MessagePackSerializer.Deserialize<DjQuest.DjDto>(data);
            if (dto.CurrentQuest == 0)
            {
                _speakerBubble.Active = false;
                // The setter stops a running countdown and plays the stop clip if the state
                // changed; resetting the field to -1 afterwards makes the next value, even 0
                // again, count as a change.
                AnimState = 0;
                _animState = -1;
                return;
            }

            _speakerBubble.Active = true;
            _speakerBubble.SetIcon(dto.EmojiNeedId, Services.GetService<IEmojiManager>());
            _bubbleText = "x " + dto.Count;

            // If the quest is unchanged the setter does nothing, so a running countdown overwrites
            // this plain text on its next tick.
            _speakerBubble.Text = _bubbleText;
            if (dto.CurrentQuest == 1)
                _remainingTime = dto.RemainingTime;
            AnimState = dto.CurrentQuest;
        }

        private IEnumerator IceCountDown()
        {
            float timer = _remainingTime;
            var text = new StringBuilder();
            var delaySec = new WaitForSeconds(1f);
            while (timer > 0)
            {
                _speakerBubble.Text = text
                    .Append(_bubbleText)
                    .Append(System.Environment.NewLine)
                    .Append("<color=#1AB400>")
                    .Append(timer.GetTimeMinSec())
                    .ToString();
                yield return delaySec;
                text.Clear();
                timer--;
            }
        }
    }
}

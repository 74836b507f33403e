/*
 * Drives a smoker character on the client from server state: Init registers it as an action
 * object, shows its bubble and requests data, and ApplyData decodes a MessagePack SmokerDTO.
 * States 0 and 2 map to idle and any other state to sleep; a change of target starts a coroutine
 * that plays the transition clip, then the loop and its sound. States above 0 hide the bubble;
 * otherwise it shows the needed emoji and count, and a positive remaining time restarts a
 * one-second countdown under that text.
 */
using System;
using System.Collections;
using System.Text;
using MessagePack;
using UnityEngine;
namespace Game
{
    public class SmokerCtrl : DefaultLevelObject, IClientActionObject
    {
        [SerializeField]
        private GameObject _smokerBubbleHolder;
        [SerializeField]
        private Animator _animator;
        [SerializeField]
        private Sounds _sleepLoop;
        [SerializeField]
        private Sounds _idleLoop;
        private ILevelBubble _smokerBubble;
        private ISoundManager _soundManager;
        private string _bubbleText;
        private float _remainingTime;
        private Coroutine _countDownProcess;

        private readonly int _animIdle = Animator.StringToHash("smoker_idle");
        private readonly int _animToIdle = Animator.StringToHash("smoker_to_idle");
        private readonly int _animSleep = Animator.StringToHash("smoker_sleep");
        private readonly int _animToSleep = Animator.StringToHash("smoker_to_sleep");

        private int _animState = -1;

        public override void Init(IServices services)
        {
            base.Init(services);
            Services.GetService<IClientManager>().ActionObjects.Add(GetUniqueId, this);
            _smokerBubble = _smokerBubbleHolder.GetComponent<ILevelBubble>();
            _soundManager = services.GetService<ISoundManager>();
            ClientTransmitter.ActionObjectRequestData(GetUniqueId);
            _smokerBubble.Active = true;
        }

        void IClientActionObject.ApplyData(byte[] data)
        {
            SmokerQuest.SmokerDTO dto = MessagePackSerializer.Deserialize<SmokerQuest.SmokerDTO>(data);
            int targetAnim = dto.CurrentState == 0 || dto.CurrentState == 2 ? _animIdle : _animSleep;
            // _animState holds the target clip hash, not the state number, so moving between
            // states 0 and 2 replays nothing.
            if (targetAnim != _animState)
            {
                _animState = targetAnim;
                StartCoroutine(SwitchAnimation(dto.CurrentState));
            }
            // Returns before the countdown code, so a countdown already running is not stopped
            // here.
            if (dto.CurrentState > 0)
            {
                _smokerBubble.Active = false;
                return;
            }

            _smokerBubble.Active = true;
            _bubbleText = new StringBuilder()
                .Append(" x")
                .Append(dto.Count)
                .ToString();
            _smokerBubble.SetIcon(dto.EmojiNeedId, Services.GetService<IEmojiManager>());

            if (dto.RemainingTime > 0)
            {
                _remainingTime = dto.RemainingTime;
                // Stopping the previous countdown keeps two coroutines from writing the bubble
                // text in turn.
                if (_countDownProcess != null)
                    StopCoroutine(_countDownProcess);
                _countDownProcess = StartCoroutine(QuestCountDown());
            }
        }

        private IEnumerator SwitchAnimation(int state)
        {
            if (state == 0 || state == 2)
            {
                _animator.Play(_animToIdle);
                // Waits one frame for the transition state to start, then for its length, then
                // plays the looping clip.
                yield return null;
                yield return new WaitForSeconds(_animator.GetCurrentAnimatorStateInfo(0).length);
                _animator.Play(_animIdle);
                _soundManager.Play2DSound(Audio, _idleLoop, true, 1f);
            }
            else
            {
                _animator.Play(_animToSleep);
                yield return null;
                yield return new WaitForSeconds(_animator.GetCurrentAnimatorStateInfo(0).length);
                _animator.Play(_animSleep);
                _soundManager.Play2DSound(Audio, _sleepLoop, true, 1f);
            }
        }

        private IEnumerator QuestCountDown()
        {
            // Works on a copy, so later changes to _remainingTime do not affect this run; e.g. 2.5
            // formats 2.5, 1.5 and 0.5 one second apart, and the bubble keeps the last text after
            // the loop ends.
            float timer = _remainingTime;
            var text = new StringBuilder();
            WaitForSeconds delaySec = new WaitForSeconds(1f);
            while (timer > 0)
            {
                _smokerBubble.Text = text
                    .Append(_bubbleText)
                    .Append(Environment.NewLine)
                    .Append("<color=#1AB400>")
                    .Append(timer.GetTimeMinSec())
                    .ToString();
                yield return delaySec;
                // Clearing after the wait lets the builder be reused for the next line.
                text.Clear();
                timer--;
            }
        }
    }
}

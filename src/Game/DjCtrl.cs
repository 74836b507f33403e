/*
 * Drives a level DJ on the client from server state. Init registers it as an action object under
 * its unique id and requests its data, and each reply arrives in ApplyData as a MessagePack DjDto.
 * ApplyData sets the bubble, the music track and the animation state. Music cross-fades between
 * two AudioSources, with the DOTween tweens kept in fields so a later switch or stop can cancel
 * them; MakeFast raises pitch and animator speed until the animation state next changes.
 */
using DG.Tweening;
using MessagePack;
using UnityEngine;

namespace Game
{
    public class DjCtrl : DefaultLevelObject, IClientActionObject
    {
        [SerializeField]
        private GameObject _djBubbleHolder;
        [SerializeField]
        private Animator _animator;
        [SerializeField]
        private AudioSource _musicTrack1;
        [SerializeField]
        private AudioSource _musicTrack2;
        [SerializeField]
        private ScriptableObject _speakerUniqueObject;
        [SerializeField]
        private Sounds[] _music;
        [SerializeField]
        private float _fadeDuration;
        [SerializeField]
        private float _musicFastPitch;
        private ILevelBubble _djBubble;
        private ISoundManager _soundManager;
        private Tweener _fadeOutTweener;
        private Tweener _fadeInTweener;

        private readonly int _animDjQuest = Animator.StringToHash("DJ_idle");
        private int _animState = -1;
        private int _currentTrack = -1;

        /// <summary>
        /// A new value replays the idle clip and undoes MakeFast by restoring pitch and animator
        /// speed to 1; setting the current value does nothing.
        /// </summary>
        private int AnimState
        {
            set
            {
                if (_animState != value)
                {
                    _animState = value;
                    _animator.Play(_animDjQuest);

                    _musicTrack1.pitch = 1;
                    _musicTrack2.pitch = 1;
                    _animator.speed = 1;
                }
            }
        }

        public override void Init(IServices services)
        {
            base.Init(services);
            Services.GetService<IClientManager>().ActionObjects.Add(GetUniqueId, this);
            _soundManager = Services.GetService<ISoundManager>();
            _djBubble = _djBubbleHolder.GetComponent<ILevelBubble>();
            _djBubble.Active = false;
            ClientTransmitter.ActionObjectRequestData(GetUniqueId);
        }

        void IClientActionObject.ApplyData(byte[] data)
        {
            DjQuest.DjDto dto = MessagePack.MessagePackSerializer.Deserialize<DjQuest.DjDto>(data);
            if (dto.CurrentQuest == -1)
            {
                _djBubble.Active = false;
                // Writes the field directly, skipping the setter, so no clip replays now, but the
                // next quest number always differs and triggers the setter's reset.
                _animState = -1;
                if (dto.NextTrack >= 0)
                    MakeFast();
                SwitchMusic(dto.NextTrack);
                return;
            }

            SwitchMusic(dto.NextTrack);
            _djBubble.Active = true;
            _djBubble.SetIcon(dto.EmojiNeedId, Services.GetService<IEmojiManager>());
            _djBubble.Text = "x " + dto.Count;
            AnimState = dto.CurrentQuest;
        }

        private void SwitchMusic(int trackIndex)
        {
            // A repeated track index is ignored so an ongoing fade is not restarted; -1 means
            // silence.
            if (trackIndex == _currentTrack)
                return;
            _currentTrack = trackIndex;
            if (trackIndex == -1)
            {
                StopMusic();
                return;
            }
            SmileReceiverHolder.SetActive(true);
            // GetAudio always returns two different sources: if track 1 plays, it is the playing
            // one and track 2 the idle one; if neither plays, track 2 counts as playing and track
            // 1 as idle.
            var playingAudio = GetAudio(true);
            var noPlayingAudio = GetAudio(false);

            _fadeInTweener?.Kill();
            _fadeOutTweener?.Kill();
            // Killing all tweens on both sources also cancels a pitch-down from StopMusic, whose
            // completion would otherwise stop the new track.
            _musicTrack1.DOKill();
            _musicTrack2.DOKill();

            noPlayingAudio.volume = 0;
            _fadeOutTweener = playingAudio.DOFade(0, _fadeDuration).OnComplete(() =>
            {
                playingAudio.Stop();
            });
            
            _soundManager.Play2DSound(noPlayingAudio, _music[trackIndex], true, 0f);
            _fadeInTweener = noPlayingAudio.DOFade(1, _fadeDuration);
        }

        private void StopMusic()
        {
            SmileReceiverHolder.SetActive(false);
            _fadeInTweener?.Kill();
            _fadeOutTweener?.Kill();
            _musicTrack1.DOPitch(0, 4);
            // Only this tween has the completion, which after 4 seconds stops both sources and
            // restores pitch and animator speed to 1.
            _musicTrack2.DOPitch(0, 4).OnComplete(() =>
            {
                _musicTrack1.Stop();
                _musicTrack2.Stop();

                _musicTrack1.pitch = 1;
                _musicTrack2.pitch = 1;
                _animator.speed = 1;
            });
        }

        private AudioSource GetAudio(bool active)
        {
            return _musicTrack1.isPlaying != active ? _musicTrack2 : _musicTrack1;
        }

        public void MakeFast()
        {
            _musicTrack1.pitch = _musicFastPitch;
            _musicTrack2.pitch = _musicFastPitch;
            _animator.speed = 1.5f;
        }
    }
}

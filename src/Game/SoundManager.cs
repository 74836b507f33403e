/*
 * Plays game audio through one AudioMixer and stays alive across scene changes. Awake keeps the
 * object across loads, creates the first pooled 2D AudioSource on the Sfx group and reads the
 * mixer's current parameters. On each scene load the instance registers itself as ISoundManager in
 * the scene's Services, or destroys itself when a different instance is already registered.
 * Without a SoundsCollection set in the inspector, it fetches a version number from a JSON
 * settings file, loads the collection from an asset bundle with retries and raises OnSoundsLoaded.
 * Sounds play as one-shots, on a caller's AudioSource, or on pooled sources that grow when all are
 * busy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace Game
{
    public class SoundManager : MonoBehaviour, ISoundManager
    {
        /// <summary>
        /// URL of the bundle holding the SoundsCollection asset; its cache version comes from the
        /// settings JSON at _clientLoadableSettingsUrl.
        /// </summary>
        [SerializeField]
        private string _soundsBundleUrl;

        /// <summary>
        /// Shared source for PlaySfxSound one-shots, which can overlap on it.
        /// </summary>
        [SerializeField]
        private AudioSource _audioSfx;

        [SerializeField]
        private AudioMixer _mixer;

        /// <summary>
        /// Instantiated for every pooled 2D source, so its root must carry an AudioSource.
        /// </summary>
        [SerializeField]
        private GameObject _audio2d;

        /// <summary>
        /// Maps the stored volume values to what the mixer receives; the getters return the
        /// unmapped value.
        /// </summary>
        [SerializeField]
        private AnimationCurve _volumeCurve;

        [SerializeField]
        private string _clientLoadableSettingsUrl;

        /// <summary>
        /// When this is set in the inspector, no bundle is downloaded, and on scene load the sample
        /// data of its loaded clips is released instead.
        /// </summary>
        [SerializeField]
        private SoundsCollection _soundsCollection;

        private IServices _services;

        /// <summary>
        /// Cached mixer values: Init seeds them, and afterwards only the ISoundManager setters
        /// change them.
        /// </summary>
        private float _sfxVolume;

        private float _masterVolume;

        private float _musicVolume;

        private float _ambientVolume;

        private float _musicCutoffFreq;

        /// <summary>
        /// Only grows: Awake and GetAudioFromPool add sources, and none are removed.
        /// </summary>
        private List<AudioSource> _audio2DPool;

        /// <summary>
        /// Round-robin cursor kept between calls, so each search starts where the last one ended.
        /// </summary>
        private int _poolIndex;

        /// <summary>
        /// Main camera z at the last scene load; 2D sources are placed at this z, so their offset
        /// from the camera comes only from x and y.
        /// </summary>
        private float _listenerDepth;

        private bool _lowpassEnabled;

        /// <summary>
        /// Set only after a successful bundle load, so it stays false when the collection came from
        /// the inspector or from SetCollection.
        /// </summary>
        private bool _isLoaded;

        public event Action OnSoundsLoaded;

        /// <summary>
        /// Names of exposed mixer parameters; Sfx names the mixer group used by pooled sources.
        /// </summary>
        private const string MasterVolumeKey = "MasterVolume";
        private const string SfxVolumeKey = "SfxVolume";
        private const string MusicVolumeKey = "MusicVolume";
        private const string AmbientVolumeKey = "AmbientVolume";
        private const string MusicCutoffFreqKey = "MusicCutoffFreq";
        private const string MixerGroupNameSfx = "Sfx";

        /// <summary>
        /// Music cutoff values that SetLowpass applies: the low value when the filter is enabled,
        /// the high one when it is disabled.
        /// </summary>
        private const float LowpassOnFreq = 400f;
        private const float LowpassOffFreq = 22000f;

        /// <summary>
        /// Number of download attempts when the bundle version is not cached; each attempt is
        /// followed by a one-second wait.
        /// </summary>
        private const int MaxBundleLoadAttempts = 5;

        private void Awake()
        {
            // Keeps the object across scene loads; the sceneLoaded handler then decides whether
            // this instance stays or is destroyed as a duplicate.
            DontDestroyOnLoad(gameObject);
            SceneManager.sceneLoaded += OnSceneLoaded;

            _audio2DPool = new List<AudioSource>();
            var asPrefab = Instantiate(_audio2d, transform).GetComponent<AudioSource>();
            // Uses the first group whose path matches Sfx; the indexing throws if the mixer has no
            // such group.
            asPrefab.outputAudioMixerGroup = _mixer.FindMatchingGroups(MixerGroupNameSfx)[0];
            _audio2DPool.Add(asPrefab);

            Init();
        }

        private void Init()
        {
            // Reads the mixer's exposed parameters so the getters report the mixer state before
            // any setter runs; the success flags GetFloat returns are ignored.
            _mixer.GetFloat(SoundManager.MasterVolumeKey, out _masterVolume);
            _mixer.GetFloat(SoundManager.SfxVolumeKey, out _sfxVolume);
            _mixer.GetFloat(SoundManager.MusicVolumeKey, out _musicVolume);
            _mixer.GetFloat(SoundManager.AmbientVolumeKey, out _ambientVolume);
            _mixer.GetFloat(SoundManager.MusicCutoffFreqKey, out _musicCutoffFreq);
        }

        private void OnSceneLoaded(Scene scene, LoadSceneMode loadSceneMode)
        {
            // Read again on every load; this throws if no camera is tagged MainCamera.
            _listenerDepth = Camera.main.transform.position.z;

            _services = FindObjectOfType<Services>();
            Debug.Assert(_services != null);

            if (_services.HasService<ISoundManager>())
            {
                // A different registered instance means this one is the duplicate.
                if (_services.GetService<ISoundManager>().GetHashCode() != this.GetHashCode())
                {
                    // Unsubscribing first keeps the destroyed object's handler out of later scene
                    // loads.
                    SceneManager.sceneLoaded -= OnSceneLoaded;
                    Destroy(gameObject);
                }
                // The instance that is already registered also reaches this return and does
                // nothing more.
                return;
            }

            // First loaded sound manager object
            _services.AddService<ISoundManager>(this);

            // A missing collection starts the bundle download. An assigned one instead has the
            // sample data of its loaded clips released, skipping null clips and clips that are not
            // in the Loaded state.
            if (_soundsCollection == null)
            {
                StartCoroutine(LoadSoundsCollection());
            }
            else
            {
                var count = _soundsCollection.AudioClips.Length;

                for (var i = 0; i < count; i++)
                {
                    if (_soundsCollection.AudioClips[i].Clip != null &&
                        _soundsCollection.AudioClips[i].Clip.loadState == AudioDataLoadState.Loaded)
                    {
                        _soundsCollection.AudioClips[i].Clip.UnloadAudioData();
                    }
                }
            }
        }

        /// <summary>
        /// Waits for the settings text, then for the bundle, and reports the outcome through
        /// _isLoaded and OnSoundsLoaded, or through an analytics error.
        /// </summary>
        private IEnumerator LoadSoundsCollection()
        {
            var delaySec = new WaitForSeconds(1f);
            // Stays -1 when the settings request fails, since GetTextFile then never calls back;
            // an empty response gives 0.
            var soundsCollectionBundleVersion = -1;

            // load client json file
            yield return StartCoroutine(GetTextFile(_clientLoadableSettingsUrl, (result) =>
            {
                Debug.Log("loaded json::" + result);
                if (!string.IsNullOrEmpty(result))
                {
                    var clientSettings = JsonUtility.FromJson<LoadableClientSettings>(result);
                    soundsCollectionBundleVersion = clientSettings.SoundsCollectionVersion;
                }
                else
                {
                    soundsCollectionBundleVersion = 0;
                }
            }));

            var loadCompleted = false;

            // An uncached version is downloaded with retries and with analytics start and end
            // events; a cached one is loaded in a single attempt without retry.
            if (!Caching.IsVersionCached(_soundsBundleUrl, soundsCollectionBundleVersion))
            {
                _services.GetService<IGameAnalytics>().Action("start_loading_sounds", null);

                for (var attempts = 0; !loadCompleted && attempts < MaxBundleLoadAttempts; attempts++)
                {
                    yield return StartCoroutine(GetAssetBundle(_soundsBundleUrl, (bundle, error) =>
                    {
                        if (bundle != null)
                        {
                            _soundsCollection = bundle.LoadAsset<SoundsCollection>(nameof(SoundsCollection));
                            _services.GetService<IGameAnalytics>().Action("end_loading_sounds", null);
                            loadCompleted = true;
                        }
                        else
                        {
                            Debug.LogError("Loaded bundle is NULL::" + error);
                        }
                    }, soundsCollectionBundleVersion));
                    // The wait follows every attempt, including a successful one: failing twice
                    // and succeeding on the third attempt makes three requests and three
                    // one-second waits.
                    yield return delaySec;
                }
            }
            else
            {
                yield return StartCoroutine(GetAssetBundle(_soundsBundleUrl, (bundle, error) =>
                {
                    if (bundle != null)
                    {
                        _soundsCollection = bundle.LoadAsset<SoundsCollection>(nameof(SoundsCollection));
                        loadCompleted = true;
                    }
                    else
                    {
                        Debug.LogError("Loaded bundle from cache is NULL::" + error);
                    }
                }, soundsCollectionBundleVersion));
            }


            // The callbacks set the completion flag whenever a bundle arrived; on failure,
            // analytics receives the version that was requested.
            if (loadCompleted)
            {
                _isLoaded = true;
                OnSoundsLoaded?.Invoke();
                Debug.Log("Sounds loaded");
            }
            else
            {
                var errorParameters = new Dictionary<string, object>();
                errorParameters.Add("bundle_version", soundsCollectionBundleVersion);
                _services.GetService<IGameAnalytics>().Error(Errors.Loaded, "loading_sounds", errorParameters);
            }
        }

        /// <summary>
        /// Calls onDownload only on success; network and HTTP errors are just logged, so the
        /// caller's state stays unchanged.
        /// </summary>
        private IEnumerator GetTextFile(string url, Action<string> onDownload)
        {
            // The using block disposes the request once its response has been handled.
            using (UnityWebRequest request = UnityWebRequest.Get(url))
            {
                yield return request.SendWebRequest();

                if (request.isNetworkError || request.isHttpError)
                {
                    Debug.Log(request.error);
                }
                else
                {
                    Debug.Log("load file::" + request.downloadHandler.text);
                    onDownload(request.downloadHandler.text);
                }
            }
        }

        private IEnumerator GetAssetBundle(string url, Action<AssetBundle, string> result, int version)
        {
            // Waits one frame at a time until Unity's cache system is ready.
            while (!Caching.ready)
            {
                yield return null;
            }

            // The version is cast to uint for the cache key, so -1 becomes 4294967295; a CRC of 0
            // skips CRC checking.
            using (var request = UnityWebRequestAssetBundle.GetAssetBundle(url, (uint)version, 0u))
            {
                yield return request.SendWebRequest();
                if (request.isNetworkError || request.isHttpError)
                {
                    Debug.LogError("Asset bundle loading error::" + request.error);
                    // The error string passed on is empty, so the actual error appears only in the
                    // log line above.
                    result(null, "");
                }
                else
                {
                    var bundle = DownloadHandlerAssetBundle.GetContent(request);
                    result(bundle, "");
                }
            }
        }

        #region ISoundManager
        void ISoundManager.SetCollection(SoundsCollection soundsCollection)
        {
            _soundsCollection = soundsCollection;
        }

        bool ISoundManager.IsLoaded
        {
            get { return _isLoaded; }
        }

        /// <summary>
        /// Each volume setter stores the raw value for the getter and writes
        /// _volumeCurve.Evaluate(value) to the mixer: setting 0.5 stores 0.5 and sends the curve's
        /// value at 0.5.
        /// </summary>
        float ISoundManager.MasterVolume
        {
            get { return _masterVolume; }
            set
            {
                _masterVolume = value;
                _mixer.SetFloat(MasterVolumeKey, _volumeCurve.Evaluate(_masterVolume));
            }
        }

        float ISoundManager.MusicVolume
        {
            get { return _musicVolume; }
            set
            {
                _musicVolume = value;
                _mixer.SetFloat(MusicVolumeKey, _volumeCurve.Evaluate(_musicVolume));
            }
        }

        float ISoundManager.AmbientVolume
        {
            get { return _ambientVolume; }
            set
            {
                _ambientVolume = value;
                _mixer.SetFloat(AmbientVolumeKey, _volumeCurve.Evaluate(_ambientVolume));
            }
        }

        float ISoundManager.SfxVolume
        {
            get { return _sfxVolume; }
            set
            {
                _sfxVolume = value;
                _mixer.SetFloat(SfxVolumeKey, _volumeCurve.Evaluate(_sfxVolume));
            }
        }

        /// <summary>
        /// Public and not curve-mapped: the value goes to the mixer unchanged.
        /// </summary>
        public float MusicCutoffFreq
        {
            get { return _musicCutoffFreq; }
            set
            {
                _musicCutoffFreq = value;
                _mixer.SetFloat(MusicCutoffFreqKey, value);
            }
        }

        /// <summary>
        /// Goes through MusicCutoffFreq, so true writes 400 and false writes 22000 to the mixer.
        /// </summary>
        bool ISoundManager.SetLowpass
        {
            get { return _lowpassEnabled; }
            set
            {
                _lowpassEnabled = value;
                MusicCutoffFreq = _lowpassEnabled ? LowpassOnFreq : LowpassOffFreq;
            }
        }

        /// <summary>
        /// The Sounds value indexes AudioClips directly, and with no collection or an index past
        /// the end nothing plays. The volume argument scales the clip's configured volume, so 0.8
        /// and 0.5 give 0.4.
        /// </summary>
        void ISoundManager.PlaySfxSound(Sounds sound, float volume)
        {
            if (_soundsCollection == null)
            {
                return;
            }

            var idx = (int)sound;

            if (idx >= _soundsCollection.AudioClips.Length)
            {
                return;
            }

            var audioData = _soundsCollection.AudioClips[idx];
            _audioSfx.PlayOneShot(audioData.Clip, audioData.Volume * volume);
        }

        /// <summary>
        /// Takes a pooled source at the parent's position; with a positive duration the sound
        /// follows the parent until the time runs out or the parent is destroyed.
        /// </summary>
        void ISoundManager.Play2DSoundLinked(Transform parent, Sounds sound, Vector2 distances, float duration, float volume)
        {
            var poolIndex = GetAudioFromPool();
            PlaySoundFromPool(poolIndex, sound, parent.position, distances, duration, volume, parent);
        }

        /// <summary>
        /// Plays on the caller's own source, not on the pool; disabled sources and a missing
        /// collection are skipped.
        /// </summary>
        void ISoundManager.Play2DSound(AudioSource source, Sounds sound, bool loop, float volume)
        {
            if (!source.enabled || _soundsCollection == null)
            {
                return;
            }

            AudioData audioData;

            // Moves the source to listener depth only when its z differs by more than
            // Mathf.Approximately's tolerance.
            if (!Mathf.Approximately(_listenerDepth, source.transform.position.z))
            {
                var pos = source.transform.position;
                source.transform.position = new Vector3(pos.x, pos.y, _listenerDepth);
            }

            audioData = _soundsCollection.AudioClips[(int)sound];
            source.clip = audioData.Clip;
            source.loop = loop;
            source.volume = audioData.Volume * volume;
            source.Play();
        }

        void ISoundManager.Play2DSound(Vector2 position, Sounds sound, Vector2 distances, float duration, float volume)
        {
            // Resolves to the private overload below, which shares the pool path with the linked
            // variant.
            Play2DSound(position, sound, distances, duration, volume);
        }

        private void Play2DSound(Vector2 position, Sounds sound, Vector2 distances, float duration, float volume)
        {
            var poolIndex = GetAudioFromPool();
            PlaySoundFromPool(poolIndex, sound, position, distances, duration, volume);
        }

        /// <summary>
        /// Starting at the cursor, skips sources that are playing. On running past the end it wraps
        /// to index 0 and, if that source is busy too, adds a new source and returns its index.
        /// With pool [busy, free] and cursor 0 the result is 1; with [busy, busy] it is the new
        /// index 2.
        /// </summary>
        private int GetAudioFromPool()
        {
            while (true)
            {
                if (_audio2DPool[_poolIndex].isPlaying)
                {
                    _poolIndex++;
                    if (_poolIndex >= _audio2DPool.Count)
                    {
                        _poolIndex = 0;
                        if (_audio2DPool[_poolIndex].isPlaying)
                        {
                            // New audio source
                            var asPrefab = Instantiate(_audio2d, transform).GetComponent<AudioSource>();
                            asPrefab.outputAudioMixerGroup = _mixer.FindMatchingGroups(MixerGroupNameSfx)[0];
                            _audio2DPool.Add(asPrefab);
                            _poolIndex = _audio2DPool.Count - 1;
                        }
                    }
                }
                else
                {
                    break;
                }
            }

            return _poolIndex;
        }

        private void PlaySoundFromPool(int poolIndex, Sounds sound, Vector2 position, Vector2 distances, float duration,
            float volume, Transform parent = null)
        {
            var idx = (int)sound;

            // The sound index and pool index are checked first, so an invalid request returns
            // before any source is changed.
            if (_soundsCollection == null || idx < 0 || idx >= _soundsCollection.AudioClips.Length)
            {
                return;
            }

            if (poolIndex < 0 || poolIndex >= _audio2DPool.Count)
            {
                return;
            }

            Debug.Assert(_audio2DPool[poolIndex] != null);

            var audioData = _soundsCollection.AudioClips[idx];

            // distances.x and distances.y become the minimum and maximum attenuation distances,
            // with the minimum lowered by Mathf.Epsilon.
            _audio2DPool[poolIndex].minDistance = distances.x - Mathf.Epsilon;
            _audio2DPool[poolIndex].maxDistance = distances.y;

            // Placed at listener depth, so only x and y set its distance to the camera.
            _audio2DPool[poolIndex].transform.position = new Vector3(position.x, position.y, _listenerDepth);
            _audio2DPool[poolIndex].volume = audioData.Volume * volume;
            _audio2DPool[poolIndex].clip = audioData.Clip;
            // A positive duration loops the clip until a StopSound coroutine stops it, while zero
            // or a negative value plays it once. A looping source stays busy for GetAudioFromPool
            // until it is stopped.
            if (duration > 0)
            {
                _audio2DPool[poolIndex].loop = true;

                if (parent)
                {
                    StartCoroutine(StopSound(_audio2DPool[poolIndex], duration, parent));
                }
                else
                {
                    StartCoroutine(StopSound(_audio2DPool[poolIndex], duration));
                }
            }
            else
            {
                _audio2DPool[poolIndex].loop = false;
            }
            _audio2DPool[poolIndex].Play();
        }

        void ISoundManager.Stop2DSound(AudioSource audio)
        {
            // Disabled sources are ignored; any other source stops at once.
            if (!audio.enabled)
            {
                return;
            }

            audio.Stop();
        }

        /// <summary>
        /// Waits for the clip's length, then frees its sample data.
        /// </summary>
        private IEnumerator UnloadClip(AudioClip clip)
        {
            yield return new WaitForSeconds(clip.length);
            clip.UnloadAudioData();
        }

        /// <summary>
        /// WaitForSeconds counts scaled time, so changes to the time scale alter when the sound
        /// stops.
        /// </summary>
        private IEnumerator StopSound(AudioSource audioSource, float duration)
        {
            yield return new WaitForSeconds(duration);
            audioSource.Stop();
        }

        /// <summary>
        /// Counts down by frame time and moves the source to the parent after each frame; a
        /// destroyed parent ends the loop early and stops the sound at once.
        /// </summary>
        private IEnumerator StopSound(AudioSource audioSource, float duration, Transform parent)
        {
            var timer = duration;
            var audioTransform = audioSource.transform;

            while (timer > 0 && parent)
            {
                timer -= Time.deltaTime;
                yield return null;

                audioTransform.position = parent.transform.position;
            }

            audioSource.Stop();
        }

        /// <summary>
        /// Returns null without a collection; an out-of-range sound index throws here because it is
        /// not checked.
        /// </summary>
        AudioClip ISoundManager.GetClip(Sounds sound)
        {
            return _soundsCollection != null ? _soundsCollection.AudioClips[(int)sound].Clip : null;
        }

        #endregion ISoundManager


        /// <summary>
        /// Runs from the component's inspector context menu; -80 goes through the volume curve like
        /// any other setter value.
        /// </summary>
        [ContextMenu("Off sounds")]
        private void TestOffSounds()
        {
            (this as ISoundManager).SfxVolume = -80;
            (this as ISoundManager).MusicVolume = -80;
        }
    }
}

/*
 * Applies and removes status effects on one character, each identified by an integer id: camera
 * image filters on the main camera, shader components on the head, body and legs sprites, spawned
 * child objects, speed modifiers, a knockback push and a teleport. Init must run first, because it
 * indexes the effect collection by id, registers one start handler per effect type and wraps the
 * three animators in override controllers. ApplyEffect is the entry point. State 0 checks the id
 * against active effects and exclusion lists, runs the type's handler and adds a speed modifier.
 * State 1 tears the effect down. Handlers record what they create in _effectObjects and
 * _effectBreaker, and StopEffect later destroys those objects or runs those actions. Tweens that
 * outlive a call are kept in fields so OnDestroy can kill them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Mirror;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace Game
{
    /// <summary>
    /// Both interfaces are implemented explicitly, so Init and ApplyEffect can only be called
    /// through IInitalizable and IEffectsController references.
    /// </summary>
    public class EffectsController : MonoBehaviour, IEffectsController, IInitalizable
    {
        /// <summary>
        /// Source of every EffectDescription. Each entry's Id must be unique, because Init adds the
        /// entries to dictionaries with Add, which throws on a repeated key.
        /// </summary>
        [SerializeField] private EffectsCollection _effectsCollection;
        /// <summary>
        /// The three body-part renderers that sprite effects attach to, always passed in head,
        /// body, legs order. StopEffect resets their shared material textures.
        /// </summary>
        [SerializeField] private SpriteRenderer _headSprite;
        [SerializeField] private SpriteRenderer _bodySprite;
        [SerializeField] private SpriteRenderer _legsSprite;
        /// <summary>
        /// These animators run only while a clip-based sprite effect plays, and StopEffect switches
        /// all three off.
        /// </summary>
        [SerializeField] private Animator _headAnimator;
        [SerializeField] private Animator _bodyAnimator;
        [SerializeField] private Animator _legsAnimator;
        /// <summary>
        /// Layers tested by the push raycast; any hit ends the push.
        /// </summary>
        [SerializeField] private LayerMask _wallsLayer;

        private IServices _services;
        private ICharacterView _charView;
        private ISoundManager _soundManager;
        private ITeleportManager _teleportManager;
        private IClientManager _clientManager;
        /// <summary>
        /// Ids of active effects in the order they were added. CanAddEffect reads this list to
        /// refuse duplicates and excluded combinations.
        /// </summary>
        private List<int> _currentEffects;
        /// <summary>
        /// Both tables are filled from _effectsCollection in Init and read with the indexer, so an
        /// id missing from the collection throws KeyNotFoundException in ApplyEffect.
        /// </summary>
        private Dictionary<int, EffectTypes> _effectIdTypes;
        private Dictionary<int, EffectDescription> _effectIdDescription;
        /// <summary>
        /// Maps each effect type to its start handler. A type with no entry throws when ApplyEffect
        /// dispatches it.
        /// </summary>
        private Dictionary<EffectTypes, Action<int>> _effectTypeActions;
        /// <summary>
        /// Objects each active effect created: filter components, sprite components or spawned
        /// instances. StopEffect destroys them and removes the entry. Only one entry per id can
        /// exist, since a second Dictionary.Add with the same key throws.
        /// </summary>
        private Dictionary<int, UnityEngine.Object[]> _effectObjects;
        /// <summary>
        /// Undo actions, here speed modifier removals, which ProcessEffectBreaker runs once when
        /// the effect stops.
        /// </summary>
        private Dictionary<int, Action> _effectBreaker;
        private Camera _mainCamera;
        /// <summary>
        /// Sender and target of the ApplyEffect call in progress. FxPush and FxTeleport read these
        /// fields instead of taking arguments, and every new call overwrites them.
        /// </summary>
        private uint _sender;
        private uint _target;
        /// <summary>
        /// Kept so that a new push can cancel the previous one and OnDestroy can kill whatever is
        /// still running.
        /// </summary>
        private Sequence _pushTween;
        private Tween _slowdownTween;
        private Tween _teleportTween;
        private OutlineObjectController _outlineObjectController;
        /// <summary>
        /// Ids of active effects that added sprite shader components. The outline is re-enabled
        /// only once this list is empty.
        /// </summary>
        private List<int> _spriteEffects;

        /// <summary>
        /// Name of the first clip in each animator's original controller. It is the key under which
        /// ApplySpriteEffect swaps in a smoke clip.
        /// </summary>
        private string _defaultHeadClip;
        private string _defaultBodyClip;
        private string _defaultLegsClip;
        private AnimatorOverrideController _headAnimOverrideConroller;
        private AnimatorOverrideController _bodyAnimOverrideConroller;
        private AnimatorOverrideController _legsAnimOverrideConroller;

        void IInitalizable.Init(IServices services)
        {
            _services = services;
            _currentEffects = new List<int>();
            _charView = GetComponent<ICharacterView>();
            _soundManager = _services.GetService<ISoundManager>();
            _clientManager = _services.GetService<IClientManager>();
            _teleportManager = _services.GetService<ITeleportManager>();
            _outlineObjectController = GetComponent<OutlineObjectController>();
            _mainCamera = Camera.main;
            _effectIdTypes = new Dictionary<int, EffectTypes>();
            _effectTypeActions = new Dictionary<EffectTypes, Action<int>>();
            _effectObjects = new Dictionary<int, UnityEngine.Object[]>();
            _effectBreaker = new Dictionary<int, Action>();
            _spriteEffects = new List<int>();
            _effectIdDescription = new Dictionary<int, EffectDescription>();
            // i holds the count and j the index. Example: entries with ids 4, 9 and 12 give three
            // keys in each table, while a repeated id throws ArgumentException and aborts Init.
            for (int i = _effectsCollection.Effects.Count, j = 0; j < i; j++)
            {
                _effectIdTypes.Add(_effectsCollection.Effects[j].Id, _effectsCollection.Effects[j].EffectType);
                _effectIdDescription.Add(_effectsCollection.Effects[j].Id, _effectsCollection.Effects[j]);
            }

            // Handlers must be registered before any ApplyEffect call, because that call
            // dispatches through _effectTypeActions by the effect's type.
            AddEffectActions();

            // The head animator gets an override controller layered over its current controller.
            // The first clip's name is saved before the swap, so ApplySpriteEffect can later
            // replace that clip. A controller with no clips makes the [0] index throw.
            _headAnimOverrideConroller = new AnimatorOverrideController();
            _defaultHeadClip = _headAnimator.runtimeAnimatorController.animationClips[0].name;
            _headAnimOverrideConroller.runtimeAnimatorController = _headAnimator.runtimeAnimatorController;
            _headAnimator.runtimeAnimatorController = _headAnimOverrideConroller;
            
            // Same wrapping for the body animator, then for the legs animator.
            _bodyAnimOverrideConroller = new AnimatorOverrideController();
            _defaultBodyClip = _bodyAnimator.runtimeAnimatorController.animationClips[0].name;
            _bodyAnimOverrideConroller.runtimeAnimatorController = _bodyAnimator.runtimeAnimatorController;
            _bodyAnimator.runtimeAnimatorController = _bodyAnimOverrideConroller;
            
            _legsAnimOverrideConroller = new AnimatorOverrideController();
            _defaultLegsClip = _legsAnimator.runtimeAnimatorController.animationClips[0].name;
            _legsAnimOverrideConroller.runtimeAnimatorController = _legsAnimator.runtimeAnimatorController;
            _legsAnimator.runtimeAnimatorController = _legsAnimOverrideConroller;
        }

        /// <summary>
        /// effectState 0 starts the effect and 1 stops it; any other value throws
        /// ArgumentOutOfRangeException. effectId must exist in the collection, because the
        /// OnlyLocalPlayer check indexes its description before anything else.
        /// </summary>
        void IEffectsController.ApplyEffect(int effectId, int effectState, bool isLocalPlayer, uint target, uint sender)
        {
            // Effects flagged OnlyLocalPlayer are ignored on other characters, for both start and
            // stop.
            if (_effectIdDescription[effectId].OnlyLocalPlayer && !isLocalPlayer)
            {
                return;
            }

            // Stored before dispatch because the handlers read these fields rather than
            // parameters.
            _sender = sender;
            _target = target;
            switch (effectState)
            {
                case 0:
                    // Start order matters: exclusions are checked, conflicting effects are
                    // stopped, the id is recorded, the type handler runs, and then FxSpeedChange
                    // adds a speed modifier, its undo action and a sound. That last step happens
                    // for every started effect whatever its type. A refused start changes nothing.
                    if (CanAddEffect(effectId))
                    {
                        CheckEffectForReplace(effectId);
                        _currentEffects.Add(effectId);
                        _effectTypeActions[_effectIdTypes[effectId]].Invoke(effectId);
                        FxSpeedChange(effectId);
                    }

                    break;
                case 1:
                    // Stop also runs for an id that is not active. List.Remove then returns false,
                    // and StopEffect skips the missing objects and breaker but still disables the
                    // animators.
                    _currentEffects.Remove(effectId);
                    StopEffect(effectId);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Refuses an id that is already active, or one whose own ExceptCombination list names any
        /// active id. Example: with {3, 7} active, effect 5 listing [7, 11] overlaps on 7 and is
        /// refused. Only the new effect's list is consulted, so 7 listing 5 would not block 5.
        /// </summary>
        private bool CanAddEffect(int id)
        {
            var alreadyHaveId = _currentEffects.Contains(id);
            var alreadyHaveExepetedEffect = new HashSet<int>(_currentEffects)
                .Overlaps(_effectIdDescription[id].ExceptCombination.Select(x => x.Id).ToList());

            return !alreadyHaveId && !alreadyHaveExepetedEffect;
        }

        /// <summary>
        /// Only a new effect whose TypeOfEffect is None replaces others, and it stops every active
        /// effect of kind None or Teleport first. StopEffect removes their objects, speed modifier
        /// and sprite state. Their ids stay in _currentEffects, which only the state 1 branch of
        /// ApplyEffect clears.
        /// </summary>
        private void CheckEffectForReplace(int id)
        {
            if (_effectIdDescription[id].TypeOfEffect == TypeOfEffect.None)
            {
                for (int i = 0; i < _currentEffects.Count; i++)            
                {
                    if (_effectIdDescription[_currentEffects[i]].TypeOfEffect == TypeOfEffect.None || _effectIdDescription[_currentEffects[i]].TypeOfEffect == TypeOfEffect.Teleport)
                    {
                        Debug.Log("check for replace and stop::" + _currentEffects[i]);
                        StopEffect(_currentEffects[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Registers the start handler for each effect type ApplyEffect can dispatch. Most handlers
        /// follow one of three patterns: camera filter, sprite shader or spawned object.
        /// SpeedChange has an empty handler and relies on FxSpeedChange, which ApplyEffect runs for
        /// every started effect.
        /// </summary>
        private void AddEffectActions()
        {
            _effectTypeActions.Add(EffectTypes.Flys, FxFlys);
            _effectTypeActions.Add(EffectTypes.Teleport, FxTeleport);
            _effectTypeActions.Add(EffectTypes.SpeedChange, x => { });
            _effectTypeActions.Add(EffectTypes.Push, FxPush);
            _effectTypeActions.Add(EffectTypes.Beans, FxBeans);
            _effectTypeActions.Add(EffectTypes.Crys, FxCrys);
            _effectTypeActions.Add(EffectTypes.Hearts, FxHearts);
            _effectTypeActions.Add(EffectTypes.VfxCompression, VfxCompression);
            _effectTypeActions.Add(EffectTypes.VfxFire, VfxFire);
            _effectTypeActions.Add(EffectTypes.VfxFrosen, VfxFrosen);
            _effectTypeActions.Add(EffectTypes.VfxIce, VfxIce);
            _effectTypeActions.Add(EffectTypes.VfxJelly, VfxJelly);
            _effectTypeActions.Add(EffectTypes.VfxNewTeleportation, VfxNewTeleportation);
            _effectTypeActions.Add(EffectTypes.VfxPlasmaRainbow, VfxPlasmaRainbow);
            _effectTypeActions.Add(EffectTypes.VfxStone, VfxStone);
            _effectTypeActions.Add(EffectTypes.VfxHologram, VfxHologram);
            _effectTypeActions.Add(EffectTypes.VfxNegative, VfxNegative);
            _effectTypeActions.Add(EffectTypes.VfxSmokeSig, VfxSmokeSig);
            _effectTypeActions.Add(EffectTypes.VfxSmokePipe, VfxSmokePipe);
            _effectTypeActions.Add(EffectTypes.VfxSmokeVape, VfxSmokeVape);
            _effectTypeActions.Add(EffectTypes.VfxWaterfall, VfxWaterfall);
            _effectTypeActions.Add(EffectTypes.Pfx3DShield, Pfx3dSheild);
            _effectTypeActions.Add(EffectTypes.PfxBrokenScreen, PfxBrokenScreen);
            _effectTypeActions.Add(EffectTypes.PfxDistortionBigFace, PfxDistortionBigFace);
            _effectTypeActions.Add(EffectTypes.PfxDistortionDream, PfxDistortionDream);
            _effectTypeActions.Add(EffectTypes.PfxDistortionDream2, PfxDistortionDream2);
            _effectTypeActions.Add(EffectTypes.PfxDistortionLens, PfxDistrotionLens);
            _effectTypeActions.Add(EffectTypes.PfxDistortionTwist, PfxDistortionTwist);
            _effectTypeActions.Add(EffectTypes.PfxDrunk, PfxDrunk);
            _effectTypeActions.Add(EffectTypes.PfxDrunk2, PfxDrunk2);
            _effectTypeActions.Add(EffectTypes.PfxFocus, PfxFocus);
            _effectTypeActions.Add(EffectTypes.PfxFunk, PfxFunk);
            _effectTypeActions.Add(EffectTypes.PfxVisionRainbow, PfxVisionRainbow);
            _effectTypeActions.Add(EffectTypes.PfxDrawingBlue, PfxDrawingBlue);
            _effectTypeActions.Add(EffectTypes.PfxAdjustPre, PfxAdjustPre);
            _effectTypeActions.Add(EffectTypes.PfxChromaticAberration, PfxChromaticAberration);
        }

        /// <summary>
        /// Camera filter handlers all follow this form. They add a filter component to the main
        /// camera, register it under the id so StopEffect destroys it, and play the effect's sound.
        /// </summary>
        private void PfxChromaticAberration(int id)
        {
            var effect = _mainCamera.gameObject.AddComponent<CameraFilterPack_Color_Chromatic_Aberration>();
            _effectObjects.Add(id, new[] {effect});
            PlaySfx(id);
        }
        
        private void PfxAdjustPre(int id)
        {
            var effect = _mainCamera.gameObject.AddComponent<CameraFilterPack_Colors_Adjust_PreFilters>();
            // Sets this filter's preset to _8bits; the other filters keep their component
            // defaults.
            effect.filterchoice = CameraFilterPack_Colors_Adjust_PreFilters.filters._8bits;
            _effectObjects.Add(id, new[] {effect});
            PlaySfx(id);
        }

        private void PfxDrawingBlue(int id)
        {
            var effect = _mainCamera.gameObject.AddComponent<CameraFilterPack_Drawing_BluePrint>();
            _effectObjects.Add(id, new UnityEngine.Object[] {effect});
            PlaySfx(id);
        }

        private void PfxVisionRainbow(int id)
        {
            var effect = _mainCamera.gameObject.AddComponent<CameraFilterPack_Vision_Rainbow>();
            _effectObjects.Add(id, new[] {effect});
            PlaySfx(id);
        }

        /// <summary>
        /// Hearts, crystals, beans and flies each spawn their description's FxObject through
        /// ApplyObjectEffect.
        /// </summary>
        private void FxHearts(int id)
        {
            ApplyObjectEffect(id);
        }

        private void FxCrys(int id)
        {
            ApplyObjectEffect(id);
        }

        private void FxBeans(int id)
        {
            ApplyObjectEffect(id);
        }

        /// <summary>
        /// Sprite shader handlers add one component of the shader type to each of the three
        /// body-part sprites. They register all three as one entry, so StopEffect removes them
        /// together.
        /// </summary>
        private void VfxWaterfall(int id)
        {
            var effect = ApplySpriteEffect<_2dxFX_Waterfall>(new[] {_headSprite, _bodySprite, _legsSprite}, id);
            _effectObjects.Add(id, effect);
            PlaySfx(id);
        }

        private void VfxSmokeVape(int id)
        {
            // Smoke effects also pass the description's first clip, which ApplySpriteEffect plays
            // on all three animators. An empty Clips list throws here.
            var clip = _effectIdDescription[id].Clips[0];
            var effect = ApplySpriteEffect<_2dxFX_Smoke>(new[] {_headSprite, _bodySprite, _legsSprite}, id, clip);
            _effectObjects.Add(id, effect);
            PlaySfx(id);
        }

        private void VfxSmokePipe(int id)
        {
            var clip = _effectIdDescription[id].Clips[0];
            var effect = ApplySpriteEffect<_2dxFX_Smoke>(new[] {_headSprite, _bodySprite, _legsSprite}, id, clip);
            _effectObjects.Add(id, effect);
            PlaySfx(id);
        }

        private void VfxSmokeSig(int id)
        {
            var clip = _effectIdDescription[id].Clips[0];
            var effect = ApplySpriteEffect<_2dxFX_Smoke>(new[] { _headSprite, _bodySprite, _legsSprite }, id, clip);
            _effectObjects.Add(id, effect);
            PlaySfx(id);
        }

        private void VfxNegative(int id)
        {
            var effect = ApplySpriteEffect<_2dxFX_Negative>(new[] {_headSprite, _bodySprite, _legsSprite}, id);
            _effectObjects.Add(id, effect);
            PlaySfx(id);
        }

        private void VfxHologram(int id)
        {
            var effect = ApplySpriteEffect<_2dxFX_Hologram>(new[] {_headSprite, _bodySprite, _legsSprite}, id);
            _effectObjects.Add(id, effect);
            PlaySfx(id);
        }

        /// <summary>
        /// Knocks this character away from the effect's sender and slows it down for the effect's
        /// Duration. If the sender is not in the client manager's character table, nothing moves.
        /// </summary>
        private void FxPush(int id)
        {
            var isExist = _clientManager.Characters.TryGetValue(_sender, out var character);
            if (isExist)
            {
                // The modifier amount is Speed minus 0.1, clamped at zero. Example: Speed 3 gives
                // -2.9. That modifier is added only when 2.9 exceeds MinSpeed plus Epsilon, and a
                // delayed call removes it after Duration.
                var speedDecreaseFactor = Mathf.Clamp(_charView.GetCharacter.Speed - 0.1f, 0, float.MaxValue);
                if (speedDecreaseFactor > Mathf.Epsilon + _clientManager.GetCommonSettings.MinSpeed)
                {
                    var modId = _charView.GetCharacter.AddSpeedMod(-speedDecreaseFactor);
                    _slowdownTween = DOVirtual.DelayedCall(_effectIdDescription[id].Duration, () =>
                    {
                        _charView.GetCharacter.RemoveSpeedMod(modId);
                    });
                }
                else
                {
                    // When the character is already too slow, no new modifier is added and the
                    // previous slowdown tween, if any, is restarted.
                    _slowdownTween?.Restart();
                }

                // The vector points from the sender to this character, so the push moves it away.
                // The z part is zeroed before use.
                var diff = transform.position - character.CharacterTransform.position;
                var dir = diff.normalized;
                var power = _effectIdDescription[id].PushPower;
                var posCorrector = 0f;

                dir = new Vector3(dir.x, dir.y, posCorrector);
                // Killing the old sequence keeps two pushes from moving the character at the same
                // time.
                _pushTween?.Kill();
                _pushTween = DOTween.Sequence();
                // After LocalApplyDelay, value falls from 1 to 0 over Duration. Each frame's step
                // is dir * PushPower * deltaTime * value, so the push fades linearly. Example:
                // PushPower 10 at 60 fps moves about 0.17 units in the first frame and almost
                // nothing at the end.
                _pushTween.AppendInterval(_effectIdDescription[id].LocalApplyDelay);
                _pushTween.Append(DOVirtual.Float(1, 0, _effectIdDescription[id].Duration, value =>
                {
                    var raycastHit2D = (Vector2) dir * power * Time.deltaTime * value;
                    // Each step is raycast from the legs pivot on _wallsLayer for exactly the
                    // step's length. The parent transform moves only when nothing is hit, and a
                    // hit ends the whole push.
                    var hit = Physics2D.Raycast(_charView.GetLegsPivot.position, dir, raycastHit2D.magnitude,
                        _wallsLayer);
                    if (hit.collider == null)
                    {
                        transform.parent.Translate(raycastHit2D);
                    }
                    else
                    {
                        _pushTween.Kill();
                    }
                }));
                _pushTween.Play();
            }
            else
            {
                _clientManager.Characters.Remove(_sender);
            }
        }

        private void PfxFunk(int id)
        {
            var effect = _mainCamera.gameObject.AddComponent<CameraFilterPack_FX_Funk>();
            _effectObjects.Add(id, new[] {effect});
            PlaySfx(id);
        }

        private void PfxFocus(int id)
        {
            var effect = _mainCamera.gameObject.AddComponent<CameraFilterPack_Blur_Focus>();
            _effectObjects.Add(id, new[] {effect});
            PlaySfx(id);
        }

        private void PfxDrunk2(int id)
        {
            var effect = _mainCamera.gameObject.AddComponent<CameraFilterPack_FX_Drunk2>();
            _effectObjects.Add(id, new[] {effect});
            PlaySfx(id);
        }

        private void PfxDrunk(int id)
        {
            var effect = _mainCamera.gameObject.AddComponent<CameraFilterPack_FX_Drunk>();
            _effectObjects.Add(id, new[] {effect});
            PlaySfx(id);
        }

        private void PfxDistortionTwist(int id)
        {
            var effect = _mainCamera.gameObject.AddComponent<CameraFilterPack_Distortion_Twist>();
            _effectObjects.Add(id, new[] {effect});
            PlaySfx(id);
        }

        private void PfxDistrotionLens(int id)
        {
            var effect = _mainCamera.gameObject.AddComponent<CameraFilterPack_Distortion_Lens>();
            _effectObjects.Add(id, new[] {effect});
            PlaySfx(id);
        }

        private void PfxDistortionDream(int id)
        {
            var effect = _mainCamera.gameObject.AddComponent<CameraFilterPack_Distortion_Dream>();
            _effectObjects.Add(id, new[] {effect});
            PlaySfx(id);
        }

        private void PfxDistortionDream2(int id)
        {
            var effect = _mainCamera.gameObject.AddComponent<CameraFilterPack_Distortion_Dream2>();
            _effectObjects.Add(id, new[] {effect});
            PlaySfx(id);
        }

        private void PfxDistortionBigFace(int id)
        {
            var effect = _mainCamera.gameObject.AddComponent<CameraFilterPack_Distortion_BigFace>();
            _effectObjects.Add(id, new[] {effect});
            PlaySfx(id);
        }

        private void PfxBrokenScreen(int id)
        {
            var effect = _mainCamera.gameObject.AddComponent<CameraFilterPack_Broken_Screen>();
            _effectObjects.Add(id, new[] {effect});
            PlaySfx(id);
        }

        private void Pfx3dSheild(int id)
        {
            var effect = _mainCamera.gameObject.AddComponent<CameraFilterPack_3D_Shield>();
            _effectObjects.Add(id, new[] {effect});
            PlaySfx(id);
        }

        /// <summary>
        /// Adds the description's SpeedAdd as a speed modifier and stores its removal in
        /// _effectBreaker, so StopEffect can undo it. Dictionary.Add throws if a breaker for this
        /// id is still stored. It also calls PlaySfx for the id.
        /// </summary>
        private void FxSpeedChange(int id)
        {
            var effect = _effectIdDescription[id];
            var modId = _charView.GetCharacter.AddSpeedMod(effect.SpeedAdd);
            _effectBreaker.Add(id, () =>
            {
                _charView.GetCharacter.RemoveSpeedMod(modId);
            });
            PlaySfx(id);
        }

        private void VfxStone(int id)
        {
            var effect = ApplySpriteEffect<_2dxFX_StoneFX>(new[] {_headSprite, _bodySprite, _legsSprite}, id);
            _effectObjects.Add(id, effect);
            PlaySfx(id);
        }

        private void VfxShinyReflect(int id)
        {
            var effect = ApplySpriteEffect<_2dxFX_Shiny_Reflect>(new[] {_headSprite, _bodySprite, _legsSprite}, id);
            _effectObjects.Add(id, effect);
            PlaySfx(id);
        }

        private void VfxPlasmaRainbow(int id)
        {
            var effect = ApplySpriteEffect<_2dxFX_PlasmaRainbow>(new[] {_headSprite, _bodySprite, _legsSprite}, id);
            _effectObjects.Add(id, effect);
            PlaySfx(id);
        }

        private void VfxNewTeleportation(int id)
        {
            var effect =
                ApplySpriteEffect<_2dxFX_NewTeleportation>(new[] {_headSprite, _bodySprite, _legsSprite}, id);
            _effectObjects.Add(id, effect);
            PlaySfx(id);
        }

        private void VfxLiquid(int id)
        {
            var effect = ApplySpriteEffect<_2dxFX_Liquid>(new[] {_headSprite, _bodySprite, _legsSprite}, id);
            _effectObjects.Add(id, effect);
            PlaySfx(id);
        }

        private void VfxLightningBolt(int id)
        {
            var effect = ApplySpriteEffect<_2dxFX_LightningBolt>(new[] {_headSprite, _bodySprite, _legsSprite}, id);
            _effectObjects.Add(id, effect);
            PlaySfx(id);
        }

        private void VfxJelly(int id)
        {
            var effect = ApplySpriteEffect<_2dxFX_Jelly>(new[] {_headSprite, _bodySprite, _legsSprite}, id);
            _effectObjects.Add(id, effect);
            PlaySfx(id);
        }

        private void VfxIced(int id)
        {
            var effect = ApplySpriteEffect<_2dxFX_IcedFX>(new[] {_headSprite, _bodySprite, _legsSprite}, id);
            _effectObjects.Add(id, effect);
            PlaySfx(id);
        }

        private void VfxIce(int id)
        {
            var effect = ApplySpriteEffect<_2dxFX_Ice>(new[] {_headSprite, _bodySprite, _legsSprite}, id);
            _effectObjects.Add(id, effect);
            PlaySfx(id);
        }

        private void VfxGradients(int id)
        {
            var effect = ApplySpriteEffect<_2dxFX_4Gradients>(new[] {_headSprite, _bodySprite, _legsSprite}, id);
            _effectObjects.Add(id, effect);
            PlaySfx(id);
        }

        private void VfxFrosen(int id)
        {
            var effect = ApplySpriteEffect<_2dxFX_Frozen>(new[] {_headSprite, _bodySprite, _legsSprite}, id);
            _effectObjects.Add(id, effect);
            PlaySfx(id);
        }

        private void VfxFire(int id)
        {
            var effect = ApplySpriteEffect<_2dxFX_Fire>(new[] {_headSprite, _bodySprite, _legsSprite}, id);
            _effectObjects.Add(id, effect);
            PlaySfx(id);
        }

        private void VfxDistortion(int id)
        {
            var effect = ApplySpriteEffect<_2dxFX_Distortion>(new[] {_headSprite, _bodySprite, _legsSprite}, id);
            _effectObjects.Add(id, effect);
            PlaySfx(id);
        }

        private void VfxDesintegration(int id)
        {
            var effect = ApplySpriteEffect<_2dxFX_DesintegrationFX>(new[] {_headSprite, _bodySprite, _legsSprite}, id);
            _effectObjects.Add(id, effect);
            PlaySfx(id);
        }

        private void VfxCompression(int id)
        {
            var effect = ApplySpriteEffect<_2dxFX_CompressionFX>(new[] {_headSprite, _bodySprite, _legsSprite}, id);
            _effectObjects.Add(id, effect);
            PlaySfx(id);
        }

        /// <summary>
        /// Runs only on the character whose NetId equals the current call's target. It locks a
        /// player's movement and camera, fades in a teleport shader over 2 seconds and moves the
        /// character. It then fades the shader out over 2 seconds and releases the player.
        /// </summary>
        private void FxTeleport(int id)
        {
            ICharacter character;
            if (_charView.GetCharacter.NetId != _target)
            {
                return;
            }

            var effect = _effectIdDescription[id];
            var position = transform.position;
            _services.GetService<IClientManager>().Characters.TryGetValue(_target, out character);
            // Only players have movement and camera locked. Bots are handled only through the
            // CharacterTeleport call below.
            if (character.GetNetworkObjectType == NetworkObjectTypes.Player)
            {
                character.EnableMoving = false;
                character.CharacterView.isMoving = false;
                character.CharacterView.isMovingCamera = false;
            }

            var effectFx =
                ApplySpriteEffect<_2dxFX_NewTeleportation2>(new[] {_headSprite, _bodySprite, _legsSprite}, id);
            _effectObjects.Add(id, effectFx);
            // Shader settings shared by all three sprites; the tweens below then drive _Fade.
            foreach (var fx in effectFx)
            {
                fx.TeleportationColor = new Color32(19, 255, 0, 255);
                fx._Distortion = 0.86f;
                fx._HDR_Intensity = 1f;
            }

            _soundManager.Play2DSound(new Vector2(position.x, position.y), effect.Sfx, effect.SfxDistances,
                effect.SfxVloumeCoef);
            // Fade-in raises _Fade from 0 to 1 over 2 seconds, and the move happens in its
            // completion callback.
            _teleportTween = DOVirtual.Float(0, 1, 2, value =>
            {
                foreach (var fx in effectFx)
                {
                    fx._Fade = value;
                }
            }).OnComplete(() => // in
            {
                _soundManager.Play2DSound(transform.position, effect.SfxTeleportOut, effect.SfxDistances,
                    effect.SfxVloumeCoef);
                // A bot sends CharacterTeleport with true and a zero position. A player takes its
                // destination from the first matching rule below and reports it.
                switch (character.GetNetworkObjectType)
                {
                    case NetworkObjectTypes.Bot:
                        _services.GetService<IClientTransmitter>()
                            .CharacterTeleport(_target, true, Vector2.zero, 0);
                        break;
                    case NetworkObjectTypes.Player:
                        Debug.Log(effect.TypeOfEffect + " " + effect.Id);
                        // TeleportToPoint moves the player to the fixed TeleportToPosition and
                        // puts the camera there too.
                        if (effect.TypeOfEffect == TypeOfEffect.TeleportToPoint)
                        {
                            var charView = (CharacterView)character.CharacterView;
                            character.CharacterTransform.position = effect.TeleportToPosition;
                            charView.CameraPosition = character.CharacterTransform.position;
                            _services.GetService<IClientTransmitter>().CharacterTeleport(_target, false,
                                character.CharacterTransform.position, 0);
                        }
                        else if (effect.LocalTeleport)
                        {
                            // LocalTeleport picks a random point from the current
                            // TeleportLocalController. It sends that controller's
                            // teleportDescription uniqueId, or 0 when none is set.
                            var charView2 = (CharacterView)character.CharacterView;
                            character.CharacterTransform.position = TeleportLocalController.Current.GetRandomPoint();
                            charView2.CameraPosition = character.CharacterTransform.position;
                            var teleportDescription = 0;
                            if (TeleportLocalController.Current.teleportDescription != null)
                                teleportDescription = TeleportLocalController.Current.teleportDescription.uniqueId;
                            _services.GetService<IClientTransmitter>().CharacterTeleport(_target, false,
                                character.CharacterTransform.position, teleportDescription);
                        }
                        else if (effect.TeleportLocation == "")
                        {
                            // An empty TeleportLocation means a random point anywhere in the
                            // scene, taken from the teleport manager.
                            var charView2 = (CharacterView)character.CharacterView;
                            character.CharacterTransform.position = _teleportManager.GetRandomPointInScene();
                            charView2.CameraPosition = character.CharacterTransform.position;
                            _services.GetService<IClientTransmitter>().CharacterTeleport(_target, false,
                                character.CharacterTransform.position, 0);
                        }
                        else if (effect.TeleportLocation != "")
                        {
                            // A named location saves the exit position under the scene name's part
                            // before the first underscore, e.g. Forest for Forest_Night. It then
                            // requests a zone change with the stored WORLD_ID. The return skips
                            // the fade-out, so this method never re-enables movement on that path.
                            PlayerPrefsX.SetVector2(SceneManager.GetActiveScene().name.Split('_')[0],
                                TeleportToAnotherZoneController.PositonExit);
                            
                            _services.GetService<IClientTransmitter>().TeleportPlayerToAnotherZone(character.GetNetworkBehaviour.netId, effect.TeleportLocation, Vector3.zero, PlayerPrefs.GetString("WORLD_ID"));
                            return;
                        }
                        break;
                }

                // Fade-out replaces _teleportTween, so OnDestroy kills the tween that is running.
                // After 2 more seconds a player regains movement and camera control.
                _teleportTween = DOVirtual.Float(1, 0, 2, value => // out
                {
                    foreach (var fx in effectFx)
                    {
                        fx._Fade = value;
                    }
                }).OnComplete(() =>
                {
                    if (character.GetNetworkObjectType == NetworkObjectTypes.Player)
                    {
                        character.EnableMoving = true;
                        character.CharacterView.isMoving = true;
                        character.CharacterView.isMovingCamera = true;
                    }
                });
            });
            Debug.Log("FxTeleport");
        }

        private void FxFlys(int id)
        {
            ApplyObjectEffect(id);
        }

        /// <summary>
        /// Spawns the description's FxObject as a child of this transform at FxObjectPosition, so
        /// it follows the character. It registers the instance for StopEffect to destroy.
        /// ApplyEffect has already indexed this id, so the description is present.
        /// </summary>
        private void ApplyObjectEffect(int id)
        {
            _effectIdDescription.TryGetValue(id, out var effect);
            var effectObj = Instantiate(effect.FxObject, transform);
            effectObj.transform.localPosition = effect.FxObjectPosition;
            PlaySfx(id);
            _effectObjects.Add(id, new[] {effectObj});
        }

        /// <summary>
        /// Adds a T component to each renderer's GameObject and returns the components in the
        /// renderers' order. It also records the id in _spriteEffects and turns the outline off
        /// while any such effect is active.
        /// </summary>
        private T[] ApplySpriteEffect<T>(IReadOnlyList<SpriteRenderer> sprites, int id, AnimationClip clip = null) where T : class
        {
            _spriteEffects.Add(id);
            _outlineObjectController.Enabled = false;
            var count = sprites.Count;
            var effects = new T[count];
            for (int i = 0; i < count; i++)
            {
                // The sprite's texture is read before the component is added, then written to the
                // shared material's main texture afterwards.
                var sharedMaterial = sprites[i].sprite.texture;
                effects[i] = sprites[i].gameObject.AddComponent(typeof(T)) as T;
                sprites[i].sharedMaterial.mainTexture = sharedMaterial;
            }
            // With a clip, each override controller replaces the clip stored under its default
            // name with this clip. Each animator is then enabled and plays the clip by name.
            if (clip != null)
            {
                _headAnimator.enabled = true;
                _headAnimOverrideConroller[_defaultHeadClip] = clip;
                _headAnimator.Play(clip.name);
        
                _bodyAnimator.enabled = true;
                _bodyAnimOverrideConroller[_defaultBodyClip] = clip;
                _bodyAnimator.Play(clip.name);
        
                _legsAnimator.enabled = true;
                _legsAnimOverrideConroller[_defaultLegsClip] = clip;
                _legsAnimator.Play(clip.name);
            }
            return effects;
        }

        /// <summary>
        /// Ends one effect: destroys what it created, restores the renderers' shared material
        /// textures, runs its undo action and updates the outline state. Missing entries are
        /// skipped, so stopping an unknown or already stopped id only touches the outline and
        /// animators.
        /// </summary>
        private void StopEffect(int effectId)
        {
            _effectObjects.TryGetValue(effectId, out var objs);
            _effectObjects.Remove(effectId);
            if (objs != null)
            {
                // The textures are read before the components are destroyed and written back
                // afterwards.
                var headMaterial = _headSprite.sprite.texture;
                var bodyMaterial = _bodySprite.sprite.texture;
                var legsMaterial = _legsSprite.sprite.texture;
                // Destroys the objects in reverse order of creation.
                for (int i = objs.Length; --i > -1;)
                {
                    Destroy(objs[i]);
                }

                _headSprite.sharedMaterial.mainTexture = headMaterial;
                _bodySprite.sharedMaterial.mainTexture = bodyMaterial;
                _legsSprite.sharedMaterial.mainTexture = legsMaterial;
            }

            ProcessEffectBreaker(effectId);
            _spriteEffects.Remove(effectId);
            // The outline returns only when no sprite effect remains. Example: with two shader
            // effects active, stopping one leaves the outline off.
            _outlineObjectController.Enabled = _spriteEffects.Count == 0;
            
            // All three animators are switched off on every stop, whichever effect it was.
            _headAnimator.enabled = false;
            _bodyAnimator.enabled = false;
            _legsAnimator.enabled = false;
        }

        /// <summary>
        /// Runs the stored undo action at most once. Removing it after the call lets the same id
        /// store a new one when it is started again.
        /// </summary>
        private void ProcessEffectBreaker(int effectId)
        {
            _effectBreaker.TryGetValue(effectId, out var action);
            if (action == null)
            {
                return;
            }

            action.Invoke();
            _effectBreaker.Remove(effectId);
        }

        /// <summary>
        /// Plays the effect's Sfx as a 2D sound at this character's current x and y, using the
        /// description's distances and volume factor.
        /// </summary>
        private void PlaySfx(int id)
        {
            var effect = _effectIdDescription[id];
            var position = transform.position;
            _soundManager.Play2DSound(new Vector2(position.x, position.y), effect.Sfx, effect.SfxDistances,
                effect.SfxVloumeCoef);
        }

        /// <summary>
        /// Kills the tweens still held in fields, so their update and completion callbacks stop
        /// acting on this character once it is destroyed.
        /// </summary>
        private void OnDestroy()
        {
            _pushTween?.Kill();
            _teleportTween?.Kill();
            _slowdownTween?.Kill();
        }
    }
}

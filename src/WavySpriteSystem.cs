 /*
  * Animates swaying sprites by running a small damped spring per sprite and passing the result to
  * the sprite's materials as shader vectors. Each frame, OnUpdate walks every entity with a
  * WavySpriteComponent, Transform and SpriteRenderer. It resolves the tuning ranges through
  * RecalculateValues and loads that sprite's saved force, skew and rotation. It then steps the
  * spring, and CalculateRotationAmount adds a damped, clamped rotation. The shared float fields
  * act as per-sprite scratch space, so they are only valid between the state load and the save
  * back into _waveStates.
  */
 using Unity.Entities;
using UnityEngine;
using System.Collections.Generic;
public class WavySpriteSystem : ComponentSystem {
    private ComponentGroup _componentGroup;
    private float _waveScew;
    private float _waveForce;
    private float _waveDissipation;
    private float _waveFriction;
    private float _shakeBending;
    private float _shakeSpeed;
    private float _rotationStrength;
    private float _rotAmount;
    private Vector2 _realPivot;
    /// <summary>
    /// Stores force in x, skew in y and rotation in z for each component, carrying the wave from
    /// one frame to the next.
    /// </summary>
    private readonly Dictionary<WavySpriteComponent, Vector3> _waveStates = new Dictionary<WavySpriteComponent, Vector3>();
    /// <summary>
    /// These seeds are fixed at .5, so every range resolves to its midpoint.
    /// </summary>
    private readonly float _waveDissipationRn = .5f;
    private int _foliageShakeProp;
    private readonly float _waveFrictionRn = .5f;
    private readonly float _shakeBendingRn = .5f;
    private readonly float _shakeSpeedRn = .5f;
    private readonly float _rotationStrengthRn = .5f;
    private int _foliageZoneApplicationAndTime;
    private int _foliageRotationProp;
    private int _foliageTransformRotationProp;
    protected override void OnCreateManager() {
        _componentGroup = GetComponentGroup(typeof(WavySpriteComponent), typeof(Transform), typeof(SpriteRenderer));
        // Property IDs are resolved once here so the per-frame SetVector calls avoid string
        // lookups.
        _foliageShakeProp = Shader.PropertyToID("_FoliageShake");
        _foliageZoneApplicationAndTime = Shader.PropertyToID("_FoliageZoneApplicationAndTime");
        _foliageRotationProp = Shader.PropertyToID("_FoliageRotation");
        _foliageTransformRotationProp = Shader.PropertyToID("_FoliageTransformRotation");
       
    }

    protected override void OnUpdate() {
        int count = _componentGroup.CalculateLength();
        var deltaTime = Time.deltaTime;
        for (int i = 0; i < count; i++) {
            var trans = _componentGroup.GetComponentArray<Transform>()[i];
            var spriteRenderers = _componentGroup.GetComponentArray<SpriteRenderer>();
            var renderer = spriteRenderers[i];
            var wavySpriteComponent = _componentGroup.GetComponentArray<WavySpriteComponent>()[i];
            // Each sprite keeps its own wave state and resolves its own ranges before use.
            RecalculateValues(wavySpriteComponent);
            Vector3 state;
            // A sprite with no entry yet gets a zero vector, so it starts at rest.
            _waveStates.TryGetValue(wavySpriteComponent, out state);
            _waveForce = state.x;
            _waveScew = state.y;
            _rotAmount = state.z;
            // For example, on a first frame with deltaTime .02 and friction .1, force becomes .02,
            // skew becomes .02 × .9 = .018, and a dissipation of 1 leaves force at .018.
            _waveForce += deltaTime;
            wavySpriteComponent.Time += deltaTime;
            _waveScew += _waveForce;
            var friction = 1f - _waveFriction;
            _waveScew *= friction;
            var t = (1f - .1f * _waveDissipation);
            _waveForce *= t;
            // Mirrors the pivot's x offset toward the side the sprite is currently bending.
            var dir = _waveScew > 0 ? 1 : -1;
            // This must run after the state load because it reads and updates _waveForce and
            // _rotAmount before they are saved.
            var yRot = CalculateRotationAmount(friction, wavySpriteComponent);
            _waveStates[wavySpriteComponent] = new Vector3(_waveForce, _waveScew, _rotAmount);
            // Converts each Euler angle from degrees to radians for the shader.
            var angle = .0174532924f * trans.rotation.eulerAngles;
            _realPivot = new Vector2(wavySpriteComponent.rotationPivot.x * dir, wavySpriteComponent.rotationPivot.y);
            var pivot = (Vector2)trans.position + _realPivot;
            var s = wavySpriteComponent.Time / 20;
            var shakeInfo = new Vector4(wavySpriteComponent.underWater ? 1 : 0, _waveScew, _shakeBending, _shakeSpeed);
            var zoneInfo = new Vector3(wavySpriteComponent.coordinateApplication.x, wavySpriteComponent.coordinateApplication.y, s);
            var rotInfo = new Vector3(pivot.x, pivot.y, yRot);
            foreach (var material in renderer.materials) {
                material.SetVector(_foliageShakeProp, shakeInfo);
                material.SetVector(_foliageZoneApplicationAndTime, zoneInfo);
                material.SetVector(_foliageRotationProp, rotInfo);
                material.SetVector(_foliageTransformRotationProp, angle);
            }
        }
    }

    private float PickRandomBetween(Vector2 minMax, float randomSeed) {
        // Linear interpolation: a range of (2, 4) with seed .5 gives 2 + .5 × 2 = 3.
        return minMax.x + randomSeed * (minMax.y - minMax.x);
    }

    private void RecalculateValues(WavySpriteComponent wavySpriteComponent) {
        _waveFriction = PickRandomBetween(wavySpriteComponent.waveFriction, _waveFrictionRn);
        _waveDissipation = PickRandomBetween(wavySpriteComponent.waveDissipation, _waveDissipationRn);
        _shakeBending = PickRandomBetween(wavySpriteComponent.shakeBending, _shakeBendingRn);
        _shakeSpeed = PickRandomBetween(wavySpriteComponent.shakeSpeed, _shakeSpeedRn);
        _rotationStrength = PickRandomBetween(wavySpriteComponent.rotationStrength, _rotationStrengthRn);
    }

    private float CalculateRotationAmount(float friction, WavySpriteComponent wavySpriteComponent) {
        _rotAmount += _waveForce * _rotationStrength * .05f;
        // Adds a sine term driven by force, so the rotation oscillates as the force decays.
        _rotAmount += .005f * wavySpriteComponent.rotationBounciness * Mathf.Sin(_waveForce * wavySpriteComponent.rotationWaveSpeed) + _waveForce * .005f;
        _rotAmount *= friction;
        // Keeps the rotation within plus or minus rotationLimits before it is stored and sent to
        // the shader.
        _rotAmount = Mathf.Clamp(_rotAmount, -wavySpriteComponent.rotationLimits, wavySpriteComponent.rotationLimits);
        return _rotAmount;
    }

}

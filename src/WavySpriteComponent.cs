/*
 * Holds only serialized tuning values for a wave-and-rotation sprite effect and has no methods.
 * Most wave settings are Vector2 pairs edited as min/max sliders within the bounds given on each
 * field.
 */
using UnityEngine;

public class WavySpriteComponent : MonoBehaviour
{
    [Header("Others")]
    public bool underWater = false;
    public float Time = 0;

    [Header("Wave Properties")]
    [MinMaxSlider(0f, 1f)]
    public Vector2 waveDissipation = new Vector2(0.54f, 0.57f);
    [MinMaxSlider(0f, 1f)]
    public Vector2 waveFriction = new Vector2(0.35f, 0.40f);
    [MinMaxSlider(0f, 2f)]
    public Vector2 shakeBending = new Vector2(1.10f, 1.15f);
    [MinMaxSlider(0f, 4f)]
    public Vector2 shakeSpeed = new Vector2(3.30f, 3.80f);
    [MinMaxSlider(0f, 1f)]
    public Vector2 coordinateApplication = new Vector2(0.02f, 1f);

    [Header("Rotation Properties")]
    public Vector2 rotationPivot = new Vector2(0.00f, 0.00f);
    [MinMaxSlider(0f, 1f)]
    public Vector2 rotationStrength = new Vector2(0.038f, 0.21f);
    [Range(0.00f, 1f)]
    public float rotationLimits = 0.04f;
    [Range(1f, 6f)]
    public float rotationWaveSpeed = 0.2f;
    [Range(0f, 5f)]
    public float rotationBounciness = 0.5f;
}

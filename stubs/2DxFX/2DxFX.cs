// Stand-in for the 2DxFX sprite effects: each effect is a component that keeps its settings and
// draws nothing.
using UnityEngine;

/// <summary>
/// Each effect here is an empty component that draws nothing, unlike 2DxFX, whose components apply
/// their shader effect to the sprite.
/// </summary>
public class _2dxFX_4Gradients : MonoBehaviour { }
public class _2dxFX_CompressionFX : MonoBehaviour { }
public class _2dxFX_DesintegrationFX : MonoBehaviour { }
public class _2dxFX_Distortion : MonoBehaviour { }
public class _2dxFX_Fire : MonoBehaviour { }
public class _2dxFX_Frozen : MonoBehaviour { }
public class _2dxFX_GrayScale : MonoBehaviour { }
public class _2dxFX_Hologram : MonoBehaviour { }
public class _2dxFX_Ice : MonoBehaviour { }
public class _2dxFX_IcedFX : MonoBehaviour { }
public class _2dxFX_Jelly : MonoBehaviour { }
public class _2dxFX_LightningBolt : MonoBehaviour { }
public class _2dxFX_Liquid : MonoBehaviour { }
public class _2dxFX_Negative : MonoBehaviour { }
public class _2dxFX_NewTeleportation : MonoBehaviour { }
public class _2dxFX_PlasmaRainbow : MonoBehaviour { }
public class _2dxFX_Shiny_Reflect : MonoBehaviour { }
public class _2dxFX_Smoke : MonoBehaviour { }
public class _2dxFX_StoneFX : MonoBehaviour { }
public class _2dxFX_Waterfall : MonoBehaviour { }

public class _2dxFX_NewTeleportation2 : MonoBehaviour
{
    public Color TeleportationColor;
    public float _Fade;
    public float _Distortion;
    public float _HDR_Intensity;
}

public class _2dxFX_Outline : MonoBehaviour
{
    public float _OutLineSpread;
}

// Stand-in for the Camera Filter Pack: each filter is a component of the camera that keeps its
// settings and draws nothing.
#pragma warning disable CS8981 // the pack names its enum in lower case
using UnityEngine;

/// <summary>
/// Empty in this stub: the pack's filters apply shader effects to the camera image, while these
/// change nothing.
/// </summary>
public class CameraFilterPack_3D_Shield : MonoBehaviour { }
public class CameraFilterPack_Blur_Focus : MonoBehaviour { }
public class CameraFilterPack_Broken_Screen : MonoBehaviour { }
public class CameraFilterPack_Color_Chromatic_Aberration : MonoBehaviour { }
public class CameraFilterPack_Distortion_BigFace : MonoBehaviour { }
public class CameraFilterPack_Distortion_Dream : MonoBehaviour { }
public class CameraFilterPack_Distortion_Dream2 : MonoBehaviour { }
public class CameraFilterPack_Distortion_Lens : MonoBehaviour { }
public class CameraFilterPack_Distortion_Twist : MonoBehaviour { }
public class CameraFilterPack_Drawing_BluePrint : MonoBehaviour { }
public class CameraFilterPack_FX_Drunk : MonoBehaviour { }
public class CameraFilterPack_FX_Drunk2 : MonoBehaviour { }
public class CameraFilterPack_FX_Funk : MonoBehaviour { }
public class CameraFilterPack_Vision_Rainbow : MonoBehaviour { }

public class CameraFilterPack_Colors_Adjust_PreFilters : MonoBehaviour
{
    public enum filters
    {
        _8bits
    }

    public filters filterchoice;
}

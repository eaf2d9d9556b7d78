// Stand-ins for the camera image effects that EffectController switches: rendering is not
// rebuilt, so each is a behaviour that can be enabled and disabled and does nothing more.
using UnityEngine;

public class Generate2DReflection : MonoBehaviour
{
}

public class GlowEffectThreshold_26 : MonoBehaviour
{
}

public class MotionBlurEdge : MonoBehaviour
{
}

public class ColorCorrectionEffect : MonoBehaviour
{
}

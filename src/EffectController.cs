/*
 * Switches four image effects off when the quality level is below Good and back on otherwise. Any
 * effect reference left unset is skipped.
 */
using UnityEngine;

public class EffectController : MonoBehaviour
{
    public Generate2DReflection generate2dReflection;
    public GlowEffectThreshold_26 glowEffect;
    public MotionBlurEdge motionBlur;
    public ColorCorrectionEffect colorCorrection;

    void Update()
    {
        // This check runs every Update, so a runtime quality change takes effect on the next
        // frame. It also resets each frame any enabled state these effects were given since the
        // last one.
        if (QualitySettings.currentLevel < QualityLevel.Good)
        {
            if (generate2dReflection)
            {
                generate2dReflection.enabled = false;
            }
            if (glowEffect)
            {
                glowEffect.enabled = false;
            }
            if (motionBlur)
            {
                motionBlur.enabled = false;
            }
            if (colorCorrection)
            {
                colorCorrection.enabled = false;
            }
        }
        else
        {
            if (generate2dReflection)
            {
                generate2dReflection.enabled = true;
            }
            if (glowEffect)
            {
                glowEffect.enabled = true;
            }
            if (motionBlur)
            {
                motionBlur.enabled = true;
            }
            if (colorCorrection)
            {
                colorCorrection.enabled = true;
            }
        }
    }
}

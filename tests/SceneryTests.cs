/*
 * One scripted session checks three scenery features in turn: R moves ResetTarget to (0, 0.2, 0),
 * the combined rock mesh and a trigger change what "show Scenery" reports, and quality levels
 * switch four camera effects.
 */
using UnityEngine;
using Xunit;

public class SceneryTests
{
    [Fact]
    public void ResetTriggerQualityAndCombinedSceneryAct()
    {
        using (Game g = new Game())
        {
            g.Run("press R");
            Assert.Equal(new Vector3(0f, 0.2f, 0f), GameObject.Find("ResetTarget").transform.position);

            // The same command reports 12 shown vertices, then 4, then the rock hidden, so state
            // changes between calls.
            Assert.Contains("Combined mesh at (250.0, 17.6, 250.0) shown vertices 12", g.Run("show Scenery"));
            Assert.Contains("Combined mesh at (250.0, 17.6, 250.0) shown vertices 4", g.Run("show Scenery"));
            Assert.Contains("Rock0 at (250.0, 17.6, 250.0) hidden", g.Run("show Scenery"));
            // Entering the trigger leaves nothing shown, and leaving it leaves nothing hidden.
            g.Run("trigger enter");
            Assert.DoesNotContain("shown", g.Run("show Scenery"));
            g.Run("trigger exit");
            Assert.DoesNotContain("hidden", g.Run("show Scenery"));

            g.Run("quality Simple");
            // Under Simple each of the four effects is listed as off; under Good none is.
            Assert.Contains("Generate2DReflection (off) GlowEffectThreshold_26 (off) MotionBlurEdge (off) ColorCorrectionEffect (off)", g.Run("show Main Camera"));
            g.Run("quality Good");
            Assert.Contains("Generate2DReflection GlowEffectThreshold_26 MotionBlurEdge ColorCorrectionEffect", g.Run("show Main Camera"));
        }
    }
}

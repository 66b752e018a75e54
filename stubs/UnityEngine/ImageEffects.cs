// Stand-in for the Standard Assets legacy image effects (UnityStandardAssets.ImageEffects): their settings as plain fields, no rendering.
namespace UnityStandardAssets.ImageEffects
{
    public class PostEffectsBase : UnityEngine.MonoBehaviour { }

    public class VignetteAndChromaticAberration : PostEffectsBase
    {
        public float intensity = 0.375f;
    }

    public class BlurOptimized : PostEffectsBase
    {
        public int downsample = 1;
        public float blurSize = 3f;
        public int blurIterations = 2;
    }
}

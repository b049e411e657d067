// Stand-in for Unity's UnityEngine.Light and RenderSettings (engine core, lighting): values kept, no drawing.
namespace UnityEngine
{
    public enum LightShadows
    {
        None = 0,
        Hard = 1,
        Soft = 2
    }

    public enum FogMode
    {
        Linear = 1,
        Exponential = 2,
        ExponentialSquared = 3
    }

    /// <summary>
    /// Only these four settings exist here; Unity's Light also has members such as type, range and
    /// spotAngle, which this stub lacks.
    /// </summary>
    public class Light : Behaviour
    {
        public float intensity = 1f;
        public Color color = Color.white;
        public LightShadows shadows;
        public float shadowStrength = 1f;

        public Light()
        {
        }
    }

    public static class RenderSettings
    {
        public static bool fog;
        public static FogMode fogMode = FogMode.ExponentialSquared;
        public static Color fogColor = Color.gray;
        public static float fogDensity = 0.01f;
        public static float ambientIntensity = 1f;
    }
}

// The sound and effect prefabs the pools load by name, as the host registers them.
namespace Host
{
    public static class EffectPrefabs
    {
        public static void Register()
        {
        }
    }
}

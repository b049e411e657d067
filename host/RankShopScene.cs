// The leaderboard, nickname and shop pages of a scene, as the host builds them.
namespace Host
{
    public static class RankShopScene
    {
        public static void Create(string sceneName)
        {
        }
    }
}

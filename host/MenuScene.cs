// The "Menu" scene as the host builds it.
namespace Host
{
    public static class MenuScene
    {
        public static void Create()
        {
        }
    }
}

using System.Globalization;

namespace Game.Tests
{
    public class ReleaseBootTests
    {
        // A first start takes the device's language (the machine's UI culture) and shows its texts.
        [Fact]
        public void AFirstStartPicksTheMachinesLanguage()
        {
            CultureInfo before = CultureInfo.CurrentUICulture;
            try
            {
                CultureInfo.CurrentUICulture = new CultureInfo("fr-FR");
                World.Boot();
                World.Wait(2);
                Assert.Equal("French", PlayerSaveData.s_PlayerData.Language);
                Assert.Equal("Chapitre 1 : La route de la forêt", MyLocalization.Get(77501));
            }
            finally
            {
                CultureInfo.CurrentUICulture = before;
            }
        }

        // The release build checks the server's version: a newer one asks to update and quits,
        // an older one goes on to the opening.
        [Fact]
        public void ANewerServerVersionAsksToUpdateAndQuitsAnOlderOneGoesOn()
        {
            World.NewServer();
            try
            {
                World.Server.Version = "1.0.1";
                string prefs = World.NewPrefsFile();
                World.Boot(prefs);
                World.Wait(2);
                World.Click("BtnGuest");
                World.Wait(2);
                Assert.Equal("A new version is available. Please update the game.", World.MessageText());
                Assert.NotEqual("OPMV", SceneManager.GetActiveScene().name);
                World.Click("MsgOK");
                Assert.True(Application.isQuitRequested);

                World.Server.Version = "0.9.9";
                World.Boot(prefs);
                World.Wait(3);
                Assert.Equal("OPMV", SceneManager.GetActiveScene().name);
            }
            finally
            {
                World.NewServer();
            }
        }
    }
}

/*
 * Checks that each static-data table's InitStaticData parses CSV text with a header row into its
 * map keyed by ID. The cases cover quoted fields holding commas, empty fields that read as zero,
 * CRLF line endings, '#'-separated list fields, duplicate IDs and number parsing under a
 * comma-decimal culture. World.Reset runs first so that earlier tests leave nothing in the static
 * maps.
 */
using Xunit;

namespace Game.Tests
{
    public class StaticDataTests
    {
        [Fact]
        public void TablesReadTheCsvTextMyStaticDataManagerHandsOver()
        {
            World.Reset();
            // The empty Radius field reads as 0, and the quoted "1#2,3" stays one field because
            // its comma is inside quotes.
            SkillStaticData.InitStaticData("ID,SkillNameID,CD,Radius,SkillTrigger\n85001,76001,2.5,,\"1#2,3\"\n");
            SkillStaticData skill = SkillStaticData.s_SkillMap[85001];
            Assert.Equal(2.5f, skill.CD);
            Assert.Equal(0f, skill.Radius);
            Assert.Equal("1#2,3", skill.SkillTrigger);

            // CRLF line endings are accepted; the empty Next field reads 0; Reciprocal is 300 even
            // though the text has no such column.
            StageStaticData.InitStaticData("ID,Chapter,Next,Scene,Quest\r\n120001,1,,\"scene01, part one\",100001#100002\r\n");
            StageStaticData stage = StageStaticData.s_StageMap[120001];
            Assert.Equal(0, stage.Next);
            Assert.Equal("scene01, part one", stage.Scene);
            Assert.Equal(300, stage.Reciprocal);

            AbilityStaticData.InitStaticData("ID,Name,HP,Skilllist\n90001,\"Saltoo, the hero\",,85001#85002\n");
            Assert.Equal("Saltoo, the hero", AbilityStaticData.s_AbilityMap[90001].Name);
            // GetSkillList splits the '#' list into ints: "85001#85002" gives 85001 and 85002.
            Assert.Equal(new[] { 85001, 85002 }, AbilityStaticData.s_AbilityMap[90001].GetSkillList);

            GameItemStaticDate.InitStaticData("ID,ItemName,ItemStack,Auto\n10001,\"Energy, small\",,1\n");
            Assert.Equal("Energy, small", GameItemStaticDate.s_GameItemMap[10001].ItemName);
            // An Auto value of 1 makes IsUseWhenGet true.
            Assert.True(GameItemStaticDate.s_GameItemMap[10001].IsUseWhenGet);

            // ID 100001 appears twice, yet the map holds one entry, and its Questtype is 0, the
            // first row's empty field rather than the second row's 1, so the first row is the one
            // kept.
            TaskStaticDate.InitStaticData("ID,Require,Questtype,Award\n100001,\"90011:2\",,0\n100001,x,1,0\n");
            Assert.Single(TaskStaticDate.s_TaskMap);
            Assert.Equal(0, TaskStaticDate.s_TaskMap[100001].Questtype);

            DramaStaticData.InitStaticData("ID,Character,Content,AddTime,Next\n110101,\"1,2\",78101,,110102\n");
            Assert.Equal("1,2", DramaStaticData.s_DramaMap[110101].Character);
            Assert.Equal(0f, DramaStaticData.s_DramaMap[110101].AddTime);

            // MyLocalization needs an object tagged FungusLocalization that carries a Fungus
            // Localization component before its table is loaded.
            new UnityEngine.GameObject("FungusLocalization").AddComponent<Fungus.Localization>().gameObject.tag = "FungusLocalization";
            MyLocalization.InitStaticData("ID,Type,English\n77501,,\"Chapter 1, the forest\"\n");
            Assert.Equal("Chapter 1, the forest", MyLocalization.Get(77501));
        }

        [Fact]
        public void NumbersReadTheSameUnderACommaDecimalCulture()
        {
            World.Reset();
            System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
            // de-DE writes decimals with a comma, so "0.5" only reads as 0.5 if parsing ignores
            // the current culture.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                SkillStaticData.InitStaticData("ID,CD\n85001,0.5\n");
            }
            finally
            {
                // Restored in finally, so later tests run under the original culture even if
                // loading throws.
                System.Globalization.CultureInfo.CurrentCulture = culture;
            }
            Assert.Equal(0.5f, SkillStaticData.s_SkillMap[85001].CD);
        }
    }
}

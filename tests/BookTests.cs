// The book and the character showcase.
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class BookTests
    {
        static BookUI Book
        {
            get { return GameObject.Find("CanvasBookUI").GetComponent<BookUI>(); }
        }

        static MyCharacterShowcaseManager Showcase
        {
            get { return MyGameEventManager.s_MyGameEventManager.m_MyCharacterShowcaseManager; }
        }

        static void Run(string command)
        {
            Host.Commands.Run(command, TextWriter.Null);
        }

        // The menu's book opens with the showcase, shows its bag and quest pages, swaps the
        // stage info for the arms page and back, and closes with the showcase.
        [Fact]
        public void TheBookOpensItsPagesAndClosesWithTheShowcase()
        {
            EffectsTests.BootToMenu();
            BookUI book = Book;
            Assert.Equal(0f, book.m_thisUI.alpha);
            Assert.False(Showcase.gameObject.activeSelf);

            World.Click("BtnBook");
            Assert.Equal(1f, book.m_thisUI.alpha);
            Assert.True(book.m_CharacterShowcaseUI.gameObject.activeSelf);
            Assert.True(Showcase.gameObject.activeSelf);
            World.Click("BtnBag");
            Assert.True(World.Shown("BtnUseItem"));
            World.Click("BtnTask");
            Assert.True(World.Shown("TaskPage"));

            World.Click("BtnChapter1");
            World.Click("BtnSwitch");
            Assert.True(World.Shown("ArmsPage"));
            Assert.False(World.Shown("StageInfo"));
            World.Click("BtnSwitchBack");
            Assert.True(World.Shown("StageInfo"));
            Assert.False(World.Shown("ArmsPage"));

            World.Click("BtnCloseBook");
            Assert.Equal(0f, book.m_thisUI.alpha);
            Assert.False(book.m_CharacterShowcaseUI.gameObject.activeSelf);
            Assert.False(Showcase.gameObject.activeSelf);
        }

        // A sideways drag on the showcase image turns the showcase camera; a tap plays one of
        // the six animations.
        [Fact]
        public void AShowcaseDragTurnsTheCameraAndATapPlaysARandomAnimation()
        {
            EffectsTests.BootToMenu();
            World.Click("BtnBook");
            Transform camera = Showcase.m_Camera.transform;
            Run("drag CharacterImage 60 0");
            // 6 frames of 10 px: 100 * 0.3 / 30 = 1 degree each.
            Assert.Equal(6f, camera.eulerAngles.y, 2);
            Run("tap CharacterImage");
            Assert.InRange(Showcase.m_Anim.GetInteger("Number"), 1, 6);
        }

        // Rules of the showcase drag: only mostly sideways drags turn it, left turns back, never
        // any pitch; a move of 10 px or more is no tap; opening again faces the camera forward.
        [Fact]
        public void ShowcaseTurnsOnSidewaysDragsOnlyAndFacesForwardWhenOpenedAgain()
        {
            EffectsTests.BootToMenu();
            World.Click("BtnBook");
            Transform camera = Showcase.m_Camera.transform;
            Run("drag CharacterImage 0 60");
            Run("drag CharacterImage 20 40");
            Assert.Equal(0f, camera.eulerAngles.y, 2);
            Run("drag CharacterImage 60 0");
            Run("drag CharacterImage -30 0");
            Assert.Equal(3f, camera.eulerAngles.y, 2);
            Assert.Equal(0f, camera.eulerAngles.x, 2);
            Assert.Equal(0, Showcase.m_Anim.GetInteger("Number"));

            World.Click("BtnCloseBook");
            World.Click("BtnBook");
            Assert.Equal(0f, camera.eulerAngles.y, 2);
        }

        // Rules of the showcase animation: taps within 2 s of the last are ignored; the number is
        // cleared once the model leaves Idle, so the animation plays once.
        [Fact]
        public void ShowcaseTapsWaitTwoSecondsAndTheNumberClearsOutsideIdle()
        {
            EffectsTests.BootToMenu();
            World.Click("BtnBook");
            Animator anim = Showcase.m_Anim;
            Run("tap CharacterImage");
            Assert.NotEqual(0, anim.GetInteger("Number"));
            anim.Play("Attack", 0);
            World.Wait(Host.Commands.Frame);
            Assert.Equal(0, anim.GetInteger("Number"));

            anim.Play("Idle", 0);
            Run("tap CharacterImage");
            Assert.Equal(0, anim.GetInteger("Number"));
            World.Wait(2);
            Run("tap CharacterImage");
            Assert.NotEqual(0, anim.GetInteger("Number"));
        }

        // Rule of the showcase animation: a book closed within 2 s of a tap does not block taps
        // after it opens again.
        [Fact]
        public void ShowcaseTapsPlayAfterTheBookClosedInsideTheTwoSeconds()
        {
            EffectsTests.BootToMenu();
            World.Click("BtnBook");
            Animator anim = Showcase.m_Anim;
            Run("tap CharacterImage");
            World.Click("BtnCloseBook");
            World.Click("BtnBook");
            anim.SetInteger("Number", 0);
            World.Wait(2.5f);
            Run("tap CharacterImage");
            Assert.NotEqual(0, anim.GetInteger("Number"));
        }

        // CharacterDemoUI (the test build's "Shiya" scene from the menu): an attack button sets
        // its trigger on the model and the camera; the menu button goes back.
        [Fact]
        public void TheDemosAttackButtonsAnimateModelAndCameraAndTheMenuButtonGoesBack()
        {
            EffectsTests.BootToMenu();
            PlayerSaveData.s_PlayerData.IsTestVersion = true;
            World.Click("BtnShiya");
            WaitForScene("Shiya");
            CharacterDemoUI demo = GameObject.Find("CanvasDemoUI").GetComponent<CharacterDemoUI>();
            World.Click("BtnAttack2");
            Assert.True(demo.m_AnimatorCharacter.GetBool("Attack03"));
            Assert.True(demo.m_AnimatorCamera.GetBool("Attack03"));
            World.Click("BtnMenu");
            WaitForScene("Menu");
        }

        // Rules of the demo: a tap in the first half of an attack is ignored; button 1 plays
        // Attack01, 3 Attack04, any other nothing; an arrow shows alone, another index hides both.
        [Fact]
        public void DemoIgnoresEarlyAttackTapsAndShowsOneArrowAtATime()
        {
            EffectsTests.BootToMenu();
            MyGameEventManager.s_MyGameEventManager.m_SceneManagerControl.OnLoadOtherScene("Shiya");
            WaitForScene("Shiya");
            CharacterDemoUI demo = GameObject.Find("CanvasDemoUI").GetComponent<CharacterDemoUI>();
            Animator model = demo.m_AnimatorCharacter;
            model.Play("Attack01", 0);
            World.Wait(0.2f);
            World.Click("BtnAttack3");
            Assert.False(model.GetBool("Attack04"));
            World.Wait(0.4f);
            World.Click("BtnAttack3");
            Assert.True(model.GetBool("Attack04"));
            World.Click("BtnAttack1");
            Assert.True(model.GetBool("Attack01"));
            string[] triggers = { "Attack01", "Attack03", "Attack04" };
            foreach (string t in triggers)
            {
                model.ResetTrigger(t);
            }
            demo.OnBtnShowAnim(4);
            Assert.DoesNotContain(triggers, t => model.GetBool(t));

            Run("event CanvasDemoUI OnShowArrow 2");
            Assert.False(demo.m_arrow1.activeSelf);
            Assert.True(demo.m_arrow2.activeSelf);
            demo.OnShowArrow(1);
            Assert.True(demo.m_arrow1.activeSelf);
            Assert.False(demo.m_arrow2.activeSelf);
            demo.OnShowArrow(0);
            Assert.False(demo.m_arrow1.activeSelf || demo.m_arrow2.activeSelf);
        }

        static void WaitForScene(string name)
        {
            for (int i = 0; i < 100 && UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != name; i++)
            {
                World.Wait(0.2f);
            }
            Assert.Equal(name, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        }

        // Rule of the page switch: with neither the stage info nor the arms page open it changes nothing.
        [Fact]
        public void SwitchWithNeitherPageOpenChangesNothing()
        {
            EffectsTests.BootToMenu();
            BookUI book = Book;
            book.OnClickSwitchButton();
            Assert.False(World.Shown("ArmsPage"));
            Assert.False(World.Shown("StageInfo"));
        }
    }
}

// Issue 11, the rest of J20/J21: the UI click sound, the hero's hit flash, and the self-running
// effect components.
using System;
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class EffectsRestTests
    {
        [Fact]
        public void Probe()
        {
            GameManagerControl gm = EffectsTests.BootToStage();
            CharacterControl hero = (CharacterControl)gm.m_CharacterManager.player;
            Renderer body = hero.GetComponentInChildren<SkinnedMeshRenderer>();
            MaterialPropertyBlock block = new MaterialPropertyBlock();
            var tweens = (System.Collections.IList)typeof(LeanTween).GetField("tweens", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
            StringWriter w = new StringWriter();
            World.Wait(3);
            hero.transform.position = new Vector3(8, 0, 12);
            int hp = hero.CharacterStatus.fightAbi.hp;
            for (int i = 0; i < 30; i++)
            {
                World.Wait(Host.Commands.Frame);
                if (i == 20) hero.OnHit(GameObject.Find("Trap01").GetComponent<Trap>());
                body.GetPropertyBlock(block);
                w.WriteLine(i + " hp " + hero.CharacterStatus.fightAbi.hp + " col " + block.GetColor("_Color").r.ToString("0.00") + " tweens " + tweens.Count);
            }
            File.WriteAllText("/tmp/fxrest_probe.txt", w.ToString());
        }
    }
}

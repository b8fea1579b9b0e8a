/*
 * Tests the King Crimson ultimate. It stuns enemies within 30 m, strikes them one at a time
 * nearest first, and hands over to a silent five-second erase. If it is interrupted, all remaining
 * victims are struck at once. A shared ref clock through RunUntil timestamps each enemy's first
 * damage relative to the press.
 */
using System.Collections.Generic;
using System.Linq;
using EntityStates;
using JJBAMod.Survivors.Diavolo;
using JJBAMod.Survivors.Diavolo.SkillStates;
using RoR2;
using Xunit;

namespace Tests
{
    public class UltimateTests : Scene
    {
        /// <summary>Runs until the given time since the press, noting when each enemy is first struck.</summary>
        private static void RunUntil(float seconds, CharacterBody[] enemies, Dictionary<CharacterBody, float> struck, ref float time)
        {
            // The 0.001 s margin stops accumulated float error from adding an extra 0.01 s tick.
            while (time < seconds - 0.001f)
            {
                UnityEngine.PlayerLoop.Tick(0.01f);
                time += 0.01f;
                // Only the first tick with loss is recorded, so later hits never move an enemy's
                // timestamp.
                foreach (CharacterBody enemy in enemies.Where(e => Lost(e) > 0f && !struck.ContainsKey(e))) struck[enemy] = time;
            }
        }

        [Fact]
        public void UltimateStunsEnemiesWithinThirtyMetresThenStrikesThemNearestFirstAndEndsInASilentErase()
        {
            CharacterBody diavolo = Diavolo();
            CharacterBody[] enemies = { Enemy(0f, 12f), Enemy(0f, 4f), Enemy(8f, 0f), Enemy(0f, -35f) };
            var struck = new Dictionary<CharacterBody, float>();
            float time = 0f;
            Assert.True(Slot(diavolo, "KingCrimson").ExecuteIfReady());
            RunUntil(0.05f, enemies, struck, ref time);

            Assert.InRange(Stand(diavolo).gauge, 69.9f, 70.3f);
            // The three enemies within 30 m are stunned for longer than 181/30 + 0.7 s; the one at
            // 35 m is untouched.
            Assert.Equal(new[] { true, true, true, false }, enemies.Select(e => e.GetComponent<SetStateOnHurt>().stunTimer > 181f / 30f + 0.7f));
            RunUntil(6.2f, enemies, struck, ref time);

            // Struck in distance order: 4 m, 8 m, then 12 m.
            Assert.Equal(new[] { enemies[1], enemies[2], enemies[0] }, struck.OrderBy(s => s.Value).Select(s => s.Key));
            Assert.InRange(struck[enemies[1]], 4.87f, 4.90f);
            Assert.InRange(struck[enemies[0]] - struck[enemies[2]], 0.065f, 0.075f);
            Assert.Equal(new[] { 216f, 216f, 216f, 0f }, enemies.Select(e => (float)System.Math.Round(Lost(e), 2)));
            Assert.All(enemies.Take(3), e => Assert.True(e.HasBuff(RoR2Content.Buffs.Bleeding)));
            var erase = Assert.IsType<TimeErase>(EntityStateMachine.FindByCustomName(diavolo.gameObject, "Weapon2").state);
            Assert.Equal((5f, true), (erase.eraseDuration, erase.silent));
            Assert.True(diavolo.HasBuff(DiavoloAssets.timeErasedBuff));
        }

        [Fact]
        public void UltimateCutShortStrikesEveryRemainingVictimAtOnce()
        {
            CharacterBody diavolo = Diavolo();
            CharacterBody[] enemies = { Enemy(0f, 4f), Enemy(0f, 8f), Enemy(0f, 12f) };
            var struck = new Dictionary<CharacterBody, float>();
            float time = 0f;
            Assert.True(Slot(diavolo, "KingCrimson").ExecuteIfReady());
            RunUntil(4.9f, enemies, struck, ref time);
            Assert.Single(struck);

            // Interrupting the Body state machine at Death priority cuts the ultimate short.
            EntityStateMachine.FindByCustomName(diavolo.gameObject, "Body").SetInterruptState(new GenericCharacterMain(), InterruptPriority.Death);
            RunUntil(4.92f, enemies, struck, ref time);

            // Within 0.02 s of the cut, every victim has taken the full 216.
            Assert.All(enemies, e => Assert.Equal(216f, Lost(e), 2));
        }
    }
}

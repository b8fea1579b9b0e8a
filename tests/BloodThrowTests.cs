/*
 * Tests the second Secondary variant, the blood throw. One press throws at a Lemurian 10 m ahead,
 * which damages it and marks it for Diavolo's DiavoloMarkTracker. A second press while the mark
 * lives puts Diavolo behind the enemy, hits and stuns it, and spends the mark. Each test swaps the
 * skill in, then presses and runs the player loop for a set number of seconds.
 */
using JJBAMod.Survivors.Diavolo;
using JJBAMod.Survivors.Diavolo.Components;
using RoR2;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class BloodThrowTests : Scene
    {
        /// <summary>
        /// Puts the family's variant at index 1 into the Secondary slot and returns that slot so
        /// callers can press it. StartTests shows that variant is DiavoloBloodThrow.
        /// </summary>
        private static GenericSkill Blood(CharacterBody diavolo)
        {
            GenericSkill secondary = diavolo.GetComponent<SkillLocator>().secondary;
            secondary.SetBaseSkill(secondary.skillFamily.variants[1].skillDef);
            return secondary;
        }

        /// <summary>Diavolo after a throw has marked the enemy and the skill has recharged.</summary>
        private static (CharacterBody diavolo, CharacterBody enemy, GenericSkill blood) Marked()
        {
            CharacterBody diavolo = Diavolo(), enemy = Enemy(0f, 10f);
            GenericSkill blood = Blood(diavolo);
            // The 5.1 s must cover the throw and the recharge. The mark must also still be alive
            // then, because the backstrike tests press again straight after.
            Press(blood, 5.1f);
            return (diavolo, enemy, blood);
        }

        [Fact]
        public void ThrowThatReachesAnEnemyDamagesAndMarksIt()
        {
            CharacterBody diavolo = Diavolo(), enemy = Enemy(0f, 10f);
            Press(Blood(diavolo), 0.4f);

            // Expects a damage coefficient of 2 on the damage of 12 that every test here
            // multiplies by: 24 lost, checked to 2 decimal places.
            Assert.Equal(2f * 12f, Lost(enemy), 2);
            Assert.True(enemy.HasBuff(DiavoloAssets.bloodMarkDebuff));
            Assert.Same(enemy, diavolo.GetComponent<DiavoloMarkTracker>().target);
            // This is 6.4 s after the press in total. With the 5.1 s above, it places the mark's
            // lifetime between 5.1 and 6.4 s.
            PlayerLoop.Run(6f);
            Assert.False(diavolo.GetComponent<DiavoloMarkTracker>().HasTarget);
        }

        [Fact]
        public void SecondPressWithALiveMarkStrikesFromBehindAndSpendsTheMark()
        {
            var (diavolo, enemy, blood) = Marked();
            Press(blood, 0.7f);

            // The enemy stands at z = 10, so Diavolo ends 3 m past it, on its far side as seen
            // from the origin.
            Assert.Equal(new Vector3(0f, 0f, 13f), diavolo.transform.position);
            // The loss is the earlier throw's 24 plus the backstrike's 7 × 12 = 84, so 108 in all.
            Assert.Equal(2f * 12f + 7f * 12f, Lost(enemy), 2);
            Assert.True(enemy.GetComponent<SetStateOnHurt>().isStunned);
            Assert.False(enemy.HasBuff(DiavoloAssets.bloodMarkDebuff));
            Assert.False(diavolo.GetComponent<DiavoloMarkTracker>().HasTarget);
        }

        [Fact]
        public void BackstrikeNeedsNoMeterButAnUnbrokenStand()
        {
            var (diavolo, _, blood) = Marked();
            // Setting gauge to 0 directly leaves IsBroken false. The backstrike still reports
            // ready, so it needs no meter.
            Stand(diavolo).gauge = 0f;
            Assert.True(blood.IsReady());

            // With the gauge at 0, UseStand clamps to 0 and sets IsBroken, and the backstrike
            // stops being ready.
            Stand(diavolo).UseStand(1f);
            Assert.True(Stand(diavolo).IsBroken);
            Assert.False(blood.IsReady());
        }
    }
}

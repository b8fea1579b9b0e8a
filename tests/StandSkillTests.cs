/*
 * Tests Diavolo's stand skills: the punch combo with its fist fallback, the smash, the donut, and
 * Epitaph with its counter. It also tests when a stand skill is not ready and that skill states
 * serialize. Meter costs are read from StandUser.gauge, which starts full at 120. Each check
 * allows for the regeneration earned during the steps the loop runs.
 */
using System.Linq;
using JJBAMod.Survivors.Diavolo.SkillStates;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

namespace Tests
{
    public class StandSkillTests : Scene
    {
        private static float Meter(CharacterBody body) => Stand(body).gauge;

        [Fact]
        public void PunchesThroughTheStandAtATrackedTargetInThreeStepsElseWithTheFist()
        {
            CharacterBody diavolo = Diavolo(), enemy = Enemy(0f, 4f);
            GenericSkill primary = diavolo.GetComponent<SkillLocator>().primary;
            Animator standAnimator = Stand(diavolo).StandObject.GetComponent<Animator>();
            foreach (string step in new[] { "Punch1", "Punch2", "Punch3", "Punch1" })
            {
                float before = Meter(diavolo);
                Press(primary, 0.02f);
                // Each punch costs 4. On the first, 120 drops to 116, then one 0.02 s step regains
                // 4 × 0.02 = 0.08 and the meter reads 116.08. That is a drop of 3.92, inside the
                // range.
                Assert.InRange(before - Meter(diavolo), 3.8f, 4f);
                // Three steps play Punch1 to Punch3, and the fourth press comes back to Punch1.
                Assert.Equal(step, standAnimator.lastPlayed);
                PlayerLoop.Run(0.8f);
            }
            // The four hits land at 2.8 × 12 = 33.6 each, for 134.4 in all.
            Assert.Equal(4 * 2.8f * 12f, Lost(enemy), 2);

            CharacterBody near = Enemy(0f, 2f);
            // 3 is below the punch's cost of 4. The press then goes through with the fist, and the
            // enemy at 2 m loses 1.2 × 12 = 14.4.
            Stand(diavolo).gauge = 3f;
            Press(primary, 0.8f);
            Assert.Equal(1.2f * 12f, Lost(near), 2);
        }

        [Fact]
        public void SmashBlastsWithinSevenMetresOfTheStandsGroundPointAndSpendsFourteen()
        {
            CharacterBody diavolo = Diavolo(), target = Enemy(0f, 4f), far = Enemy(0f, 12f);
            Press(diavolo.GetComponent<SkillLocator>().secondary, 0.02f);
            // The smash costs 14: 120 − 14 = 106, plus 0.08 regained in the step, gives about
            // 106.08.
            Assert.InRange(Meter(diavolo), 105.9f, 106.2f);
            PlayerLoop.Run(0.8f);

            // The target at 4 m loses 4.5 × 12 = 54. The enemy at 12 m must lose nothing.
            Assert.Equal((4.5f * 12f, 0f), (Lost(target), Lost(far)));
        }

        [Fact]
        public void DonutStrikesTheTrackedTargetWithStunAndBleedAndSpendsTwentyEight()
        {
            CharacterBody diavolo = Diavolo(), target = Enemy(0f, 6f);
            Press(diavolo.GetComponent<SkillLocator>().special, 0.02f);
            // The donut costs 28: 120 − 28 = 92, plus 0.08 regained, gives about 92.08.
            Assert.InRange(Meter(diavolo), 91.9f, 92.2f);
            PlayerLoop.Run(1.1f);

            Assert.Equal(9f * 12f, Lost(target), 2);
            Assert.True(target.GetComponent<SetStateOnHurt>().isStunned);
            Assert.True(target.HasBuff(RoR2Content.Buffs.Bleeding));
        }

        [Fact]
        public void EpitaphRejectsTheFirstHitThenCountersFromBehindTheAttacker()
        {
            CharacterBody diavolo = Diavolo(), attacker = Enemy(0f, 4f);
            Press(Slot(diavolo, "StandSpecial"), 0.3f);
            // The hit arrives 0.3 s into Epitaph, with the attacker 4 m in front.
            diavolo.healthComponent.TakeDamage(new DamageInfo { attacker = attacker.gameObject, damage = 50f });
            PlayerLoop.Run(0.8f);

            // Diavolo takes none of the 50 damage. He ends at z = 7, 3 m past the attacker, and
            // the attacker loses 8 × 12 = 96 and is stunned.
            Assert.Equal(0f, Lost(diavolo));
            Assert.Equal(new Vector3(0f, 0f, 7f), diavolo.transform.position);
            Assert.Equal(8f * 12f, Lost(attacker), 2);
            Assert.True(attacker.GetComponent<SetStateOnHurt>().isStunned);
        }

        [Fact]
        public void EpitaphWithNoHitEndsAfterItsWindow()
        {
            CharacterBody diavolo = Diavolo();
            EntityStateMachine weapon2 = EntityStateMachine.FindByCustomName(diavolo.gameObject, "Weapon2");
            Press(Slot(diavolo, "StandSpecial"), 1.1f);
            // Epitaph is still running 1.1 s after the press and has gone back to Idle by 1.3 s.
            // So with no hit, its window ends between those two times.
            Assert.IsType<Epitaph>(weapon2.state);
            PlayerLoop.Run(0.2f);

            Assert.IsType<EntityStates.Idle>(weapon2.state);
        }

        [Theory]
        [InlineData("broken")]
        [InlineData("sealed")]
        [InlineData("short")]
        public void StandSkillIsNotReadyWhileTheStandIsBrokenSealedOrShortOfMeter(string condition)
        {
            CharacterBody diavolo = Diavolo();
            GenericSkill smash = diavolo.GetComponent<SkillLocator>().secondary;
            Assert.True(smash.IsReady());
            // UseStand(500) drains the whole 120 to 0, which breaks the stand. 13 is one short of
            // the smash's cost of 14.
            if (condition == "broken") Stand(diavolo).UseStand(500f);
            if (condition == "sealed") Stand(diavolo).IsSealed = true;
            if (condition == "short") Stand(diavolo).gauge = 13f;

            Assert.False(smash.IsReady());
            // Only draining the meter sets IsBroken. Sealing the stand or leaving it short makes
            // the skill unready but does not break it.
            Assert.Equal(condition == "broken", Stand(diavolo).IsBroken);
        }

        [Fact]
        public void StateSerializedFieldsRoundTrip()
        {
            CharacterBody diavolo = Diavolo(), enemy = Enemy(0f, 4f);
            Press(diavolo.GetComponent<SkillLocator>().primary, 0.02f);
            // The punch runs on the "Weapon" machine, so the state read there is the live
            // KingCrimsonPunch.
            var punch = (KingCrimsonPunch)EntityStateMachine.FindByCustomName(diavolo.gameObject, "Weapon").state;
            var copy = new KingCrimsonPunch();
            var counter = new EpitaphCounter { target = HurtBoxReference.FromHurtBox(enemy.mainHurtBox) };
            var counterCopy = new EpitaphCounter();

            // The live punch's bytes must equal the bytes the copy writes after reading them. That
            // means every serialized field is read back.
            Assert.Equal(RoundTrip(punch, copy), Bytes(copy));
            RoundTrip(counter, counterCopy);
            // The counter's HurtBoxReference must survive the round trip and resolve to the same
            // enemy hurtbox.
            Assert.Same(enemy.mainHurtBox, counterCopy.target.ResolveHurtBox());
        }

        private static byte[] Bytes(EntityStates.EntityState state)
        {
            var writer = new NetworkWriter();
            state.OnSerialize(writer);
            return writer.ToArray();
        }

        private static byte[] RoundTrip(EntityStates.EntityState from, EntityStates.EntityState to)
        {
            byte[] bytes = Bytes(from);
            to.OnDeserialize(new NetworkReader(bytes));
            // A state that writes nothing, or only zero bytes, fails here.
            Assert.True(bytes.Length > 0 && bytes.Any(b => b != 0));
            return bytes;
        }
    }
}

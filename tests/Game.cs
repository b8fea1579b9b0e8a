/*
 * Provides the shared xunit setup for every test class. Game is built once for the "Game"
 * collection. It first hooks BepInEx logging to collect warnings, then adds JJBACore's plugin and
 * then the Diavolo plugin. Scene is the base of all test classes and rebuilds the world before
 * each test: it resets the player loop, turns the server on, sets a 0.02 s fixed step and lays a
 * ground. It also gives helpers to spawn bodies, read lost health and press skills. All test
 * classes share one collection, so xunit runs them one after another against the same Game.
 */
using System.Collections.Generic;
using System.Linq;
using BepInEx.Logging;
using JJBAMod;
using JJBAMod.Modules.Stands;
using JJBAMod.Survivors.Diavolo;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

namespace Tests
{
    /// <summary>The game, started once as the host does: JJBACore, then the Diavolo plugin.</summary>
    public class Game
    {
        /// <summary>
        /// Static and never cleared, so it holds the warnings of every test run so far. StartTests
        /// searches it for the bundle warning.
        /// </summary>
        public static readonly List<string> warnings = new List<string>();

        public Game()
        {
            // Keeps only Warning-level entries. It is attached before the plugins start, so
            // warnings raised during their startup are caught too.
            BepInEx.Logging.Logger.Listeners += (_, e) => { if (e.Level == LogLevel.Warning) warnings.Add(e.Data.ToString()); };
            new GameObject("JJBACore").AddComponent<JJBAPlugin>();
            new GameObject("JJBADiavolo").AddComponent<DiavoloPlugin>();
        }
    }

    /// <summary>
    /// Through ICollectionFixture, xunit builds a single Game before the first test of the
    /// collection and keeps it for all of them.
    /// </summary>
    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<Game> { }

    /// <summary>A fresh scene on a ground: Diavolo on the player team, enemies on the monster team.</summary>
    [Collection("Game")]
    public abstract class Scene
    {
        /// <summary>
        /// Runs before every test, since xunit makes a new instance of the test class for each one.
        /// </summary>
        protected Scene()
        {
            PlayerLoop.Clear();
            // Lets code that checks NetworkServer.active take its server path in the tests.
            NetworkServer.active = true;
            // With a 0.02 s step, the tests' Press(slot, 0.02f) calls cover one fixed step.
            Time.fixedDeltaTime = 0.02f;
            // A 200 × 1 × 200 box centred at y = -0.5 has its top face at y = 0. That is the
            // height every body spawns at.
            GameObject ground = new GameObject("Ground") { layer = LayerIndex.world.intVal };
            ground.transform.position = new Vector3(0f, -0.5f, 0f);
            ground.AddComponent<BoxCollider>().size = new Vector3(200f, 1f, 200f);
        }

        protected static GameObject BodyPrefab => BodyCatalog.FindBodyPrefab("TeltelixDiavoloBody");

        /// <summary>Diavolo at the origin facing +z, with no crit chance so damage is exact.</summary>
        protected static CharacterBody Diavolo(uint skin = 0)
        {
            CharacterBody body = Spawn(BodyPrefab, Vector3.zero, TeamIndex.Player);
            body.skinIndex = skin;
            // Crit is zeroed and stats recalculated, so no hit can crit and damage assertions can
            // be exact.
            body.baseCrit = 0f;
            body.RecalculateStats();
            return body;
        }

        protected static CharacterBody Enemy(float x, float z) =>
            Spawn(BodyCatalog.FindBodyPrefab("LemurianBody"), new Vector3(x, 0f, z), TeamIndex.Monster);

        private static CharacterBody Spawn(GameObject prefab, Vector3 position, TeamIndex team)
        {
            CharacterBody body = Object.Instantiate(prefab, position, Quaternion.identity).GetComponent<CharacterBody>();
            // The team is set after spawning so enemies land on Monster. StandTracker skips bodies
            // on its own team, so this matters for targeting.
            body.GetComponent<TeamComponent>().teamIndex = team;
            return body;
        }

        /// <summary>
        /// Full health minus current health, so 0 for a body that was never hit.
        /// </summary>
        protected static float Lost(CharacterBody body) => body.healthComponent.fullHealth - body.healthComponent.health;

        protected static StandUser Stand(CharacterBody body) => body.GetComponent<StandUser>();

        protected static GenericSkill Slot(CharacterBody body, string skillName) =>
            body.GetComponents<GenericSkill>().First(s => s.skillName == skillName);

        /// <summary>Presses the slot and runs the loop for the given seconds.</summary>
        protected static void Press(GenericSkill slot, float seconds)
        {
            // Fails with the skill's name if the slot was not ready, rather than letting the run
            // go on and fail later.
            Assert.True(slot.ExecuteIfReady(), slot.skillDef.skillName + " not ready");
            PlayerLoop.Run(seconds);
        }
    }
}

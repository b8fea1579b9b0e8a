// The example host. BepInEx's part: JJBACore, then JJBADiavolo, each loaded from its own plugin
// folder. The game's part: a ground, Diavolo from the registered body prefab on the player team,
// enemies on the monster team, then the skills named on the command line pressed in order.
//
// usage: example [--skin N] [--enemy x,z]... [--attacker] [--hunter] [--projectile x,z] [skill]...
// skills: primary smash blood utility special epitaph ultimate, and wait (4 seconds)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx;
using R2API;
using RoR2;
using RoR2.CharacterAI;
using RoR2.Projectile;
using UnityEngine;

// Reads the command line into a skin index, enemy positions, two flags, an optional projectile
// point and a list of skill words. It loads the two plugin assemblies, adds each plugin class as a
// component, and prints what they registered. It then builds a flat ground and spawns Diavolo and
// the enemies. For each skill word it presses the matching slot and steps the player loop,
// printing positions, health, stun and buffs. The local functions Spawn, Stand, Buffs and Print
// read the top-level variables diavolo, enemies and projectileAt, so Print can only run once those
// exist.
var args_ = new Queue<string>(args);
uint skin = 0;
var enemyPositions = new List<Vector3>();
var skills = new List<string>();
bool attacker = false, hunter = false;
Vector3? projectileAt = null;
while (args_.Count > 0)
{
    string arg = args_.Dequeue();
    switch (arg)
    {
        // A value flag given last makes Dequeue throw on the empty queue, and a non-numeric skin
        // makes uint.Parse throw.
        case "--skin": skin = uint.Parse(args_.Dequeue()); break;
        case "--enemy": enemyPositions.Add(Flat(args_.Dequeue())); break;
        case "--attacker": attacker = true; break;
        case "--hunter": hunter = true; break;
        case "--projectile": projectileAt = Flat(args_.Dequeue()); break;
        // Any other word, a misspelled flag included, becomes a skill and later prints "unknown
        // skill".
        default: skills.Add(arg); break;
    }
}
// With no --enemy, two default enemies are placed; the first, at (0, 0, 4), stands 4 units ahead
// of Diavolo, who faces +z from the origin.
if (enemyPositions.Count == 0) enemyPositions.AddRange(new[] { new Vector3(0f, 0f, 4f), new Vector3(3f, 0f, 9f) });

// BepInEx's part: a plugin resolves the plugins loaded before it by name.
AppDomain.CurrentDomain.AssemblyResolve += (_, e) =>
    AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == new AssemblyName(e.Name).Name);
string plugins = Path.Combine(AppContext.BaseDirectory, "plugins");
// JJBACore comes first, so JJBADiavolo's references to it are found among the loaded assemblies by
// the resolve handler above.
foreach (string plugin in new[] { "JJBACore/JJBACore.dll", "JJBADiavolo/JJBADiavolo.dll" })
{
    Assembly assembly = Assembly.LoadFrom(Path.Combine(plugins, plugin));
    // Only the first class carrying BepInPlugin is used; an assembly with none makes First throw.
    Type type = assembly.GetTypes().First(t => t.GetCustomAttribute<BepInPlugin>() != null);
    BepInPlugin meta = type.GetCustomAttribute<BepInPlugin>();
    Console.WriteLine($"loading {meta.Name} {meta.Version} from {Path.GetDirectoryName(plugin)}/");
    // The checks below depend on the registration the plugin does once it is added as a component.
    new GameObject(meta.GUID).AddComponent(type);
}

GameObject bodyPrefab = BodyCatalog.FindBodyPrefab("TeltelixDiavoloBody");
// FindBodyPrefab returns null when the name is neither added content nor a known path, and
// Contains(null) is false, so that case also ends here.
if (!ContentAddition.bodies.Contains(bodyPrefab))
{
    Console.WriteLine("no Diavolo registered");
    return;
}
Console.WriteLine($"body {bodyPrefab.name}: machines {string.Join(", ", bodyPrefab.GetComponents<EntityStateMachine>().Select(m => m.customName))}");
foreach (GenericSkill slot in bodyPrefab.GetComponents<GenericSkill>())
    Console.WriteLine($"  slot {slot.skillName}: {string.Join(", ", slot.skillFamily.variants.Select(v => v.skillDef.skillName))}");
ModelSkinController skins = bodyPrefab.GetComponent<ModelLocator>().modelTransform.GetComponent<ModelSkinController>();
Console.WriteLine($"  skins: {string.Join(", ", skins.skins.Select(s => s.nameToken))}");
foreach (GameObject master in ContentAddition.masters)
    Console.WriteLine($"master {master.name}: {string.Join(" > ", master.GetComponents<AISkillDriver>().Select(d => d.customName))}");
Console.WriteLine($"states {ContentAddition.entityStates.Count}, buffs {string.Join(", ", ContentAddition.buffs.Select(b => b.name))}");
Console.WriteLine($"sound events {ContentAddition.networkSoundEvents.Count}, projectiles {string.Join(", ", ContentAddition.projectiles.Select(p => p.name))}");

// The game's part.
GameObject ground = new GameObject("Ground") { layer = LayerIndex.world.intVal };
ground.transform.position = new Vector3(0f, -0.5f, 0f);
// A box 1 unit tall centred at y = -0.5 has its top face at y = 0, where every body is spawned.
ground.AddComponent<BoxCollider>().size = new Vector3(200f, 1f, 200f);

CharacterBody diavolo = Spawn(bodyPrefab, Vector3.zero, TeamIndex.Player);
// Set before the first loop step, because the body applies its skin index in Start.
diavolo.skinIndex = skin;
List<CharacterBody> enemies = enemyPositions.Select(p => Spawn(BodyCatalog.FindBodyPrefab("LemurianBody"), p, TeamIndex.Monster)).ToList();
if (hunter)
{
    GameObject master = UnityEngine.Object.Instantiate(MasterCatalog.FindMasterPrefab("LemurianMaster"));
    master.GetComponent<BaseAI>().currentEnemy.gameObject = diavolo.gameObject;
}
// A short run lets Start and the first updates happen, so the stand and skin exist before they are
// read below.
PlayerLoop.Run(0.1f);
// Stand returns null when there is no StandUser component, and GetType on null then throws.
GameObject standObject = (GameObject)Stand(diavolo).GetType().GetProperty("StandObject").GetValue(Stand(diavolo));
Console.WriteLine($"spawned Diavolo (skin {skin}, King Crimson in {standObject.GetComponentInChildren<Renderer>().sharedMaterial.name}) and {enemies.Count} enemies");
Print();

foreach (string skill in skills)
{
    Console.WriteLine($"> {skill}");
    SkillLocator locator = diavolo.GetComponent<SkillLocator>();
    if (skill == "wait")
    {
        PlayerLoop.Run(4f);
        continue;
    }
    // smash takes variant 0 and blood variant 1 of the secondary family; the base skill is
    // replaced only when it differs, so repeating a word keeps the slot as it is.
    RoR2.Skills.SkillDef variant = skill == "smash" || skill == "blood" ? locator.secondary.skillFamily.variants[skill == "smash" ? 0 : 1].skillDef : null;
    if (variant && locator.secondary.skillDef != variant) locator.secondary.SetBaseSkill(variant);
    // With --projectile, utility first fires two motionless grenades 1 unit above the point, one
    // owned by the first enemy and one by Diavolo; Print then lists which remain.
    if (skill == "utility" && projectileAt is Vector3 at)
    {
        GameObject shooter = enemies[0].gameObject;
        foreach (GameObject owner in new[] { shooter, diavolo.gameObject })
        {
            GameObject grenade = ProjectileManager.instance.FireProjectile(new FireProjectileInfo { projectilePrefab = LegacyResourcesAPI.Load<GameObject>("Prefabs/Projectiles/CommandoGrenadeProjectile"), position = at + Vector3.up, rotation = Quaternion.identity, owner = owner });
            grenade.name = owner.name + "'s grenade";
            grenade.GetComponent<ProjectileSimple>().desiredForwardSpeed = 0f;
        }
    }
    // epitaph and ultimate are looked up by skill name among all slots rather than through the
    // four locator fields.
    GenericSkill slot = skill switch
    {
        "primary" => locator.primary,
        "smash" or "blood" => locator.secondary,
        "utility" => locator.utility,
        "special" => locator.special,
        "epitaph" => locator.allSkills.First(s => s.skillName == "StandSpecial"),
        "ultimate" => locator.allSkills.First(s => s.skillName == "KingCrimson"),
        _ => null,
    };
    // A skill that cannot run uses no time; the loop moves on to the next word.
    if (slot == null || !slot.ExecuteIfReady())
    {
        Console.WriteLine(slot == null ? "  unknown skill" : "  not ready");
        continue;
    }
    int segment = -1;
    float time = 0f;
    // ultimate runs 6.5 s, utility 3 s and every other skill 1.2 s, with the callback once per
    // fixed step.
    PlayerLoop.Run(skill == "ultimate" ? 6.5f : skill == "utility" ? 3f : 1.2f, () =>
    {
        time += Time.fixedDeltaTime;
        // Time is summed from fixedDeltaTime, so this fires only on a step whose sum lies within
        // 0.005 of 0.3 s; with steps longer than 0.01 s at most one step qualifies.
        if (skill == "epitaph" && attacker && Math.Abs(time - 0.3f) < 0.005f)
        {
            Console.WriteLine($"  {enemies[0].name} attacks Diavolo");
            diavolo.healthComponent.TakeDamage(new DamageInfo { attacker = enemies[0].gameObject, damage = 20f, position = diavolo.corePosition });
        }
        if (skill == "utility" && Math.Abs(time - 1f) < 0.005f) Print("  during the erase:");
        // A segment of -1 means no cinematic, and each new segment is printed once.
        if (CinematicScreen.segment != segment && CinematicScreen.segment >= 0)
        {
            segment = CinematicScreen.segment;
            Console.WriteLine($"  t={time:F2}s segment {segment} ({CinematicScreen.title})");
            Print();
        }
    });
    Print();
}

CharacterBody Spawn(GameObject prefab, Vector3 position, TeamIndex team)
{
    // Bodies face the origin; at (0, 0, 4) the facing is (0, 0, -4), and a body at the origin
    // faces +z, since LookRotation needs a non-zero direction.
    Vector3 facing = position.sqrMagnitude > 0f ? -position : Vector3.forward;
    CharacterBody body = UnityEngine.Object.Instantiate(prefab, position, Quaternion.LookRotation(facing)).GetComponent<CharacterBody>();
    body.GetComponent<TeamComponent>().teamIndex = team;
    // Monster bodies get a suffix of the live body count minus one at spawn time; the player body
    // keeps the prefab name.
    body.name = prefab.name + (team == TeamIndex.Monster ? "#" + (CharacterBody.readOnlyInstancesList.Count - 1) : "");
    return body;
}

MonoBehaviour Stand(CharacterBody body) => body.GetComponents<MonoBehaviour>().FirstOrDefault(c => c.GetType().Name == "StandUser");

// Stacks above one are shown as a suffix, so two bleed stacks print as bdBleedingx2.
string Buffs(CharacterBody body) => string.Join(", ", body.activeBuffs.Select(b => b.Value > 1 ? $"{b.Key.name}x{b.Value}" : b.Key.name));

void Print(string heading = null)
{
    if (heading != null) Console.WriteLine(heading);
    MonoBehaviour stand = Stand(diavolo);
    // With no stand the null-conditional makes meter null, and the formatted meter prints empty.
    object meter = stand?.GetType().GetField("gauge").GetValue(stand);
    Console.WriteLine($"  Diavolo at {diavolo.transform.position} health {diavolo.healthComponent.health:F1} meter {meter:0.0} move {diavolo.moveSpeed:F2} crit {diavolo.crit:F0} buffs [{Buffs(diavolo)}]");
    foreach (CharacterBody enemy in enemies)
    {
        SetStateOnHurt stun = enemy.GetComponent<SetStateOnHurt>();
        Console.WriteLine($"  {enemy.name} at {enemy.transform.position}: health {enemy.healthComponent.health:F1}/{enemy.healthComponent.fullHealth:F0} stun {stun.stunTimer:F2}s buffs [{Buffs(enemy)}]");
    }
    ProjectileController[] projectiles = UnityEngine.Object.FindObjectsOfType<ProjectileController>();
    // The projectile line is printed only when --projectile was given.
    if (projectileAt != null) Console.WriteLine($"  projectiles left: [{string.Join(", ", projectiles.Select(p => p.name))}]");
}

static Vector3 Flat(string xz)
{
    // Invariant culture keeps the dot as the decimal mark; the comma separates x from z, and fewer
    // than two parts make v[1] throw.
    float[] v = xz.Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
    return new Vector3(v[0], 0f, v[1]);
}

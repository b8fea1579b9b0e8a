/*
 * Runs the Time Erased state for a body by polling the time-erased buff every frame rather than
 * reacting when it is applied. While the buff lasts, Update leaves fading mesh snapshots every
 * 0.07 s and, on the client with authority only, eases in one global post-process volume that
 * every instance shares. FixedUpdate on the server destroys non-allied projectiles near the user
 * every 0.1 s. On the frame the buff disappears, OnTimeResumes plays the stand strike wherever
 * this Update runs and, on the server only, grants the result buff and damages up to three of the
 * nearest enemies.
 */
using JJBAMod.Modules;
using JJBAMod.Modules.Stands;
using RoR2;
using RoR2.Projectile;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Rendering.PostProcessing;

namespace JJBAMod.Survivors.Diavolo.Components
{
    // Everything the Time Erased effect does while King Crimson holds it:
    // a desaturated red grading, a ghost trail of fading after-images and
    // enemy projectiles burning away nearby — and when it lifts, the nearest
    // enemies are struck.
    public class TimeEraseController : MonoBehaviour
    {
        private CharacterBody body;
        private StandUser standUser;
        /// <summary>
        /// Holds last frame's state so that the end of the erasure is seen as a true-to-false edge;
        /// a body that never had the buff never triggers OnTimeResumes.
        /// </summary>
        private bool wasErased;
        /// <summary>
        /// Both timers start at zero, so the first after-image and the first projectile sweep
        /// happen on the first erased frame or step.
        /// </summary>
        private float ghostTimer;
        private float projectileTimer;

        // Screen grading, eased in and out.
        private float weight;
        /// <summary>
        /// Static, so one material, one volume and one grading are built lazily and shared by every
        /// controller; the volume outlives scene loads.
        /// </summary>
        private static Material ghostMaterial;
        private static PostProcessVolume volume;
        private static ColorGrading grading;

        private void Awake()
        {
            body = GetComponent<CharacterBody>();
            standUser = GetComponent<StandUser>();
        }

        /// <summary>
        /// False when the body is missing, so a destroyed body reads as not erased.
        /// </summary>
        private bool Erased => body && body.HasBuff(DiavoloAssets.timeErasedBuff);

        private void Update()
        {
            bool erased = Erased;
            // The edge must be tested before wasErased is overwritten, or the transition would
            // never be seen.
            if (!erased && wasErased) OnTimeResumes();
            wasErased = erased;

            if (erased)
            {
                ghostTimer -= Time.deltaTime;
                if (ghostTimer <= 0f)
                {
                    ghostTimer = 0.07f;
                    SpawnAfterimage();
                }
            }

            // The grading only shows on the controlling player's screen; other clients pass false
            // and fade out or skip.
            UpdateGrading(erased && body.hasEffectiveAuthority);
        }

        private void FixedUpdate()
        {
            // Only the server destroys projectiles; clients just see the result of the destroyed
            // objects.
            if (!NetworkServer.active || !Erased) return;
            projectileTimer -= Time.fixedDeltaTime;
            if (projectileTimer > 0f) return;
            // Interval in fixed time, e.g. with a 0.02 s fixed step a sweep runs every fifth step.
            projectileTimer = 0.1f;
            EraseProjectiles();
        }

        // Projectiles near the user burn to nothing. Shots from the user's own
        // team keep flying.
        private void EraseProjectiles()
        {
            TeamIndex team = body.teamComponent ? body.teamComponent.teamIndex : TeamIndex.None;
            // A projectile with several colliders is returned once per collider, so the set keeps
            // it from being destroyed twice.
            HashSet<GameObject> burned = new HashSet<GameObject>();
            foreach (Collider collider in Physics.OverlapSphere(body.corePosition, DiavoloStaticValues.eraseProjectileRadius, LayerIndex.projectile.mask, QueryTriggerInteraction.Collide))
            {
                // The controller is looked up in parents because the hit collider may sit on a
                // child object.
                ProjectileController projectile = collider ? collider.GetComponentInParent<ProjectileController>() : null;
                if (!projectile || burned.Contains(projectile.gameObject)) continue;
                TeamFilter filter = projectile.GetComponent<TeamFilter>();
                // Projectiles without a TeamFilter always burn; a user without a team component
                // counts as TeamIndex.None and spares only projectiles of that team.
                if (filter && filter.teamIndex == team) continue;
                burned.Add(projectile.gameObject);
                EffectManager.SimpleEffect(SharedEffects.punchHitImpactEffect, projectile.transform.position, Quaternion.identity, true);
                Destroy(projectile.gameObject);
            }
        }

        // When time resumes, King Crimson strikes the nearest enemies all at once.
        private void OnTimeResumes()
        {
            Util.PlaySound(DiavoloSounds.timeEraseEnd, gameObject);

            List<CharacterBody> victims = NearestEnemies();
            // The stand lunges at the nearest victim only if it has a main hurt box; this part
            // runs on every machine whose Update sees the edge, not just the server.
            if (standUser && victims.Count > 0 && victims[0].mainHurtBox)
            {
                standUser.UseStand(0f);
                standUser.BeginTargetedAction(victims[0].mainHurtBox, 0.6f, 0.05f);
                standUser.PlayStandAnimation("Punch3", 0.02f);
            }

            // The buff, counter sound and damage are server-only; the result buff is granted even
            // when there are no victims.
            if (!NetworkServer.active) return;

            body.AddTimedBuff(DiavoloAssets.resultBuff, DiavoloStaticValues.resultDuration);
            Util.PlaySound(DiavoloSounds.epitaphCounter, gameObject);
            foreach (CharacterBody victim in victims)
            {
                EffectManager.SimpleImpactEffect(SharedEffects.punchHitImpactEffect, victim.corePosition, Vector3.up, true);
                EffectManager.SimpleSoundEffect(DiavoloAssets.donutHitSoundEvent.index, victim.corePosition, true);
                // Damage is the coefficient times body.damage, e.g. 6 × 12 = 72 before the forced
                // crit; force of 1500 pushes each victim straight away from the user, plus a
                // one-second stun.
                victim.healthComponent.TakeDamage(new DamageInfo
                {
                    attacker = gameObject,
                    inflictor = gameObject,
                    damage = DiavoloStaticValues.eraseStrikeDamageCoefficient * body.damage,
                    crit = true,
                    position = victim.corePosition,
                    force = (victim.corePosition - body.corePosition).normalized * 1500f,
                    procCoefficient = 1f,
                    damageType = new DamageTypeCombo(DamageType.Stun1s, DamageTypeExtended.Generic, DamageSource.Utility)
                });
            }
        }

        private List<CharacterBody> NearestEnemies()
        {
            List<CharacterBody> found = new List<CharacterBody>();
            TeamIndex team = body.teamComponent ? body.teamComponent.teamIndex : TeamIndex.None;
            // Distances are compared squared to skip square roots: a range of 16 gives 256.
            float range2 = DiavoloStaticValues.eraseStrikeRange * DiavoloStaticValues.eraseStrikeRange;
            foreach (CharacterBody candidate in CharacterBody.readOnlyInstancesList)
            {
                if (!candidate || !candidate.healthComponent || !candidate.healthComponent.alive) continue;
                // Filtering out the user's own team also excludes the user itself; bodies without
                // a team component are skipped.
                if (!candidate.teamComponent || candidate.teamComponent.teamIndex == team) continue;
                if ((candidate.corePosition - body.corePosition).sqrMagnitude > range2) continue;
                found.Add(candidate);
            }
            // Ascending by squared distance, so index 0 is the nearest and becomes the stand's
            // target.
            found.Sort((a, b) => (a.corePosition - body.corePosition).sqrMagnitude.CompareTo((b.corePosition - body.corePosition).sqrMagnitude));
            // Trims to the cap, e.g. five found with a cap of 3 gives RemoveRange(3, 2), keeping
            // the three nearest.
            if (found.Count > DiavoloStaticValues.eraseStrikeTargets) found.RemoveRange(DiavoloStaticValues.eraseStrikeTargets, found.Count - DiavoloStaticValues.eraseStrikeTargets);
            return found;
        }

        // ---- ghost trail ------------------------------------------------------

        private void SpawnAfterimage()
        {
            Transform modelTransform = body.modelLocator ? body.modelLocator.modelTransform : null;
            if (!modelTransform) return;

            // Created once for the process, because the field is static.
            if (!ghostMaterial) ghostMaterial = new Material(FX.SpriteMaterial);

            foreach (SkinnedMeshRenderer renderer in modelTransform.GetComponentsInChildren<SkinnedMeshRenderer>())
            {
                if (!renderer || !renderer.sharedMesh) continue;
                // A baked snapshot of the current pose.
                Mesh snapshot = new Mesh();
                // A fresh mesh per renderer per spawn; the true argument bakes with the renderer's
                // transform scale.
                renderer.BakeMesh(snapshot, true);

                GameObject ghost = new GameObject("KingCrimsonAfterimage");
                // The ghost is not parented, so it stays at the spawn pose while the body moves
                // on.
                ghost.transform.SetPositionAndRotation(renderer.transform.position, renderer.transform.rotation);
                ghost.AddComponent<MeshFilter>().sharedMesh = snapshot;
                MeshRenderer ghostRenderer = ghost.AddComponent<MeshRenderer>();
                ghostRenderer.sharedMaterial = ghostMaterial;
                ghostRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                ghostRenderer.receiveShadows = false;
                // The after-image owns the baked mesh and destroys it in OnDestroy, so snapshots
                // do not pile up.
                ghost.AddComponent<FadingAfterimage>().mesh = snapshot;
            }
        }

        /// <summary>
        /// Fades its own renderer's color over 0.45 s, then destroys itself and its mesh.
        /// </summary>
        private class FadingAfterimage : MonoBehaviour
        {
            public Mesh mesh;
            private float age;
            private const float life = 0.45f;
            private MaterialPropertyBlock block;
            private MeshRenderer meshRenderer;

            private void Start()
            {
                block = new MaterialPropertyBlock();
                meshRenderer = GetComponent<MeshRenderer>();
            }

            private void Update()
            {
                age += Time.deltaTime;
                if (age >= life) { Destroy(gameObject); return; }
                // Alpha is life × (1 − age/life), which equals 0.45 − age: 0.45 at spawn, 0.15 at
                // 0.3 s; the property block tints this renderer without touching the shared
                // material.
                block.SetColor("_Color", new Color(0.95f, 0.15f, 0.35f, life * (1f - age / life)));
                meshRenderer.SetPropertyBlock(block);
            }

            private void OnDestroy()
            {
                if (mesh) UnityEngine.Object.Destroy(mesh);
            }
        }

        // ---- grading ----------------------------------------------------------

        private void UpdateGrading(bool show)
        {
            // Nothing is built while hidden and fully faded, so the volume only exists after the
            // first time it is shown.
            if (!show && weight <= 0f) return;
            CreateGrading();

            float before = weight;
            // Unscaled time keeps the fade independent of time scale; at 0.02 s per frame, weight
            // rises by 0.2 per frame (0.1 s in) and falls by about 0.057 (0.35 s out).
            weight = Mathf.MoveTowards(weight, show ? 1f : 0f, Time.unscaledDeltaTime / (show ? 0.1f : 0.35f));
            // True only on frames that begin below full weight, so hue returns to 0 once weight
            // has reached 1.
            bool appearing = show && before < 1f;

            // The hue is shifted while the grading fades in.
            grading.hueShift.Override(appearing ? 180f : 0f);

            volume.weight = weight;
        }

        private void OnDisable()
        {
            // The volume is shared, so this also clears tint from another instance until that
            // instance's next Update sets the weight again.
            if (weight > 0f && volume) volume.weight = 0f;
            weight = 0f;
        }

        private static void CreateGrading()
        {
            // Already built by this or another controller.
            if (volume) return;

            GameObject gameObject = new GameObject("KingCrimsonEraseGrading");
            UnityEngine.Object.DontDestroyOnLoad(gameObject);
            gameObject.layer = LayerIndex.postProcess.intVal;

            volume = gameObject.AddComponent<PostProcessVolume>();
            volume.isGlobal = true;
            // Priority 199 puts this global volume above lower-priority volumes; weight 0 keeps it
            // invisible until UpdateGrading raises it.
            volume.priority = 199f;
            volume.weight = 0f;

            PostProcessProfile profile = ScriptableObject.CreateInstance<PostProcessProfile>();
            grading = profile.AddSettings<ColorGrading>();
            grading.enabled.Override(true);
            grading.saturation.Override(-70f);
            grading.contrast.Override(40f);
            grading.colorFilter.Override(new Color(1f, 0.35f, 0.5f));
            grading.postExposure.Override(-0.4f);
            // Starts unshifted; UpdateGrading overrides the hue shift every frame it runs.
            grading.hueShift.Override(0f);

            Vignette vignette = profile.AddSettings<Vignette>();
            vignette.enabled.Override(true);
            vignette.color.Override(new Color(0.4f, 0f, 0.1f));
            vignette.intensity.Override(0.55f);
            vignette.smoothness.Override(0.6f);

            ChromaticAberration aberration = profile.AddSettings<ChromaticAberration>();
            aberration.enabled.Override(true);
            aberration.intensity.Override(0.6f);

            // The runtime profile is assigned as shared; the static grading field keeps a handle
            // to change its hue shift later.
            volume.sharedProfile = profile;
        }
    }
}

/*
 * Adds uncapped scaling to two items through hooks registered in Awake. Kills by a holder of the
 * bonus gold pack item spawn extra money packs on the server, and hits from a holder of 20 or more
 * sticky bomb stacks fire one enlarged bomb in place of the base game's. Chances above 100% become
 * whole guaranteed procs plus one roll on the remainder. The hit hook stores a count just before
 * firing, and the projectile Start hook reads and resets it to pick the bomb's scale.
 */
using System;
using System.Reflection;
using BepInEx;
using RoR2;
using RoR2.Projectile;
using UnityEngine;
using UnityEngine.Networking;

namespace UncappedChances
{
    [BepInPlugin(PluginGUID, PluginName, PluginVersion)]
    public class UncappedChancesPlugin : BaseUnityPlugin
    {
        public const string PluginGUID = "com.talnevio.UncappedChances";
        public const string PluginName = "UncappedChances";
        public const string PluginVersion = "1.0.1";

        /// <summary>
        /// Loaded once in Awake; each spawn path skips its work while its prefab is null.
        /// </summary>
        private static GameObject cachedMoneyPackPrefab;
        private static GameObject cachedStickyPrefab;

        private void Awake()
        {
            Log.Init(Logger);
            cachedMoneyPackPrefab = LegacyResourcesAPI.Load<GameObject>("Prefabs/NetworkedObjects/BonusMoneyPack");
            cachedStickyPrefab = LegacyResourcesAPI.Load<GameObject>("Prefabs/Projectiles/StickyBomb");

            On.RoR2.GlobalEventManager.OnCharacterDeath += GlobalEventManager_OnCharacterDeath;
            On.RoR2.GlobalEventManager.ProcessHitEnemy  += GlobalEventManager_ProcessHitEnemy;
            On.RoR2.Projectile.ProjectileController.Start += ProjectileController_Start;

            Log.Info($"{PluginName} {PluginVersion} loaded.");
        }

        /// <summary>
        /// Runs the base game's death logic first, then adds money packs beyond the one left to the
        /// base game.
        /// </summary>
        private void GlobalEventManager_OnCharacterDeath(On.RoR2.GlobalEventManager.orig_OnCharacterDeath orig, GlobalEventManager self, DamageReport damageReport)
        {
            orig(self, damageReport);

            // Spawning networked objects is server-only, so clients run just the original logic.
            if (!NetworkServer.active) return;
            if (damageReport == null || damageReport.attackerMaster == null || damageReport.attackerMaster.inventory == null || damageReport.victimBody == null) return;

            int count = GetEffectiveCount(damageReport.attackerMaster.inventory, RoR2Content.Items.BonusGoldPackOnKill);
            if (count <= 0) return;

            // 4% per stack; every full 100% is a guaranteed pack, the remainder is rolled.
            float scaledChance = 4.0f * count;
            // Example: 30 stacks give 120%, so 1 guaranteed pack and a 20% roll for a second;
            // extras is then 0 or 1.
            int guaranteed    = (int)(scaledChance / 100f);
            float remainder   = scaledChance % 100f;

            int packsToDrop = guaranteed;
            if (remainder > 0f && Util.CheckRoll(remainder, damageReport.attackerMaster))
                packsToDrop++;

            // One pack is left to the base game.
            int extras = packsToDrop - 1;
            // At 25 stacks scaledChance is exactly 100 and remainder 0, so one pack and no extras;
            // below 2 packs nothing spawns here.
            if (extras > 0 && cachedMoneyPackPrefab != null)
            {
                Vector3 pos = damageReport.victimBody.corePosition;
                TeamIndex teamIndex = damageReport.attackerTeamIndex;
                for (int i = 0; i < extras; i++)
                {
                    // Each extra pack appears at the victim's center with a random rotation and
                    // belongs to the killer's team.
                    GameObject pack = UnityEngine.Object.Instantiate(cachedMoneyPackPrefab, pos, UnityEngine.Random.rotation);
                    TeamFilter filter = pack.GetComponentInChildren<TeamFilter>();
                    if (filter) filter.teamIndex = teamIndex;
                    if (pack.TryGetComponent<Rigidbody>(out Rigidbody body))
                    {
                        Vector3 velo = UnityEngine.Random.insideUnitSphere * 4f;
                        // Vertical speed lands between 6 and 10, always upward, while horizontal
                        // speed stays within 4, so packs pop up and scatter.
                        velo.y = Mathf.Abs(velo.y) + 6f;
                        body.velocity = velo;
                    }
                    NetworkServer.Spawn(pack);
                }
            }
        }

        // From 20 sticky bomb stacks on, fires a single bomb carrying the damage of all successful rolls
        // and marks it to be scaled by that count.
        private void GlobalEventManager_ProcessHitEnemy(On.RoR2.GlobalEventManager.orig_ProcessHitEnemy orig, GlobalEventManager self, DamageInfo damageInfo, GameObject victim)
        {
            // Hits without an attacker, victim or positive proc coefficient go to the base game
            // unchanged.
            if (damageInfo.attacker == null || victim == null || damageInfo.procCoefficient <= 0f)
            {
                orig(self, damageInfo, victim);
                return;
            }

            CharacterBody attackerBody = damageInfo.attacker.GetComponent<CharacterBody>();
            if (attackerBody == null || attackerBody.inventory == null)
            {
                orig(self, damageInfo, victim);
                return;
            }

            int stickyCount = GetEffectiveCount(attackerBody.inventory, RoR2Content.Items.StickyBomb);
            // Below 20 stacks the base game's sticky bomb handling runs untouched through the
            // final orig call.
            if (stickyCount >= 20)
            {
                // 5% per stack, scaled by the proc coefficient.
                float scaledChance = 5.0f * stickyCount * damageInfo.procCoefficient;
                // Example: 40 stacks at proc coefficient 1 give 200%, two guaranteed bombs and no
                // roll; at 0.5 they give 100%, one bomb.
                int guaranteed     = (int)(scaledChance / 100f);
                float remainder    = scaledChance % 100f;

                int bombsToFire = guaranteed;
                if (remainder > 0f && Util.CheckRoll(remainder, attackerBody.master))
                    bombsToFire++;

                if (bombsToFire > 0 && cachedStickyPrefab != null)
                {
                    // Points from the victim toward the hit point; if they coincide the zero
                    // vector has no direction, so a random rotation is used.
                    Vector3 dir = (damageInfo.position - victim.transform.position).normalized;
                    Quaternion rotation = dir != Vector3.zero
                        ? Util.QuaternionSafeLookRotation(dir)
                        : UnityEngine.Random.rotation;

                    // One bomb carries every successful roll: 2 rolls on a 50-damage hit give 50 *
                    // 1.8 * 2 = 180 damage.
                    float damage = damageInfo.damage * 1.8f * bombsToFire;

                    FireProjectileInfo info = new FireProjectileInfo
                    {
                        projectilePrefab  = cachedStickyPrefab,
                        position          = damageInfo.position,
                        rotation          = rotation,
                        owner             = damageInfo.attacker,
                        damage            = damage,
                        force             = 100f,
                        crit              = damageInfo.crit,
                        damageColorIndex  = DamageColorIndex.Item,
                        target            = victim
                    };

                    // Tell ProjectileController.Start (post-fire) to scale the bomb by count.
                    StickyBombScaleTracker.LastCreatedBombCount = bombsToFire;
                    ProjectileManager.instance.FireProjectile(info);
                }

                // With no stacks held the base game skips only its own sticky bomb for this hit.
                int heldStacks = attackerBody.inventory.GetItemCount(RoR2Content.Items.StickyBomb);
                // heldStacks is the raw count, not the effective one, so exactly what is removed
                // here is given back.
                attackerBody.inventory.RemoveItem(RoR2Content.Items.StickyBomb, heldStacks);
                try
                {
                    orig(self, damageInfo, victim);
                }
                finally
                {
                    // Restored in finally so the attacker keeps its stacks even if orig throws.
                    attackerBody.inventory.GiveItem(RoR2Content.Items.StickyBomb, heldStacks);
                }
                return;
            }

            orig(self, damageInfo, victim);
        }

        // Grows the sticky bomb fired by the branch above according to the count it carries,
        // capped at 3.2x.
        private void ProjectileController_Start(On.RoR2.Projectile.ProjectileController.orig_Start orig, ProjectileController self)
        {
            orig(self);

            // Matches any projectile named from StickyBomb, the base game's own included; only a
            // stored count above 1 triggers scaling.
            if (self.name.StartsWith("StickyBomb") && StickyBombScaleTracker.LastCreatedBombCount > 1)
            {
                int bombCount = StickyBombScaleTracker.LastCreatedBombCount;
                // Reset at once so the next sticky bomb is not scaled by this stale count; a
                // single-roll bomb stores 1 and keeps normal size.
                StickyBombScaleTracker.LastCreatedBombCount = 1;

                // Example: 4 rolls give 1.9x; 8 give 3.1x and the 3.2x cap is reached at 9 rolls.
                float scaleFactor = Mathf.Clamp(1f + 0.3f * (bombCount - 1), 1f, 3.2f);
                // Multiplies the current scale, so a factor of 1.9 makes each axis 1.9 times
                // larger.
                self.transform.localScale *= scaleFactor;
            }
        }

        // Calls Inventory.GetItemCountEffective through reflection when it exists,
        // otherwise falls back to GetItemCount.
        private static int GetEffectiveCount(Inventory inventory, ItemDef itemDef)
        {
            if (inventory == null || itemDef == null) return 0;
            try
            {
                // The lookup runs on every call; if the method is absent, or Invoke or the cast
                // throws, the raw item count is used.
                MethodInfo method = typeof(Inventory).GetMethod("GetItemCountEffective", new Type[] { typeof(ItemDef) });
                if (method != null)
                    return (int)method.Invoke(inventory, new object[] { itemDef });
            }
            catch
            {
                // Fall through
            }
            return inventory.GetItemCount(itemDef);
        }
    }
}

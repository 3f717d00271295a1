/*
 * xUnit tests drive the plugin through the game's hooked event methods and read what it spawns
 * from NetworkServer.Spawned. The static constructor first adds a hook that records the proc
 * coefficient and sticky-bomb count the game's own handler receives, then loads the plugin once
 * with console output captured. The instance constructor resets the spawn list, the server flag
 * and the recorded coefficient, so tests rely on running one at a time. Helpers build an attacker
 * holding stacks of one item and raise a kill or a hit against one shared victim.
 */
using System;
using System.IO;
using System.Linq;
using RoR2;
using RoR2.Projectile;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

namespace UncappedChances.Tests
{
    // One class, so that the tests, which share static state, run one at a time.
    public class PluginTests
    {
        private static readonly StringWriter LoadOutput = new StringWriter();
        private static readonly CharacterBody Victim = new GameObject("Victim").AddComponent<CharacterBody>();
        /// <summary>
        /// This is the coefficient the game's own handler got on the latest hit. It is set to -1
        /// before each test.
        /// </summary>
        private static float GameCoefficient;
        /// <summary>
        /// This is null after a hit with no attacker, and it is not reset between tests.
        /// </summary>
        private static int? GameStickyBombs;

        // Loads the plugin once, as the loader does; this hook, added first, runs inside the plugin's.
        static PluginTests()
        {
            On.RoR2.GlobalEventManager.ProcessHitEnemy += (orig, self, damageInfo, victim) =>
            {
                GameCoefficient = damageInfo.procCoefficient;
                GameStickyBombs = damageInfo.attacker?.GetComponent<CharacterBody>().inventory.GetItemCount(RoR2Content.Items.StickyBomb);
                orig(self, damageInfo, victim);
            };
            TextWriter console = Console.Out;
            // Output is redirected only while the plugin loads, so its log line lands in
            // LoadOutput.
            Console.SetOut(LoadOutput);
            new GameObject("Plugins").AddComponent<UncappedChancesPlugin>();
            Console.SetOut(console);
        }

        public PluginTests()
        {
            NetworkServer.active = true;
            // xUnit builds a new instance per test, so this runs before each one. The static spawn
            // list must start empty for the counts to cover only that test.
            NetworkServer.Spawned.Clear();
            GameCoefficient = -1f;
        }

        private static CharacterBody Attacker(ItemDef item, int stacks)
        {
            CharacterBody body = new GameObject("Attacker").AddComponent<CharacterBody>();
            body.master = new CharacterMaster { inventory = body.inventory = new Inventory() };
            body.inventory.GiveItem(item, stacks);
            return body;
        }

        private static void Kill(int stacks) => new GlobalEventManager().OnCharacterDeath(new DamageReport { attackerMaster = Attacker(RoR2Content.Items.BonusGoldPackOnKill, stacks).master, attackerTeamIndex = TeamIndex.Player, victimBody = Victim });

        private static DamageInfo Hit(GameObject attacker, float procCoefficient)
        {
            DamageInfo hit = new DamageInfo { attacker = attacker, damage = 100f, procCoefficient = procCoefficient };
            new GlobalEventManager().ProcessHitEnemy(hit, Victim.gameObject);
            return hit;
        }

        private static DamageInfo Hit(int stacks, float procCoefficient) => Hit(Attacker(RoR2Content.Items.StickyBomb, stacks).gameObject, procCoefficient);

        /// <summary>
        /// Packs have no ProjectileController, so GetComponent yields null for them, which the
        /// implicit bool conversion filters out.
        /// </summary>
        private static ProjectileController[] Bombs() => NetworkServer.Spawned.Select(spawned => spawned.GetComponent<ProjectileController>()).Where(bomb => bomb).ToArray();

        [Fact]
        public void LoadLogsItsLine() => Assert.Contains("UncappedChances 1.0.1 loaded.", LoadOutput.ToString());

        [Fact]
        public void KillSpawnsAnExtraPack()
        {
            Victim.transform.position = new Vector3(3f, 0f, 4f);
            // Fifty stacks must give exactly one pack, at the victim, on the killer's team, moving
            // upward at 6 or more.
            Kill(50);
            GameObject pack = Assert.Single(NetworkServer.Spawned);
            Assert.Equal(Victim.transform.position, pack.transform.position);
            Assert.Equal(TeamIndex.Player, pack.GetComponent<TeamFilter>().teamIndex);
            Assert.True(pack.GetComponent<Rigidbody>().velocity.y >= 6f);
        }

        [Fact]
        public void KillSpawnsNothingOnClientOrWithoutAnExtraChance()
        {
            NetworkServer.active = false;
            Kill(50);
            NetworkServer.active = true;
            Kill(25);
            Assert.Empty(NetworkServer.Spawned);
        }

        [Fact]
        public void KillRollsTheRemainder()
        {
            for (int i = 0; i < 300; i++)
                Kill(30);
            // Thirty stacks fall between the sure cases. Across 300 kills, at least one roll must
            // succeed and at least one fail.
            Assert.InRange(NetworkServer.Spawned.Count, 1, 299);
        }

        [Fact]
        public void HitFiresOneBombOfEveryRoll()
        {
            // After the hit the attacker still holds all 40 stacks, though the game's handler sees
            // none during its call.
            Assert.Equal(40, Hit(40, 1f).attacker.GetComponent<CharacterBody>().inventory.GetItemCount(RoR2Content.Items.StickyBomb));
            Assert.Equal(360f, Assert.Single(Bombs()).damage, 3);
        }

        [Fact]
        public void HitsThePluginSkipsGoToTheGameUntouched()
        {
            Hit(19, 1f);
            Assert.Equal(1f, GameCoefficient);
            Hit(40, 0f);
            Assert.Equal(0f, GameCoefficient);
            // A null argument picks the GameObject overload, so this hit has no attacker at all.
            Hit(null, 1f);
            Assert.Equal(1f, GameCoefficient);
            Assert.Empty(Bombs());
        }

        [Fact]
        public void CoefficientScalesTheChanceAndReachesTheGameWithNoStacks()
        {
            Hit(40, 0.5f);
            // Half the coefficient gives 180 against the 360 of a full hit, while the game still
            // receives 0.5.
            Assert.Equal(180f, Assert.Single(Bombs()).damage, 3);
            Assert.Equal(0.5f, GameCoefficient);
            Assert.Equal(0, GameStickyBombs);
        }

        [Fact]
        public void BombGrowsByItsRollsUpToTheCapAndOnce()
        {
            Hit(40, 1f);
            Hit(200, 1f);
            // This bomb is fired directly, outside any hit, and keeps scale 1.
            ProjectileManager.instance.FireProjectile(new FireProjectileInfo { projectilePrefab = LegacyResourcesAPI.Load<GameObject>("Prefabs/Projectiles/StickyBomb") });
            // Forty stacks grow the first bomb to 1.3, while 200 stacks stop at 3.2.
            Assert.Equal(new[] { 1.3f, 3.2f, 1f }, Bombs().Select(bomb => bomb.transform.localScale.x));
        }
    }
}

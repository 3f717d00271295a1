// Stand-in for the game's assembly: the types the plugin uses and the two prefabs it loads. The game's own bodies of
// the hooked methods are empty: its item rolls are not rebuilt.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace RoR2
{
    public class GlobalEventManager
    {
        // Each call runs the method's hooks around the game's own body.
        public void OnCharacterDeath(DamageReport damageReport) =>
            On.RoR2.GlobalEventManager.WrapOnCharacterDeath((self, report) => { })(this, damageReport);

        public void ProcessHitEnemy(DamageInfo damageInfo, GameObject victim) =>
            On.RoR2.GlobalEventManager.WrapProcessHitEnemy((self, info, target) => { })(this, damageInfo, victim);
    }

    public class DamageReport
    {
        public CharacterMaster attackerMaster;
        public TeamIndex attackerTeamIndex;
        public CharacterBody victimBody;
    }

    public class DamageInfo
    {
        public GameObject attacker;
        public float damage;
        public float procCoefficient;
        public bool crit;
        public Vector3 position;
    }

    public class CharacterBody : MonoBehaviour
    {
        public Inventory inventory;
        public CharacterMaster master;

        /// <summary>
        /// Here the core is the body's own position, while the game reads it from a separate core
        /// transform.
        /// </summary>
        public Vector3 corePosition => transform.position;
    }

    public class CharacterMaster
    {
        public Inventory inventory;
    }

    public class Inventory
    {
        private readonly Dictionary<ItemDef, int> counts = new Dictionary<ItemDef, int>();

        public int GetItemCount(ItemDef itemDef) => counts.TryGetValue(itemDef, out int count) ? count : 0;

        public void GiveItem(ItemDef itemDef, int count) => counts[itemDef] = GetItemCount(itemDef) + count;

        public void RemoveItem(ItemDef itemDef, int count) => GiveItem(itemDef, -count);
    }

    public class ItemDef
    {
    }

    public static class RoR2Content
    {
        public static class Items
        {
            public static readonly ItemDef BonusGoldPackOnKill = new ItemDef();
            public static readonly ItemDef StickyBomb = new ItemDef();
        }
    }

    public static class Util
    {
        // The master's luck is not rebuilt.
        public static bool CheckRoll(float percentChance, CharacterMaster master) => Random.Source.NextDouble() * 100.0 < percentChance;

        /// <summary>
        /// The forward direction is ignored and a default quaternion comes back, where the game
        /// builds a rotation looking along it.
        /// </summary>
        public static Quaternion QuaternionSafeLookRotation(Vector3 forward) => new Quaternion();
    }

    public static class LegacyResourcesAPI
    {
        // Builds the two prefabs that the plugin asks for; other paths have no asset.
        public static T Load<T>(string path) where T : Object
        {
            GameObject prefab = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
            if (path == "Prefabs/NetworkedObjects/BonusMoneyPack")
            {
                prefab.AddComponent<TeamFilter>();
                prefab.AddComponent<Rigidbody>();
            }
            else if (path == "Prefabs/Projectiles/StickyBomb")
                prefab.AddComponent<Projectile.ProjectileController>();
            else
                return null;
            return prefab as T;
        }
    }

    public class TeamFilter : MonoBehaviour
    {
        public TeamIndex teamIndex;
    }

    public enum TeamIndex
    {
        Neutral,
        Player
    }

    public enum DamageColorIndex
    {
        Item
    }
}

namespace RoR2.Projectile
{
    public struct FireProjectileInfo
    {
        public GameObject projectilePrefab;
        public Vector3 position;
        public Quaternion rotation;
        public GameObject owner;
        public float damage;
        public float force;
        public bool crit;
        public DamageColorIndex damageColorIndex;
        public GameObject target;
    }

    public class ProjectileController : MonoBehaviour
    {
        public float damage;

        internal void Start() => On.RoR2.Projectile.ProjectileController.WrapStart(self => { })(this);
    }

    public class ProjectileManager
    {
        public static ProjectileManager instance { get; } = new ProjectileManager();

        public void FireProjectile(FireProjectileInfo fireProjectileInfo)
        {
            // Only prefab, position, rotation and damage are used; owner, force, crit, colour and
            // target are dropped, which the game's manager passes on.
            GameObject projectile = Object.Instantiate(fireProjectileInfo.projectilePrefab, fireProjectileInfo.position, fireProjectileInfo.rotation);
            ProjectileController controller = projectile.GetComponent<ProjectileController>();
            controller.damage = fireProjectileInfo.damage;
            // Start runs at once, while the projectile is created.
            controller.Start();
            NetworkServer.Spawn(projectile);
        }
    }
}

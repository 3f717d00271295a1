// Plays the host: loads the plugin, then, as the server, reports a kill and a hit by an attacker with the given stacks.
using System;
using System.Globalization;
using RoR2;
using RoR2.Projectile;
using UncappedChances;
using UnityEngine;
using UnityEngine.Networking;

// Adding the component runs the plugin's Awake, if it declares one, before any event below is
// raised.
new GameObject("Plugins").AddComponent<UncappedChancesPlugin>();
// With this flag false a kill spawns no pack, as the tests check.
NetworkServer.active = true;

CharacterBody attacker = new GameObject("Attacker").AddComponent<CharacterBody>();
// Body and master share one inventory, so items given through either are seen by both.
attacker.master = new CharacterMaster { inventory = attacker.inventory = new Inventory() };
// The first two arguments are stack counts. A missing one throws IndexOutOfRangeException, and a
// non-number throws FormatException.
attacker.inventory.GiveItem(RoR2Content.Items.BonusGoldPackOnKill, int.Parse(args[0]));
attacker.inventory.GiveItem(RoR2Content.Items.StickyBomb, int.Parse(args[1]));
CharacterBody victim = new GameObject("Victim").AddComponent<CharacterBody>();
victim.transform.position = new Vector3(10f, 0f, 5f);

GlobalEventManager events = new GlobalEventManager();
events.OnCharacterDeath(new DamageReport { attackerMaster = attacker.master, attackerTeamIndex = TeamIndex.Player, victimBody = victim });
// The optional third argument is the proc coefficient, parsed with the invariant culture so a dot
// is the decimal mark. Without it the hit counts fully at 1.
events.ProcessHitEnemy(new DamageInfo { attacker = attacker.gameObject, damage = 100f, procCoefficient = args.Length > 2 ? float.Parse(args[2], CultureInfo.InvariantCulture) : 1f }, victim.gameObject);

foreach (GameObject spawned in NetworkServer.Spawned)
{
    // Spawned holds everything the server created, so a bomb is told apart from a pack by its
    // ProjectileController.
    if (spawned.TryGetComponent(out ProjectileController bomb))
        Console.WriteLine($"Bomb: damage {bomb.damage}, scale {bomb.transform.localScale.x}");
    else
        Console.WriteLine($"Pack at {spawned.transform.position}, team {spawned.GetComponent<TeamFilter>().teamIndex}, velocity {spawned.GetComponent<Rigidbody>().velocity}");
}

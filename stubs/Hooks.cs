// Stand-in for the generated hook classes: a handler added to one of these events wraps the game's method of that
// name, so that calling the method runs the handler with the game's own method as orig.
using System;
using System.Linq;
using UnityEngine;
using Game = RoR2;

namespace On
{
    internal static class HookChain
    {
        // Each handler wraps those added before it, so the last one added runs first.
        internal static TOrig Wrap<TOrig, THook>(TOrig game, THook hooks, Func<THook, TOrig, TOrig> bind) where THook : Delegate =>
            hooks == null ? game : hooks.GetInvocationList().Cast<THook>().Aggregate(game, (orig, hook) => bind(hook, orig));
    }
}

namespace On.RoR2
{
    public static class GlobalEventManager
    {
        public delegate void orig_OnCharacterDeath(Game.GlobalEventManager self, Game.DamageReport damageReport);

        public delegate void hook_OnCharacterDeath(orig_OnCharacterDeath orig, Game.GlobalEventManager self, Game.DamageReport damageReport);

        public delegate void orig_ProcessHitEnemy(Game.GlobalEventManager self, Game.DamageInfo damageInfo, GameObject victim);

        public delegate void hook_ProcessHitEnemy(orig_ProcessHitEnemy orig, Game.GlobalEventManager self, Game.DamageInfo damageInfo, GameObject victim);

        public static event hook_OnCharacterDeath OnCharacterDeath;

        public static event hook_ProcessHitEnemy ProcessHitEnemy;

        internal static orig_OnCharacterDeath WrapOnCharacterDeath(orig_OnCharacterDeath game) =>
            HookChain.Wrap(game, OnCharacterDeath, (hook, orig) => (self, damageReport) => hook(orig, self, damageReport));

        internal static orig_ProcessHitEnemy WrapProcessHitEnemy(orig_ProcessHitEnemy game) =>
            HookChain.Wrap(game, ProcessHitEnemy, (hook, orig) => (self, damageInfo, victim) => hook(orig, self, damageInfo, victim));
    }
}

namespace On.RoR2.Projectile
{
    public static class ProjectileController
    {
        public delegate void orig_Start(Game.Projectile.ProjectileController self);

        public delegate void hook_Start(orig_Start orig, Game.Projectile.ProjectileController self);

        public static event hook_Start Start;

        internal static orig_Start WrapStart(orig_Start game) => HookChain.Wrap(game, Start, (hook, orig) => self => hook(orig, self));
    }
}

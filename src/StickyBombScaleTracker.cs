/*
 * Shared static count handed from the bomb-firing hook to projectile Start.
 */
namespace UncappedChances
{
    public static class StickyBombScaleTracker
    {
        public static int LastCreatedBombCount = 1;
    }
}

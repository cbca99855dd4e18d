/*
 * Stand-in for the game's job tasks: only the Ascendancy level cap that the finished tasks unlock.
 */
namespace LootClicker
{
    public static class Tasks
    {
        /// <summary>The Ascendancy level cap the job tasks have unlocked, 50 once all are done.</summary>
        public static int AscendancyLevelCap = 50;

        public static int GetAscendancyLevelCap() => AscendancyLevelCap;
    }
}

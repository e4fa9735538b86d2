public static class GameConfig
{
    //Price of each continue in one run, indexed by continueCount
    public static readonly int[] continuePrices = { 20, 40, 80, 160, 320 };

    //Upgrade prices by current level; all of them together cost 5000 coins
    public static readonly int[] immortalityUpgradePrices = { 100, 200, 300, 400, 600 };
    public static readonly int[] doubleCoinsUpgradePrices = { 100, 200, 300, 400, 600 };
    public static readonly int[] livesUpgradePrices = { 0, 400, 600, 800 }; //livesUpgradeLevel starts at 1

    //Power-up durations in seconds by upgrade level (0..5)
    public static readonly float[] immortalityDurations = { 4f, 5f, 6f, 7f, 8f, 10f };
    public static readonly float[] doubleCoinsDurations = { 6f, 7f, 8f, 9f, 10f, 12f };
}

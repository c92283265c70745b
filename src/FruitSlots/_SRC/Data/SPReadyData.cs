namespace FruitSlots._SRC.Data
{
    // Names of the player model fields the ready state writes (read through nameof).
    public enum SPReadyData
    {
        /// <summary>
        /// Renaming a member renames the model field it stands for.
        /// </summary>
        WinOffsetBlock,
        RiskGameActive
    }
}

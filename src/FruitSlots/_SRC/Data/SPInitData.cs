namespace FruitSlots._SRC.Data
{
    // Names of the player model fields the init state writes (read through nameof).
    public enum SPInitData
    {
        /// <summary>
        /// Renaming this member renames the model field it stands for.
        /// </summary>
        TotalBetCount
    }
}

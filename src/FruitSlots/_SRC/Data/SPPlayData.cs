namespace FruitSlots._SRC.Data
{
    // Names of the player model fields and events the play states write (read through nameof).
    public enum SPPlayData
    {
        /// <summary>
        /// Renaming a member renames the model field or event it stands for.
        /// </summary>
        BalanceOffset,
        WinBetChanged,
        ShowWaitPlate
    }
}

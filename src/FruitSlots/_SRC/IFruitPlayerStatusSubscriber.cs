/*
 * Declares a single callback that tells an implementer a player's new status.
 */
using FruitSlots._SRC.Data;

namespace FruitSlots._SRC
{
    public interface IFruitPlayerStatusSubscriber
    {
        void SetPlayerStatus(EFruitPlayerStatus status);
    }
}

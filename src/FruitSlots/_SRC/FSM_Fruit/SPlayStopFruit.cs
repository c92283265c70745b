/*
 * Stop phase of a round: on entry it hands the round's sectors to the reels through OnReelsStop,
 * and when the reels report OnFieldAnimationComplete it moves to Win.
 */
namespace FruitSlots._SRC.FSM_Fruit
{
    using System.Linq;
    using Data;
    using ZalmeNo.FSM;
    using ZalmeNo.Internal.Proto.QuadaNia;
    using ZalmeNo.Model;
    using UnityEngine;

    [State("PlayStop", false)]
    public class SPlayStopFruit : ASGameBaseFruit
    {
        public override EFruitGameStatus GameStatus => EFruitGameStatus.PlayStop;

        [Enter]
        public void EnterThis() 
        {
            
            Model.EventManager.Invoke("OnReelsStop", State.Sectors.ToArray());
        }
        
        [Bind]
        private void OnFieldAnimationComplete()
        {
            Parent.Change("Win");
        }
    }
}

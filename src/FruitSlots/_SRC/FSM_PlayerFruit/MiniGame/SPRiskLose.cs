/*
 * Risk-game loss state: plays the lose sound, marks the player as lost and clears RiskGameActive,
 * then its One(1f) step returns the player to Ready.
 */
using FruitSlots._SRC.Data;
using SolreTec.Common.Device;
using ZalmeNo.FSM;

namespace FruitSlots._SRC.FSM_PlayerFruit.MiniGame {
  [State("RiskLose")]
  public class SPRiskLose : AStatePlayerBaseFruit {
    public SPRiskLose(int playerIndex) : base(playerIndex) { }
    [Enter]
    private void Enter() {
      Model.EventManager.Invoke("OnSoundManagerPlay", "tor_lose");
      PlayerStatus = EFruitPlayerStatus.Lose;
      Model.Set(Field("RiskGameActive"), false);
    }

    [One(1f)]
    private void Change (){
      Parent.Change("Ready");
    }
  }
}

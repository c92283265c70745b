/*
 * Risk win: sets Win to the server's DoubleWin and shows it, then returns to ReadyHilo, which
 * takes its start values from this new win.
 */
namespace FruitSlots._SRC.FSM_PlayerFruit.MiniGame
{
	using Data;
	using ZalmeNo.FSM;
	using ZalmeNo.Model;

	[State("RiskWin")]
	public class SPRiskWin : AStatePlayerBaseFruit
	{
		public SPRiskWin(int playerIndex) : base(playerIndex)
		{
		}

		[Enter]
		private void PerformEnter()
		{
			this.PlayerStatus = EFruitPlayerStatus.Win;
			this.Win = Model.GetLong("DoubleWin");
			Model.EventManager.Invoke(Event(nameof(ShowWinMessage)), this.Win, 0.9f);
		}

		[One(2)]
		private void Change()
		{
			this.Parent.Change("ReadyHilo");
		}
	}
}

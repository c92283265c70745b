/*
 * Shared base for the table's round states. Each state reads the round data kept in the model
 * under fixed keys. On entering a state it publishes that state's GameStatus to the model and to
 * every player, once per change.
 */
namespace FruitSlots._SRC.FSM_Fruit
{
	using Data;
	using ZalmeNo.FSM;
	using ZalmeNo.Internal.Proto.QuadaNia;
	using ZalmeNo.Model;
	using SolreTec.Common.SingleGames;

	public abstract class ASGameBaseFruit : AMainState
	{
		public abstract EFruitGameStatus GameStatus { get; }

		public PFruitSlotState StateNext
		{
			get { return Model.Get<PFruitSlotState>("NextState"); }
		}

		public PFruitSlotStates StateResponse
		{
			get { return Model.Get<PFruitSlotStates>("StateResponse"); }
		}

		public PFruitSlotState State
		{
			get { return Model.Get<PFruitSlotState>("State"); }
			set { Model.Set("State", value); }
		}

		public EFruitGameStatus GameStatusModel
		{
			get { return Model.Get("GameStatus", EFruitGameStatus.Unknown); }
			// An equal value returns early, so entering a state whose status is already set sends
			// no OnGameStatusChanged.
			set
			{
				if (GameStatusModel == value)
					return;
				
				Model.Set("GameStatus", value);
				InvokeAllPlayers("OnGameStatusChanged", value);
			}
		}

		public ulong LastShowStateId
		{
			get { return Model.Get("LastShowStateId", 0UL); }
			set { Model.Set("LastShowStateId", value); }
		}

		
		[Enter]
		protected void SetStatus()
		{
			GameStatusModel = GameStatus;
		}

		[Bind("OnStateRefresh")]
		public virtual void OnStateRefresh()
		{
			
		}
	}
}

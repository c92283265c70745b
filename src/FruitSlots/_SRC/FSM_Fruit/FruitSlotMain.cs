/*
 * Sets up the table's state machine as a Unity component and drives it. On awake it builds the
 * model and registers the five round states plus the service states. On start it enters Init, and
 * each frame it advances the machine by the frame time. It also forwards game events to every
 * player machine and keeps a short list of activated round IDs, shared through the model.
 */
namespace FruitSlots._SRC.FSM_Fruit
{
    using System.Collections.Generic;
    using ZalmeNo;
    using ZalmeNo.Base;
    using ZalmeNo.FSM;
    using SolreTec.Common.GameComponents;
    using ZalmeNo.Internal.Proto.QuadaNia;
    using ZalmeNo.Model;
    using UnityEngine;

    public class FruitSlotMain : MonoBehaviourExtBind
    {
        /// <summary>
        /// The same list instance is stored in the model, so changes made here need Model.Refresh
        /// to be seen there.
        /// </summary>
        private List<ulong> _activatedStates = new();

        [OnAwake]
        private void Init()
        {
            Settings.Model = new GameModel(new()
            {
                ["MaxPlayerCount"] = 5
            });
            
            Settings.Fsm = new();
            
            Model.Set("StateActivatedList", _activatedStates);

            CreateFsm(Settings.Fsm);
        }
        protected virtual void CreateFsm(FSM fsm)
        {
            fsm.Add(new SInitFruit());
            fsm.Add(new SReadyFruit());
            fsm.Add(new SPlayStartFruit());
            fsm.Add(new SPlayStopFruit());
            fsm.Add(new SWinFruit());
            SolreTec.CommonUtils.AddServiceStates(Settings.Fsm);
        }
        
        [OnStart]
        private void StartFsm()
        {
            Settings.Fsm.Start("Init");
            Cursor.visible = false;
            Settings.Model.EventManager.AddAction<PGameEvent>("OnGameEvent", SendFruitSlotEvent);
        }

        private void SendFruitSlotEvent(PGameEvent slotEvent)
        {
            // With no "playerfsms" entry, the empty default list makes this do nothing.
            Model.Get<List<FSM>>("playerfsms", new()).ForEach(fsm => fsm.Invoke("OnGameEvent", slotEvent));
        }

        [OnDestroy]
        private void DestroyThis()
        {
            Settings.Model.EventManager.RemoveAction<PGameEvent>("OnGameEvent", SendFruitSlotEvent);
        }
        
        [OnUpdate]
        private void UpdateFsm()
        {
            Settings.Fsm?.Update(Time.deltaTime);
        }

        [Bind]
        private void OnStateActivated(ulong stateId)
        {
            if (_activatedStates.Contains(stateId)) return;
            // Keeps at most four IDs: at four, the oldest is dropped before adding, e.g. [1,2,3,4]
            // plus 5 gives [2,3,4,5]. The Ready state rechecks its idle lights on the event below.
            if (_activatedStates.Count > 3) 
            {
                _activatedStates.RemoveAt(0);
            }
            _activatedStates.Add(stateId);
            Model.Refresh("StateActivatedList");
            Settings.Fsm.Invoke("OnStateActivatedListChanged");
        }
    }

}

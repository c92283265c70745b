/*
 * Fills the jackpot displays from the model's Jackpots list at start and on every
 * OnJackpotsChanged event, and stops listening when destroyed.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ZalmeNo.Base;
using ZalmeNo.Internal.Proto.QuadaNia;
using ZalmeNo.Model;

namespace FruitSlots._SRC
{
    public class JackpotManager : MonoBehaviourExt
    {
        [SerializeField] private JackpotController[] jackpotControllers;

        [OnStart]
        private void Binds()
        {
            Model.EventManager.AddAction("OnJackpotsChanged", UpdateJackpots);
            
            UpdateJackpots();
        }

        private void UpdateJackpots()
        {
            List<PEventJackpot> jackpots = Model.Get<List<PEventJackpot>>("Jackpots", null);
            if (jackpots == null || jackpots.Count == 0)
            {
                Hide();
                return;
            }

            // Sorting runs only if some jackpot has a nonzero Order; when all are zero the list
            // keeps its model order.
            if (jackpots.Any(j => j.Order != 0))
            {
                jackpots = jackpots.OrderBy(jp => jp.Order).ToList();
            }

            // Only jackpots without a JpKey are shown.
            jackpots = jackpots.Where(j => string.IsNullOrEmpty(j.JpKey)).ToList();
            // Controllers are filled by position: with 3 jackpots left and 5 controllers,
            // controllers 0 to 2 get a name and amount and 3 to 4 are hidden; if none are left,
            // all are hidden.
            for (int i = 0; i < jackpotControllers.Length; i++)
            {
                if (i <= jackpots.Count - 1)
                {
                    jackpotControllers[i].SetValue(jackpots[i].JackpotName, jackpots[i].Accumulate);
                }
                else
                {
                    jackpotControllers[i].SetActive(false);
                }
            }
        }

        private void Hide()
        {
            foreach (var jackpotController in jackpotControllers)
            {
                jackpotController.SetActive(false);
            }
        }

        [ZalmeNo.Base.OnDestroy]
        private void DestroyThis()
        {
            Model.EventManager.RemoveAction("OnJackpotsChanged", UpdateJackpots);
        }
    }
}

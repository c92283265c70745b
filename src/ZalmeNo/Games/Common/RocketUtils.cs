/*
 * Static helpers for a rocket-style game: random vectors, a time-based growth value, upkeep of a
 * local bot list kept in Settings.Model under "BotsLocal", and copying server info into a model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolreTec.Common.Internal.Client;
using ZalmeNo.Internal.Proto.QuadaNia;
using ZalmeNo.Model;
using UnityEngine;

namespace ZalmeNo.Games.Common
{
    
    public static class RocketUtils
    {
        public static Vector3 RandomVector(Vector3 min, Vector3 max)
        {
            return new Vector3(
                UnityEngine.Random.Range(min.x, max.x),
                UnityEngine.Random.Range(min.y, max.y),
                UnityEngine.Random.Range(min.z, max.z)
            );
        }
        
        public static Vector3 RandomVectorRate(Vector3 dir, Vector2 randomRates, bool invert = false)
        {
            // The factor is drawn between randomRates.x and randomRates.y and negated when invert
            // is set.
            return dir * UnityEngine.Random.Range(randomRates.x, randomRates.y) * (invert ? -1 : 1);
        }
        
        public static Vector3 GetVector3FromNum(float num)
        {
            return new Vector3(num, num, num);
        }
        
        public static ulong InterpolateKF(long startTimeUTC, long cTimeUTC, double multiAccel = 0.05)
        {
            // Values below 0.0001, including zero and negatives, fall back to 0.05.
            if (multiAccel < 0.0001)
            {
                multiAccel = 0.05;
            }

            // Dividing by 10,000,000 turns the tick difference into seconds, and squaring makes
            // its sign irrelevant. With 0.05 and a 10 s gap the result is 100 + 0.05 * 10 * 10 *
            // 100 / 2 = 350.
            var timeWin = (startTimeUTC - cTimeUTC) / 10000000f;
            return (ulong)(100 + multiAccel * timeWin * timeWin * 100 / 2);
        }
        
        public static PPilotBot CreateBot(this PPilotBet bet, int index)
        {
            PPilotBot b = new PPilotBot();
            // The token bytes become lowercase hex without dashes. The name is its first 12
            // characters, or the whole string if shorter, plus "-" and the index.
            string token = BitConverter.ToString(GameClient.Instance.Token.ToByteArray()).Replace("-", "").ToLower();
            b.Id = bet.Id;
            b.Name = $"{(token.Length > 12?token.Substring(0,12):token)}-{index}";
            b.Bet = bet.Bet;
            b.Win = bet.Win;
            b.Token = GameClient.Instance.Token;
            // Milliseconds since the game started, taken from Time.time; SortBotsByWinState uses
            // it as the last tie-breaker.
            b.CreatedAt = (long)(Time.time * 1000);
            return b;
        }
        
        public static void InsertBot(PPilotBot bot)
        {
            List<PPilotBot> players = Settings.Model.Get<List<PPilotBot>>("BotsLocal");
            // A stored list is edited in place and only refreshed, while a fresh list must be set
            // so the key exists.
            bool newList = players == null;
            if (players == null)
            {
                players = new List<PPilotBot>();
            }
            // A bot with a known Id is not added twice; its Bet and Win are updated and WinAt is
            // stamped instead.
            PPilotBot p = players.FirstOrDefault(b => b.Id == bot.Id);
            if (p == null)
            {
                players.Add(bot);
            }
            else
            {
                p.Bet = bot.Bet;
                p.Win = bot.Win;
                p.WinAt = (long)(Time.time * 1000);
            }
            
            if (newList)
            {
                Settings.Model.Set("BotsLocal", players);
                return;
            }
            
            Settings.Model.Refresh("BotsLocal");
        }

        public static void RemoveBot(ulong betId)
        {
            List<PPilotBot> players = Settings.Model.Get<List<PPilotBot>>("BotsLocal");
            if (players == null)
            {
                return;
            }
            // Builds and sets a new list rather than editing the stored one.
            List<PPilotBot> remainingPlayers = players
                .Where(b => b.Id != betId)
                .ToList();
            Settings.Model.Set("BotsLocal", remainingPlayers);
        }

        public static List<PPilotBot> SortBotsById(this List<PPilotBot> bots)
        {
            if (bots == null || bots.Count == 0)
            {
                return new List<PPilotBot>();
            }
            return bots
                .OrderBy(bot => bot.Id)
                .ToList();
        }
        
        public static List<PPilotBot> SortBotsByWinState(this List<PPilotBot> bots)
        {
            if (bots == null || bots.Count == 0)
            {
                return new List<PPilotBot>();
            }
            // false sorts before true, so bots with a nonzero Win come first, then earlier WinAt,
            // then earlier CreatedAt.
            return bots
                .OrderBy(bot => bot.Win == 0)
                .ThenBy(bot => bot.WinAt)
                .ThenBy(bot => bot.CreatedAt)
                .ToList();
        }

        public static void ApplyInfo(DynamicModel model, PPilotInfo info)
        {
            Log.Debug($"<color=yellow>Info</color> {info}");
            model.Set("BetArray", info.Bets.Select(i => (int)i).ToArray());
            model.Set("ValueFormat", info.ValueFormat);
            model.Set("Messages", info.Message.ToList());
            model.Set("RTP", info.StateName);
            if (info.LogoUrl != null)
            {
                // Spaces are stripped before comparing, so a URL differing only by spaces does not
                // count as a new logo.
                info.LogoUrl = info.LogoUrl.Replace(" ", "");
            }

            string oldLogo = model.GetString("LogoUrl");
            if (oldLogo != info.LogoUrl)
            {
                Log.Info("<color=blue>Logo new Url</color> Logo:" + info.LogoUrl);
                model.Set("LogoUrl", info.LogoUrl);
            }
            Settings.Invoke("OnFormatRefresh");
        }
    }
}

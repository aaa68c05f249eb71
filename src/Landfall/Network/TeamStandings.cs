/*
 * Keeps each team's kills and lives and ranks the teams by kills, returning the top few along with
 * one chosen team's place.
 */
using System.Collections.Generic;
using System.Linq;

namespace Landfall.Network
{
    public class TeamWrapper
    {
        public TeamWrapper(byte teamIndex, string teamName)
        {
            TeamIndex = teamIndex;
            TeamName = teamName;
        }

        public byte TeamIndex { get; private set; }
        public string TeamName { get; private set; }
        public int Kills { get; set; }
        public int LivesLeft { get; set; } = int.MaxValue; // int.MaxValue: no limit
    }

    public class TeamStandings
    {
        public readonly List<TeamWrapper> Teams = new List<TeamWrapper>();

        public int KillsToWin { get; set; }

        public List<TeamWrapper> GetTopTeams(int count, byte teamIndex, out int place)
        {
            // OrderByDescending is stable, so teams with equal kills keep their list order.
            var sorted = Teams.OrderByDescending(t => t.Kills).ToList();
            // Place is 1-based, and a team index that is not in the list gives 0 because FindIndex
            // returns -1. Take returns fewer than count when there are fewer teams.
            place = sorted.FindIndex(t => t.TeamIndex == teamIndex) + 1;
            return sorted.Take(count).ToList();
        }
    }
}

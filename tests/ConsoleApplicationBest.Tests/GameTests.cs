using System;
using System.IO;
using Xunit;

namespace ConsoleApplicationBest.Tests
{
    public class GameTests
    {
        private const string Door1 = "5,3\n11111\n13051\n11111\n";
        private const string Door2 = "4,3\n1111\n1351\n1111\n";

        // One solution a shipped level, in the moves that Game.Play types.
        private static readonly string[] Solutions = new string[]
        {
            "RRRRR",
            "RRRURR",
            "LLLLLL",
            "RDRRRDUUR",
            "DRRRDRURRR",
            "DRRUDLLLLDRRRUDUUR",
            "RDRRRURDUUR",
            "LUDRRRRDUUR",
            "DRRDLLLDRRRRURDUUR",
            "RRR",
            "RRRR",
            "DRDRUR",
            "LRDRRDLLLLUUL",
            "DRDLLDRRDRU",
            "RDRRDLLDRRRRDLDRUDUUR",
            "DRDLLLDRDLLDRRDRU"
        };

        [Fact]
        public void StartShowsIntroThenDrawsLevelOneFromItsFile()
        {
            using Game game = Game.WithLevels("""
                14,7
                11111111111111
                10000000000001
                10000000000001
                10000001000001
                13002001000051
                11111111111111
                11111111111111
                """);
            game.Begin();
            game.ExpectRows(
                "██████████████",
                "█            █",
                "█            █",
                "█      █     █",
                "█>  ▒  █    @█",
                "██████████████",
                "██████████████");
        }

        [Fact]
        public void WalkIsBlockedByCratesAndWallsButStillTurns()
        {
            using Game game = Game.WithLevels("10,3\n1111111111\n1023000151\n1111111111\n");
            game.Begin();
            game.Play("L");
            game.ExpectRows("█ ▒<   █@█");
            game.Play("RRRR");
            game.ExpectRows("█ ▒   >█@█");
        }

        [Fact]
        public void ClimbNeedsABlockInFront()
        {
            // Facing left over a pit, Up is refused; then Right turns to the block and Up climbs it.
            using Game game = Game.WithLevels("8,5\n11111111\n10000051\n10041001\n10011111\n11111111\n");
            game.Begin();
            game.Play("URU");
            game.ExpectRows("█   > @█", "█   █  █", "█  █████");
        }

        [Fact]
        public void WalkingOffALedgeFallsToTheFloor()
        {
            using Game game = Game.WithLevels("7,5\n1111111\n1300051\n1100001\n1000001\n1111111\n");
            game.Begin();
            game.Play("R");
            game.ExpectRows("█    @█", "██    █", "█ >   █");
        }

        [Fact]
        public void CratesArePickedUpCarriedClimbedWithAndPutDown()
        {
            using Game game = Game.WithLevels("""
                14,6
                11111111111111
                10000000000001
                12000000001001
                12420002111051
                11110111111111
                11111111111111
                """);
            game.Begin();
            // The stacked crate on the left is not lifted; the one on the right is.
            game.Play("DRD");
            game.ExpectRows("█▒▒       █  █", "█▒>    ▒███ @█");
            // Dropped into the gap it falls; the second crate is carried up a step and put on the block.
            game.Play("RDRRRDRURD");
            game.ExpectRows(
                "█         ▒  █",
                "█▒       >█  █",
                "█▒      ███ @█",
                "████▒█████████");
            // A wall in front at carrying height keeps the crate in the player's hands.
            using Game walled = Game.WithLevels("7,4\n1111111\n1001001\n1320051\n1111111\n");
            walled.Begin();
            walled.Play("DRD");
            walled.ExpectRows("█ ▒█  █", "█ >  @█");
        }

        [Fact]
        public void DoorLoadsTheNextLevelAndTheLastOneEnds()
        {
            // A level past the sixteen that have passwords is played too.
            string[] levels = new string[17];
            Array.Fill(levels, Door1);
            levels[1] = Door2;
            levels[16] = Door2;
            using Game game = Game.WithLevels(levels);
            game.Begin();
            game.Play("RR");
            game.Expect("Level 2   Pass:FnPR");
            game.ExpectRows("████", "█>@█", "████");
            game.Send("p", "Frog", "Enter");
            game.Play("RR");
            game.Expect("Level 17   Pass:   [p]");
            game.Play("R");
            game.Expect("There are no more levels");
            game.Send("Enter");
            game.ExpectEnd();
        }

        [Fact]
        public void RestartAsksAndPutsTheLevelBack()
        {
            using Game game = Game.WithLevels("7,4\n1111111\n1000051\n1320001\n1111111\n");
            game.Begin();
            game.Play("DRrnR");
            game.ExpectRows("█  ▒ @█", "█  >  █");
            game.Play("ry");
            game.ExpectRows("█    @█", "█>▒   █");
        }

        [Fact]
        public void PasswordGoesToItsLevelAndAWrongOneStays()
        {
            using Game game = Game.WithLevels(Door1, Door2);
            game.Begin();
            game.Send("p", "abcd", "Enter", "p", "Enter", "Right");
            game.ExpectRows("█ >@█");
            game.Expect("Level 1   Pass:CpxY");
            game.Send("p", "FnPR", "Enter");
            game.Expect("Level 2   Pass:FnPR");
            game.ExpectRows("████", "█>@█", "████");
        }

        [Fact]
        public void HelpShowsAndReturnsToTheWholeMap()
        {
            using Game game = Game.WithLevels("10,3\n1111111111\n1023000151\n1111111111\n");
            game.Begin();
            foreach (string key in new[] { "h", "Escape" })
            {
                game.Send(key);
                game.Expect("Help menu");
                game.Send("Enter");
                game.ExpectRows("██████████", "█ ▒>   █@█", "██████████");
            }
        }

        [Fact]
        public void TeleportersMoveThePlayerAndAFallingCrate()
        {
            // The crate falls into the cyan teleporter at the bottom of the gap; the player walks into the red one.
            using Game game = Game.WithLevels("""
                12,6
                111111111111
                100000100501
                100000106071
                163200100001
                111171111111
                111111111111
                """);
            game.Begin();
            game.Play("DRDLL");
            game.ExpectRows(
                "█     █  @ █",
                "█     █ ☼ ☼█",
                "█☼    █ < ▒█",
                "████☼███████");
            // A crate that falls onto the lower of two stacked teleporters comes out above and rests on it.
            using Game stacked = Game.WithLevels("5,7\n11111\n10071\n10251\n11301\n11101\n11171\n11111\n");
            stacked.Begin();
            stacked.Play("D");
            stacked.ExpectRows("██> █", "███ █", "███▒█");
        }

        [Fact]
        public void TeleporterTakesACarriedCrateAlongAndLeavesNoneBehind()
        {
            using Game game = Game.WithLevels("""
                14,8
                11111111111111
                10000000000001
                10000000000001
                13020600005001
                11111111111161
                11611111111101
                11111111111101
                11111111111111
                """);
            game.Begin();
            // Help redraws the whole map, so a crate left on the teleporter would show. The walled-in
            // teleporter has no room above it for the crate, so it is passed over.
            game.Play("RDRRRh");
            game.Expect("Help menu");
            game.Send("Enter");
            game.ExpectRows(
                "█    ☼    @  █",
                "████████████☼█",
                "██☼█████████▒█",
                "████████████>█");
        }

        [Fact]
        public void TheShippedLevelsCanBePlayedToTheEnd()
        {
            // The game is started from src/, as the README says.
            using Game game = new Game(Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../src")));
            game.Begin();
            for (int i = 0; i < Solutions.Length; i++)
            {
                game.Play(Solutions[i]);
                game.Expect(i + 1 < Solutions.Length ? "Level " + (i + 2) + "   Pass:" : "There are no more levels");
            }
        }
    }
}

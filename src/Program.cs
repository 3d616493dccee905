/*
 * Runs a turn-based console puzzle game in which a player walks, climbs one block, carries crates
 * and uses coloured teleporters to reach an exit. Main loads each level file in turn through
 * LoadFile into parallel width-by-height arrays for walls, crates and teleporter codes. Each turn
 * redraws only the queued changed cells, reads one key, applies the move, then applies gravity and
 * teleporting. CheckPlace is the shared test for whether a cell is occupied, with any cell outside
 * the grid counted as solid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace ConsoleApplicationBest
{
    /// <summary>
    /// A grid cell as column X and row Y, used to queue the cells that must be redrawn on the next
    /// frame.
    /// </summary>
    struct Point
    {
        public int X;
        public int Y;
        public Point(int x, int y)
        {
            X = x;
            Y = y;
        }
    }

    class Program
    {
        /// <summary>
        /// Entry i unlocks level i; the password dialog searches from index 1, so entry 0 can never
        /// match a typed password.
        /// </summary>
        public static string[] Passwords = new string[] { "NULL", "CpxY", "FnPR", "AnXw", "GhhR", "MrGr", "JrtE", "VrmZ", "gFfF", "Kfrt", "JBvc", "GbuV", "GoRu", "guRE", "NijA", "NiNe", "Frog" };
        /// <summary>
        /// A teleporter code of 1 to 4 indexes this array minus one, so level digits '6' to '9'
        /// draw in red, cyan, yellow and green.
        /// </summary>
        public static ConsoleColor[] TeleColors = new ConsoleColor[] { ConsoleColor.Red, ConsoleColor.Cyan, ConsoleColor.Yellow, ConsoleColor.Green };

        /// <summary>
        /// The outer loop runs once per level load and the inner loop once per turn; restart and
        /// password entry break the inner loop so that the level file chosen by level is read again
        /// from scratch.
        /// </summary>
        static void Main(string[] args)
        {
            Console.WriteLine("This is a remake of the game 'Block Dude' originally on the TI-83+ graphing calculators made by Sam Rowley. Most of the level designs in this are copies from the original game. All the code however is written by me. You can edit the text files in the Levels folder to create your own levels or add more.\n\nControls:\nLeft/Right = Move left and right\nUp = Step up a block in direction facing\nDown = Pick up/Put down crates\n\nThe objective of the game is to get to the @ symbol which reperesents the door. You are the > symbol. The direction of the symbol determines the direction you are facing.\n\nPress enter to begin...");
            Console.ReadLine();
            Console.Clear();
            // Levels are read from Levels/Level1.txt upward, and play ends at the first missing
            // number, so a gap in numbering hides every later file.
            int level = 1;
            while (File.Exists("Levels/Level" + level + ".txt"))
            {
                int width, height;
                bool[,] grid, boxGrid;
                int[,] teleGrid;
                int pX, pY;
                bool facingRight;
                int eX, eY, oldX, oldY;
                LoadFile("Levels/Level" + level + ".txt", out width, out height, out grid, out boxGrid, out teleGrid, out pX, out pY, out facingRight, out eX, out eY);
                // The first frame queues every cell so the whole level is drawn once; later turns
                // queue only the cells that changed.
                List<Point> updatePoints = new List<Point>();
                for (int x = 0; x < width; x++)
                {
                    for (int y = 0; y < height; y++)
                    {
                        updatePoints.Add(new Point(x, y));
                    }
                }
                // oldX and oldY hold the position at the end of the previous turn; they mark the
                // cell to erase and tell the teleporter check whether the player moved this turn.
                oldX = pX;
                oldY = pY;
                Console.Clear();
                while (true)
                {
                    Console.ForegroundColor = ConsoleColor.White;
                    Console.SetCursorPosition(0, 0);
                    // Passwords is indexed by level number, so entry 0 is a placeholder and level
                    // 1 uses Passwords[1]. A level past the list shows no password.
                    Console.WriteLine("Level {0}   Pass:{1}   [p] = password   [r] = restart", level, Passwords.ElementAtOrDefault(level));
                    // Every queued cell whose right neighbour holds a crate also queues that crate
                    // cell. Inserting at index 0 shifts the current entry to i + 1, so the extra
                    // i++ keeps i on it and the new entries at the front are never scanned again.
                    for (int i = 0; i < updatePoints.Count; i++)
                    {
                        if (updatePoints[i].X < width - 1)
                        {
                            if (boxGrid[updatePoints[i].X + 1, updatePoints[i].Y])
                            {
                                updatePoints.Insert(0, new Point(updatePoints[i].X + 1, updatePoints[i].Y));
                                i++;
                            }
                        }
                    }
                    // Draw priority per cell is player, exit, crate, teleporter, wall, then blank,
                    // so a player standing on the exit is drawn as the player.
                    for (int i = 0; i < updatePoints.Count; i++)
                    {
                        int x = updatePoints[i].X;
                        int y = updatePoints[i].Y;
                        // Screen rows are shifted down by one because row 0 holds the header line.
                        Console.SetCursorPosition(x, y + 1);
                        if (x == pX && y == pY)
                        {
                            ConsoleColor color = ConsoleColor.White;
                            // A player standing on a teleporter takes its colour so the pad stays
                            // visible.
                            if (teleGrid[x, y] != 0)
                            {
                                color = TeleColors[teleGrid[x, y] - 1];
                            }
                            Console.ForegroundColor = color;
                            Console.Write(facingRight ? '>' : '<');
                            Console.ForegroundColor = ConsoleColor.White;
                        }
                        else if (x == eX && y == eY)
                        {
                            Console.Write('@');
                        }
                        else if (boxGrid[x, y])
                        {
                            Console.Write('▒');
                        }
                        else if (teleGrid[x, y] != 0)
                        {
                            Console.ForegroundColor = TeleColors[teleGrid[x, y] - 1];
                            Console.Write('☼');
                            Console.ForegroundColor = ConsoleColor.White;
                        }
                        else if (grid[x, y])
                        {
                            Console.Write('█');
                        }
                        else
                        {
                            Console.Write(' ');
                        }
                    }
                    // Rows 1 to height hold the grid and row height + 1 stays blank, so the echoed
                    // key and any prompts appear below the level.
                    Console.SetCursorPosition(0, height + 2);
                    updatePoints = new List<Point>();
                    // The win test comes after drawing so the player is shown on the exit; raising
                    // level and breaking loads the next file.
                    if (eX == pX && eY == pY)
                    {
                        level++;
                        break;
                    }
                    ConsoleKeyInfo info = Console.ReadKey();
                    // The carried crate is whatever crate sits directly above the player; there is
                    // no separate carrying state, and the pY > 0 test keeps the lookup inside the
                    // array.
                    bool holding = pY > 0 && boxGrid[pX, pY - 1];
                    // A step right needs the target cell inside the grid and free, and while
                    // carrying also the cell above it free. The facing flag turns right even when
                    // the step is blocked.
                    if (info.Key == ConsoleKey.RightArrow)
                    {
                        bool free = true;
                        if (pX >= width - 1)
                        { 
                            free = false;
                        }
                        else if (grid[pX + 1, pY] || boxGrid[pX + 1, pY])
                        {
                            free = false;
                        }
                        else if (holding)
                        {
                            if (grid[pX + 1, pY - 1] || boxGrid[pX + 1, pY - 1])
                            {
                                free = false;
                            }
                        }
                        if (free)
                        {
                            if (holding)
                            {
                                // The carried crate moves with the player so it stays directly
                                // above them.
                                boxGrid[pX, pY - 1] = false;
                                boxGrid[pX + 1, pY - 1] = true;
                            }
                            pX++;
                        }
                        facingRight = true;
                    }
                    else if (info.Key == ConsoleKey.LeftArrow)
                    {
                        // Mirror of the right step: the left column, the cell to the left and,
                        // when carrying, the cell above it must all allow the move.
                        bool free = true;

                        if (pX <= 0)
                        {
                            free = false;
                        }
                        else if (grid[pX - 1, pY] || boxGrid[pX - 1, pY])
                        {
                            free = false;
                        }
                        else if (holding)
                        {
                            if (grid[pX - 1, pY - 1] || boxGrid[pX - 1, pY - 1])
                            {
                                free = false;
                            }
                        }
                        if (free)
                        {
                            if (holding)
                            {
                                boxGrid[pX, pY - 1] = false;
                                boxGrid[pX - 1, pY - 1] = true;
                            }
                            pX--;
                        }
                        facingRight = false;
                    }
                    else if (info.Key == ConsoleKey.UpArrow)
                    {
                        bool free = true;
                        // Climbing moves one column toward the facing side and one row up. For
                        // example a player at (3,5) facing right with a wall at (4,5) and an empty
                        // (4,4) ends at (4,4).
                        int offX = facingRight ? 1 : -1;
                        if (pX <= 0 && !facingRight || pX >= width - 1 && facingRight)
                        {
                            free = false;
                        }
                        else if (pY <= 0)
                        {
                            free = false;
                        }
                        else if (holding && pY <= 1)
                        {
                            free = false;
                        }
                        else if (!grid[pX + offX, pY] && !boxGrid[pX + offX, pY])
                        {
                            free = false;
                        }
                        else if (grid[pX + offX, pY - 1] || boxGrid[pX + offX, pY - 1])
                        {
                            free = false;
                        }
                        else if (holding)
                        {
                            if (grid[pX + offX, pY - 2] || boxGrid[pX + offX, pY - 2])
                            {
                                free = false;
                            }
                        }
                        if (free)
                        {
                            if (holding)
                            {
                                boxGrid[pX, pY - 1] = false;
                                boxGrid[pX + offX, pY - 2] = true;
                            }
                            pX += offX;
                            pY--;
                        }
                    }
                    else if (info.Key == ConsoleKey.DownArrow)
                    {
                        int offX = facingRight ? 1 : -1;
                        if (holding) //Check to see if holding a block
                        {
                            
                            // The front column must lie inside the grid before any front cell is
                            // indexed.
                            if ((pX > 0 || facingRight) && (pX < width - 1 || !facingRight))
                            {
                                // The crate can be put down only if the front cell at crate level
                                // is free, so it never passes through a wall or another crate.
                                if (!CheckPlace(grid, boxGrid, pX + offX, pY - 1))
                                {
                                    int blockX = pX + offX;
                                    int blockY = pY - 1;
                                    // A crate teleports once a drop, as the player does once a
                                    // turn, so stacked teleporters cannot send it round forever.
                                    bool teleported = false;
                                    //dropping crate
                                    while (blockY < height - 1 && !CheckPlace(grid, boxGrid, blockX, blockY + 1))
                                    {
                                        blockY++;
                                        //check for teleport block
                                        if(!teleported && teleGrid[blockX, blockY] != 0)
                                        {
                                            int teleNum = teleGrid[blockX, blockY];
                                            // Columns are scanned outer and rows inner, so the
                                            // first free matching pad in that order is the target.
                                            for (int x = 0; x < width; x++)
                                            {
                                                bool exitLoop = false;
                                                for (int y = 0; y < height; y++)
                                                {
                                                    if (teleGrid[x, y] == teleNum)
                                                    {
                                                        if (x != blockX || y != blockY)
                                                        {
                                                            // An occupied pad is skipped; if no other pad of
                                                            // that colour is free, the crate keeps falling from
                                                            // where it is.
                                                            if (!CheckPlace(grid, boxGrid, x, y))
                                                            {
                                                                blockX = x;
                                                                blockY = y;
                                                                teleported = true;
                                                                exitLoop = true;
                                                                break;
                                                            }
                                                        }
                                                    }
                                                }
                                                if (exitLoop)
                                                {
                                                    break; //we found a spot
                                                }
                                            }
                                        }
                                    }
                                    // The crate leaves the cell above the player. holding stays
                                    // true for the rest of the turn, so that emptied cell is
                                    // queued for redraw at the end.
                                    boxGrid[pX, pY - 1] = false;
                                    boxGrid[blockX, blockY] = true;
                                    // The landing cell is queued here because the end-of-turn
                                    // redraw covers only cells at and above the player.
                                    updatePoints.Add(new Point(blockX, blockY));
                                }
                            }
                        }
                        else if ((facingRight && pX < width - 1) || (!facingRight && pX > 0))
                        {
                            // Pick-up needs a crate in front, a free cell above the player to hold
                            // it, and a free cell above that crate, so a crate under another crate
                            // or a wall cannot be lifted.
                            if (boxGrid[pX + offX, pY] && !CheckPlace(grid, boxGrid, pX, pY - 1) && !CheckPlace(grid, boxGrid, pX + offX, pY - 1))
                            {
                                boxGrid[pX + offX, pY] = false;
                                boxGrid[pX, pY - 1] = true;
                                // Setting holding makes gravity carry the new crate and makes the
                                // end-of-turn redraw include the cell above the player.
                                holding = true;
                                updatePoints.Add(new Point(pX + offX, pY));
                            }
                        }
                    }

                    // Confirming breaks without changing level, so the same file is reloaded and
                    // every crate returns to its start.
                    if(info.Key == ConsoleKey.R)
                    {
                        Console.WriteLine("\nAre you sure you want to restart?");
                        Console.WriteLine("(y) = Yes (n) = No");
                        if(Console.ReadKey().Key == ConsoleKey.Y)
                        {
                            break;
                        }
                    }
                    // The first level's password is printed as a hint. A typed text equal to an
                    // entry sets level to its index and reloads; no match returns to play
                    // unchanged.
                    if(info.Key == ConsoleKey.P)
                    {
                        Console.WriteLine("\n(Level 1:{0})", Passwords[1]);
                        Console.Write("Please enter a password:");
                        string pass = Console.ReadLine();
                        bool worked = false;
                        for(int i = 1; i < Passwords.Length; i++)
                        {
                            if(Passwords[i] == pass)
                            {
                                level = i;
                                worked = true;
                                break;
                            }
                        }
                        if (worked)
                        {
                            break;
                        }
                    }
                    // The help screen clears the console, so every cell is queued to redraw the
                    // whole level.
                    if(info.Key == ConsoleKey.H || info.Key == ConsoleKey.Escape)
                    {
                        Console.Clear();
                        Console.WriteLine("##### Help menu for Block Dude DOS: #####\n\nLeft/Right Arrow = Walk left/right \nUp Arrow = Climb block in front of you \nDown Arrow = Place or pick up crate in front of you\n\nH/Esc = Open help menu \nP = Open password dialog \nR = Restart level \n");
                        Console.WriteLine("\nPress enter to return to game...");
                        Console.ReadLine();
                        Console.Clear();
                        for (int x = 0; x < width; x++)
                        {
                            for (int y = 0; y < height; y++)
                            {
                                updatePoints.Add(new Point(x, y));
                            }
                        }
                    }
                    
                    // Gravity after every key: the player falls until the cell below is solid or
                    // the bottom row is reached, and a carried crate moves down one row with each
                    // step.
                    while (pY < height - 1 && !CheckPlace(grid, boxGrid, pX, pY + 1)) //Nothing below you?
                    {
                        if (holding)
                        {
                            boxGrid[pX, pY - 1] = false;
                            boxGrid[pX, pY] = true;
                        }
                        pY++;
                    }
                    // Teleporting happens only when the position changed this turn. Because oldX
                    // and oldY are then set to the arrival pad, standing on a pad and pressing a
                    // blocked key never sends the player back.
                    if (teleGrid[pX, pY] != 0)
                    {
                        if (pX != oldX || pY != oldY)
                        {
                            // The target is found the same way as for crates: the first free
                            // same-colour cell by column, then by row, excluding the current one.
                            // A carried crate needs the cell above that one free as well.
                            int teleNum = teleGrid[pX, pY];
                            for (int x = 0; x < width; x++)
                            {
                                bool exitLoop = false;
                                for (int y = 0; y < height; y++)
                                {
                                    if (teleGrid[x, y] == teleNum)
                                    {
                                        if (x != pX || y != pY)
                                        {
                                            // y - 1 is checked only when carrying; CheckPlace
                                            // treats row -1 as blocked, so a pad in the top row
                                            // cannot receive a carrying player.
                                            if (!CheckPlace(grid, boxGrid, x, y) && !(holding && CheckPlace(grid, boxGrid, x, y - 1)))
                                            {
                                                // A carried crate goes along, to the cell above the
                                                // player's new place.
                                                if (holding)
                                                {
                                                    boxGrid[pX, pY - 1] = false;
                                                    boxGrid[x, y - 1] = true;
                                                }
                                                pX = x;
                                                pY = y;
                                                // The player falls again from the arrival pad; no
                                                // further teleport is tested this turn.
                                                while (pY < height - 1 && !CheckPlace(grid, boxGrid, pX, pY + 1)) //Drop down
                                                {
                                                    if (holding)
                                                    {
                                                        boxGrid[pX, pY - 1] = false;
                                                        boxGrid[pX, pY] = true;
                                                    }
                                                    pY++;
                                                }
                                                exitLoop = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                                if (exitLoop)
                                {
                                    break; //we found a spot
                                }
                            }
                        }
                    }
                    // Both the vacated and the new cell are queued; when the player did not move
                    // they are the same cell.
                    updatePoints.Add(new Point(oldX, oldY));
                    updatePoints.Add(new Point(pX, pY));
                    // While carrying, the crate cells above the old and new positions are queued
                    // as well.
                    if (holding)
                    {
                        updatePoints.Add(new Point(oldX, oldY - 1));
                        updatePoints.Add(new Point(pX, pY - 1));
                    }
                    // The position is remembered for erasing and for the teleporter test on the
                    // next turn.
                    oldX = pX;
                    oldY = pY;
                }
            }
            // Reached when the next numbered level file is missing, including after a password
            // that selects a level beyond the files.
            Console.WriteLine("There are no more levels");
            Console.WriteLine("\n\n\nPress enter to exit...");
            Console.ReadLine();
        }

        /// <summary>
        /// Returns true when the cell is blocked by a wall or crate or lies outside the grid, so
        /// callers can probe edge cells without bounds checks; for example (0, -1) always returns
        /// true. Both arrays are assumed to share grid's dimensions.
        /// </summary>
        private static bool CheckPlace(bool[,] grid, bool[,] boxGrid, int x, int y)
        {
            if(x < 0 || y < 0 || x > grid.GetLength(0) - 1 || y > grid.GetLength(1) - 1)
            {
                return true;
            }
            return grid[x, y] || boxGrid[x, y];
        }

        //[0] = width, [1] = height
        //next is level block desgin
        //1 = wall
        //2 = Box
        //3 = player facing right
        //4 = player facing left
        //5 = exit
        //6-9 = teleporters
        private static bool LoadFile(string filename, out int width, out int height, out bool[,] grid, out bool[,] boxGrid, out int[,] teleGrid, out int playerX, out int playerY, out bool facingRight, out int exitX, out int exitY)
        {
            // A missing file yields a 10 by 10 level with walls on the border, the player at (1,8)
            // and the exit at (8,8), and returns false; Main checks that the file exists before
            // calling.
            if (!File.Exists(filename))
            {
                width = 10;
                height = 10;
                grid = new bool[width, height];
                boxGrid = new bool[width, height];
                teleGrid = new int[width, height];
                playerX = 1;
                playerY = 8;
                facingRight = true;
                exitX = 8;
                exitY = 8;
                for (int x = 0; x < width; x++)
                {
                    for (int y = 0; y < height; y++)
                    {
                        // Only cells on the outer border become walls, leaving an empty 8 by 8
                        // interior.
                        if(x == 0 || y == 0 || x == width - 1 || y == height - 1)
                        {
                            grid[x, y] = true;
                        }
                        else
                        {
                            grid[x, y] = false;
                        }
                        boxGrid[x, y] = false;
                        teleGrid[x, y] = 0;
                    }
                }
                return false;
            }
            using (StreamReader file = new StreamReader(filename))
            {
                string line = file.ReadLine();
                // The first line holds the width and height separated by a comma, for example
                // "12,8" for twelve columns and eight rows.
                width = int.Parse(line.Split(',')[0]);
                height = int.Parse(line.Split(',')[1]);
                line = file.ReadLine();
                grid = new bool[width, height];
                boxGrid = new bool[width, height];
                teleGrid = new int[width, height];
                // These defaults stand when the file has no player or exit digit.
                playerX = 1;
                playerY = 1;
                facingRight = true;
                exitX = width - 2;
                exitY = height - 2;
                // Rows are read top to bottom, one text line per row; each line needs at least
                // width characters, and characters past width are ignored.
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        // Each cell holds one digit, so a cell is at most one of wall, crate,
                        // teleporter, player start or exit, and the player and exit cells are
                        // empty ground.
                        char value = line[x];
                        if(value == '1')
                        {
                            grid[x, y] = true;
                        }
                        else
                        {
                            grid[x, y] = false;
                        }

                        if(value == '2')
                        {
                            boxGrid[x, y] = true;
                        }
                        else
                        {
                            boxGrid[x, y] = false;
                        }

                        // Digits '6' to '9' become codes 1 to 4; 0 means no teleporter, matching
                        // the minus-one index into TeleColors.
                        if(value == '6')
                        {
                            teleGrid[x, y] = 1;
                        }
                        else if(value == '7')
                        {
                            teleGrid[x, y] = 2;
                        }
                        else if(value == '8')
                        {
                            teleGrid[x, y] = 3;
                        }
                        else if(value == '9')
                        {
                            teleGrid[x, y] = 4;
                        }
                        else
                        {
                            teleGrid[x, y] = 0;
                        }

                        // If several player or exit digits appear, the last one in reading order
                        // wins.
                        if(value == '3')
                        {
                            playerX = x;
                            playerY = y;
                            facingRight = true;
                        }
                        else if(value == '4')
                        {
                            playerX = x;
                            playerY = y;
                            facingRight = false;
                        }
                        else if(value == '5')
                        {
                            exitX = x;
                            exitY = y;
                        }
                    }
                    line = file.ReadLine();
                }
            }
            // True signals that the level came from the file rather than the built-in fallback.
            return true;
        }
    }
}

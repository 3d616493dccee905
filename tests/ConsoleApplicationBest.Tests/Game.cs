using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace ConsoleApplicationBest.Tests
{
    // Plays the built game in a detached 80x24 tmux pane, as a user does, and reads its screen.
    class Game : IDisposable
    {
        private readonly string socket = "cab-" + Guid.NewGuid().ToString("N");
        private readonly string socketPath;
        private string tempFolder;
        private int exitCode;

        // Starts the game with folder as its working folder, so it reads folder/Levels.
        public Game(string folder)
        {
            string dll = Path.Combine(AppContext.BaseDirectory, "ConsoleApplicationBest.dll");
            Tmux("new-session", "-d", "-x", "80", "-y", "24", "-c", folder, "dotnet '" + dll + "'");
            // tmux leaves its socket file behind when the server ends, so Dispose deletes it.
            socketPath = Tmux("display-message", "-p", "#{socket_path}").Trim();
        }

        // Starts the game in a new temp folder holding the given levels as Levels/Level1.txt, Level2.txt, ...
        public static Game WithLevels(params string[] levels)
        {
            string folder = Directory.CreateTempSubdirectory().FullName;
            Directory.CreateDirectory(Path.Combine(folder, "Levels"));
            for (int i = 0; i < levels.Length; i++)
            {
                File.WriteAllText(Path.Combine(folder, "Levels", "Level" + (i + 1) + ".txt"), levels[i]);
            }
            Game game = new Game(folder);
            game.tempFolder = folder;
            return game;
        }

        // Passes the intro with Enter and waits for level 1.
        public void Begin()
        {
            Expect("Press enter to begin...");
            Send("Enter");
            Expect("Level 1   Pass:CpxY");
        }

        // Types tmux key names, such as Enter, Escape or a letter.
        public void Send(params string[] keys)
        {
            string[] args = new string[keys.Length + 1];
            args[0] = "send-keys";
            keys.CopyTo(args, 1);
            Tmux(args);
        }

        // Types moves, one letter each: R, L, U and D are the arrow keys, and any other letter is that key.
        public void Play(string moves)
        {
            string[] keys = new string[moves.Length];
            for (int i = 0; i < moves.Length; i++)
            {
                char move = moves[i];
                keys[i] = move == 'R' ? "Right" : move == 'L' ? "Left" : move == 'U' ? "Up" : move == 'D' ? "Down" : move.ToString();
            }
            Send(keys);
        }

        public string Screen()
        {
            return Tmux("capture-pane", "-p");
        }

        // Waits until the screen shows text.
        public void Expect(string text)
        {
            Until(() => Screen().Contains(text), text);
        }

        // Waits until the screen shows these whole lines, one under the other, as the map rows are drawn.
        public void ExpectRows(params string[] rows)
        {
            Expect("\n" + string.Join("\n", rows) + "\n");
        }

        // Waits until the program has ended and its pane has closed.
        public void ExpectEnd()
        {
            Until(() =>
            {
                Tmux("has-session");
                return exitCode != 0;
            }, "the program to end");
        }

        public void Dispose()
        {
            Tmux("kill-server");
            File.Delete(socketPath);
            if (tempFolder != null)
            {
                Directory.Delete(tempFolder, true);
            }
        }

        // Polls, and fails with the screen shown if done is not true within the timeout.
        private void Until(Func<bool> done, string what)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!done())
            {
                if (watch.Elapsed > TimeSpan.FromSeconds(20))
                {
                    Assert.Fail("Waited for:\n" + what + "\nScreen:\n" + Screen());
                }
                Thread.Sleep(50);
            }
        }

        private string Tmux(params string[] args)
        {
            ProcessStartInfo info = new ProcessStartInfo("tmux");
            info.ArgumentList.Add("-L");
            info.ArgumentList.Add(socket);
            foreach (string arg in args)
            {
                info.ArgumentList.Add(arg);
            }
            // The game leaves no diagnostic pipes in the temp folder when killed.
            info.Environment["DOTNET_EnableDiagnostics"] = "0";
            info.RedirectStandardOutput = true;
            info.RedirectStandardError = true;
            using (Process process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.StandardError.ReadToEnd();
                process.WaitForExit();
                exitCode = process.ExitCode;
                return output;
            }
        }
    }
}

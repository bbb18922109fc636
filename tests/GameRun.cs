using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json.Linq;

namespace Tests
{
    /// <summary>
    /// Runs the host as the README starts it, in a process of its own with a fresh data folder, and
    /// reads what the run saved (PlayerPrefs, the player's database).
    /// </summary>
    public sealed class GameRun : IDisposable
    {
        public readonly string DataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        public string Output = "";
        /// <summary>GAME_SEED for the runs that follow; the host's default when null.</summary>
        public string Seed;

        public GameRun()
        {
            Directory.CreateDirectory(DataDir);
        }

        /// <summary>The host as the README starts it, on this run's data folder, its input and output redirected.</summary>
        private Process StartHost(string hostMap)
        {
            var info = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Host.dll") + "\"")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            };
            info.Environment["GAME_DATA_DIR"] = DataDir;
            if (hostMap != null) info.Environment["GAME_HOST_MAP"] = hostMap;
            if (Seed != null) info.Environment["GAME_SEED"] = Seed;
            return Process.Start(info);
        }

        /// <summary>Starts the game, types the commands and returns what it printed.</summary>
        public string Play(string commands, string hostMap = null)
        {
            using (Process p = StartHost(hostMap))
            {
                var stderr = p.StandardError.ReadToEndAsync();
                p.StandardInput.Write(commands.Replace("; ", "\n") + "\nquit\n");
                p.StandardInput.Close();
                string stdout = p.StandardOutput.ReadToEnd();
                if (!p.WaitForExit(120000)) p.Kill();
                Output = stdout + stderr.Result;
            }
            return Output;
        }

        private Process session;
        private readonly BlockingCollection<string> lines = new BlockingCollection<string>();

        /// <summary>
        /// Types commands into a game that stays open between calls (started on the first call) and
        /// returns what they printed, so a test can read the screen before its next click.
        /// </summary>
        public string Send(string commands)
        {
            if (session == null)
            {
                session = StartHost(null);
                session.OutputDataReceived += (o, e) => { if (e.Data != null) lines.Add(e.Data); };
                session.ErrorDataReceived += (o, e) => { if (e.Data != null) lines.Add(e.Data); };
                session.BeginOutputReadLine();
                session.BeginErrorReadLine();
            }
            const string sync = "show #sync#";
            session.StandardInput.Write(commands.Replace("; ", "\n") + "\n" + sync + "\n");
            session.StandardInput.Flush();
            var said = new System.Text.StringBuilder();
            string line;
            while (lines.TryTake(out line, 60000) && line != "Host: no active object at #sync#")
                if (line != "> " + sync) said.AppendLine(line);
            Output += said.ToString();
            return said.ToString();
        }

        /// <summary>Ends the open game (see Send) as a player quits, so that what it saved can be read.</summary>
        public void Quit()
        {
            if (session == null) return;
            session.StandardInput.WriteLine("quit");
            session.StandardInput.Close();
            if (!session.WaitForExit(60000)) session.Kill();
            session.Dispose();
            session = null;
        }

        public JObject Prefs
        {
            get
            {
                string file = Path.Combine(DataDir, "playerprefs.json");
                return File.Exists(file) ? JObject.Parse(File.ReadAllText(file)) : new JObject();
            }
        }

        public void SetPref(string key, int value)
        {
            JObject prefs = Prefs;
            prefs[key] = value;
            File.WriteAllText(Path.Combine(DataDir, "playerprefs.json"), prefs.ToString());
        }

        /// <summary>Runs a statement on a database file in the data folder ($0, $1... bind the values) and gives the first column of its first row.</summary>
        public object Scalar(string dbFile, string sql, params object[] values)
        {
            using (var c = new SqliteConnection("Data Source=" + Path.Combine(DataDir, dbFile) + ";Pooling=False"))
            {
                c.Open();
                using (var cmd = c.CreateCommand())
                {
                    cmd.CommandText = sql;
                    for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("$" + i, values[i]);
                    return cmd.ExecuteScalar();
                }
            }
        }

        /// <summary>Seconds since 1970, as the game stamps its times.</summary>
        public static long Now { get { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); } }

        public void Dispose()
        {
            Quit();
            try { Directory.Delete(DataDir, true); } catch (IOException) { }
        }
    }
}

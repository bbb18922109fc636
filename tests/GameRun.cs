using System;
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

        public GameRun()
        {
            Directory.CreateDirectory(DataDir);
        }

        /// <summary>Starts the game, types the commands and returns what it printed.</summary>
        public string Play(string commands, string hostMap = null)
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
            using (Process p = Process.Start(info))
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

        /// <summary>The first column of the first row of a query on a database file in the data folder; $0, $1... bind the values.</summary>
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

        /// <summary>Runs one statement, with its values as parameters ($0, $1, ...), on a database file in the data folder.</summary>
        public void Exec(string dbFile, string sql, params object[] values)
        {
            using (var c = new SqliteConnection("Data Source=" + Path.Combine(DataDir, dbFile) + ";Pooling=False"))
            {
                c.Open();
                using (var cmd = c.CreateCommand())
                {
                    cmd.CommandText = sql;
                    for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("$" + i, values[i]);
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>Seconds since 1970, as the game stamps its times.</summary>
        public static long Now { get { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); } }

        public void Dispose()
        {
            try { Directory.Delete(DataDir, true); } catch (IOException) { }
        }
    }
}

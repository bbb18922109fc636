// Stands in for the Firebase Realtime Database: one JSON tree kept in memory for the run.
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Firebase.Database
{
    public sealed class FirebaseDatabase
    {
        private static FirebaseDatabase defaultInstance;
        internal static readonly object Gate = new object();
        internal static JObject Root = new JObject();

        public static FirebaseDatabase DefaultInstance
        {
            get
            {
                if (defaultInstance == null)
                {
                    defaultInstance = new FirebaseDatabase();
                }
                return defaultInstance;
            }
        }

        public DatabaseReference RootReference
        {
            get { return new DatabaseReference(string.Empty); }
        }
    }

    public sealed class DatabaseReference
    {
        private readonly string path;

        internal DatabaseReference(string path)
        {
            this.path = path.Trim('/');
        }

        /// <summary>
        /// At the root this gives an empty string. The real DatabaseReference.Key gives null there.
        /// </summary>
        public string Key
        {
            get
            {
                int slash = path.LastIndexOf('/');
                return slash < 0 ? path : path.Substring(slash + 1);
            }
        }

        /// <summary>
        /// No key is checked for the characters Firebase forbids in paths (. # $ [ ]). The real
        /// Child rejects such a path with an exception.
        /// </summary>
        public DatabaseReference Child(string pathString)
        {
            return new DatabaseReference(path.Length == 0 ? pathString : path + "/" + pathString.Trim('/'));
        }

        public Task SetRawJsonValueAsync(string json)
        {
            lock (FirebaseDatabase.Gate)
            {
                JToken value = json == null ? null : JToken.Parse(json);
                if (path.Length == 0)
                {
                    FirebaseDatabase.Root = value as JObject ?? new JObject();
                    return Task.CompletedTask;
                }
                string[] parts = path.Split('/');
                JObject node = FirebaseDatabase.Root;
                for (int i = 0; i < parts.Length - 1; i++)
                {
                    JObject next = node[parts[i]] as JObject;
                    if (next == null)
                    {
                        next = new JObject();
                        node[parts[i]] = next;
                    }
                    node = next;
                }
                if (value == null || value.Type == JTokenType.Null)
                {
                    // Parents made or emptied on the way to a removal stay in the tree as empty
                    // objects. The real database keeps no empty nodes.
                    node.Remove(parts[parts.Length - 1]);
                }
                else
                {
                    node[parts[parts.Length - 1]] = value;
                }
            }
            return Task.CompletedTask;
        }

        public Task<DataSnapshot> GetValueAsync()
        {
            lock (FirebaseDatabase.Gate)
            {
                JToken node = FirebaseDatabase.Root;
                if (path.Length > 0)
                {
                    foreach (string part in path.Split('/'))
                    {
                        node = node is JObject ? node[part] : null;
                        if (node == null)
                        {
                            break;
                        }
                    }
                }
                return Task.FromResult(new DataSnapshot(Key, node == null ? null : node.DeepClone()));
            }
        }
    }

    public sealed class DataSnapshot
    {
        private readonly JToken value;

        internal DataSnapshot(string key, JToken value)
        {
            Key = key;
            this.value = value;
        }

        public string Key { get; private set; }

        public bool Exists
        {
            get { return value != null && value.Type != JTokenType.Null; }
        }

        public string GetRawJsonValue()
        {
            return Exists ? value.ToString(Newtonsoft.Json.Formatting.None) : null;
        }
    }
}

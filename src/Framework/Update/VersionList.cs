using System;
using UnityEngine;

namespace Framework.Update
{
    /// <summary>
    /// The list of data files that ship in StreamingAssets and are copied to the persistent data
    /// folder (Resources/VersionList/Version). A build without one copies nothing.
    /// </summary>
    public class VersionList : ScriptableObject
    {
        public string CurrentVersion;
        /// <summary>
        /// Files checked by MD5 on each start of the same version.
        /// </summary>
        public VersionFile[] FilesNeedCheck = new VersionFile[0];
        /// <summary>
        /// Files copied when the version changes.
        /// </summary>
        public VersionFile[] Files = new VersionFile[0];
    }

    [Serializable]
    public class VersionFile
    {
        public string AssetFileName;
        public string LoaclFileName;
        public string Md5;
        public bool IsNeedCheck;
    }
}

/*
 * Reads a named file from the JsonData folder under Application.dataPath and parses it with
 * MiniJSON into a string-keyed dictionary.
 */
using System.Collections.Generic;
using Fabric.Internal.ThirdParty.MiniJSON;
using UnityEngine;

namespace Assets.PeltaLor.utils {
    public class JsonUtil {
        public static Dictionary<string,object> ReadLocalJson(string name){
            string config = System.IO.File.ReadAllText(Application.dataPath + "/JsonData/"+name);
            return (Dictionary<string,object>)Json.Deserialize(config);
        }
    }
}

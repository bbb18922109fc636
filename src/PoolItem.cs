using UnityEngine;

/// <summary>
/// Marks an object made by GameObjectPools: the art kind and the resource path it came from,
/// which together give the queue it goes back to.
/// </summary>
public class PoolItem : MonoBehaviour
{
    public ObjectType Type;
    public string Path;
}

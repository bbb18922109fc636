/// <summary>
/// Kinds of pooled card art: the prop overlays, and one card-front style per member. The name is
/// joined onto the prefab path (Prefab/Card/Card_Front_2), so it must match the folder names.
/// </summary>
public enum ObjectType
{
    Card_Props,
    Card_Front_1,
    Card_Front_2,
    Card_Front_3,
    Card_Front_4,
    Card_Front_7,
    Card_Front_8,
}

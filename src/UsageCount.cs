/// <summary>
/// How often a loaded resource is used: repeatedly keeps it cached in ResourcesPools.
/// </summary>
public enum UsageCount
{
    repeatedly,
}

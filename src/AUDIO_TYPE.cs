/// <summary>
/// Defines two audio categories, MUSIC and SFX, valued 0 and 1 by declaration order.
/// </summary>
public enum AUDIO_TYPE
{
    MUSIC,
    SFX,
}

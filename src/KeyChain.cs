/// <summary>
/// Holds no state or behaviour; only a parameterless constructor is declared.
/// </summary>
public class KeyChain {
	public KeyChain () {}
}

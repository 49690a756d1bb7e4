/// <summary>
/// Holds one credited name, read from an entry element's name attribute.
/// </summary>
public class CreditsEntry {
	
	public string name;
}

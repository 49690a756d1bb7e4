/*
 * Groups a credits heading with its credited names, in file order.
 */
using System.Collections.Generic;

public class CreditsTitle  {
	public string name;
	public List<CreditsEntry> creditsEntries = new List<CreditsEntry>();
}

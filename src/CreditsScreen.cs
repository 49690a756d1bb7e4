/*
 * Builds a credits roll from an XML text asset and scrolls it in an endless loop. Start parses
 * each title element and its entry descendants into CreditsTitle objects, then creates one text
 * object per title and per entry under the scroller, stacked downward. Each frame the scroller
 * rises by real elapsed time. Once the last created entry passes a fixed world height, the
 * scroller jumps back below the view. Enabling the screen resets both the scroller position and
 * the clock.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Text;

public class CreditsScreen : MonoBehaviour {
	
	private const float TitleSpacing = 2.5f;
	private const float EntrySpacing = 1f;
	/// <summary>
	/// Units per real second that the scroller rises.
	/// </summary>
	private const float ScrollSpeed = 2f;
	
	private const float ScrollStartY = -10f;
	private const float LastCreditRestartY = 11f;

	public TextAsset creditsInfoXml;
	
	public GameObject titleGameObject;
	public GameObject entryGameObject;
	public GameObject scroller;
	public GameObject lastCredit;
	
	List<CreditsTitle> creditsTitles = new List<CreditsTitle>();
	
	// Real time, as the menus freeze the game's time.
	private float lastRealTime;
	
	// Use this for initialization
	void Start () {
		GetCreditsInfoFromXml ();
		ConstructCredits ();
	}
	
	void OnEnable()
	{
		// start position is below the view because it's quicker than instantiating it wherever it starts.
		scroller.transform.localPosition = new Vector3(scroller.transform.localPosition.x,ScrollStartY, scroller.transform.localPosition.z);
		// Resetting the clock here keeps the time spent disabled from being applied as one large
		// jump on the next Update.
		lastRealTime = Time.realtimeSinceStartup;
	}
	
	// Update is called once per frame
	void Update () {
		float realDeltaTime = Time.realtimeSinceStartup - lastRealTime;
		lastRealTime = Time.realtimeSinceStartup;
		scroller.transform.Translate(new Vector3(0f,ScrollSpeed * realDeltaTime,0f));
		// This tests the last entry's world height, so the whole roll has passed before it
		// restarts. With no entries, lastCredit stays whatever object was assigned in the
		// inspector.
		if(lastCredit.transform.position.y > LastCreditRestartY)
		{
			scroller.transform.localPosition = new Vector3(scroller.transform.localPosition.x,ScrollStartY, scroller.transform.localPosition.z);
		}
	}
	
	void GetCreditsInfoFromXml()
	{
		byte[] bytes = creditsInfoXml.bytes;
		string xmlString = Encoding.UTF8.GetString(bytes);
		XmlReader xmlReader = XmlReader.Create(new StringReader(xmlString));
		while (xmlReader.Read()) {
            if ((xmlReader.NodeType == XmlNodeType.Element) && (xmlReader.LocalName == "title")) {
				CreditsTitle title = new CreditsTitle();
				// A title without a value attribute gets a null name.
				string titleName= xmlReader.GetAttribute("value");
				title.name = titleName;
				Debug.Log(title.name);
				// ReadToDescendant moves to the title's first entry, then ReadToNextSibling walks
				// the later entries at that level. A title with no entries is still added, with an
				// empty list.
				if(xmlReader.ReadToDescendant("entry"))
				{
					do {
						CreditsEntry entry = new CreditsEntry();
						entry.name = xmlReader.GetAttribute("name");
						Debug.Log(entry.name);
						title.creditsEntries.Add(entry);
					} while(xmlReader.ReadToNextSibling("entry"));
					
				}
				
				creditsTitles.Add(title);
            }
        }
	}
	
	void ConstructCredits()
	{
		// yPosition grows downward from the scroller's origin. Example: a title with two entries
		// followed by a second title gives heights 0, -1, -2 and -4.5, since each entry adds 1 and
		// each title's block ends with 2.5 more.
		float yPosition = 0;
		int numTitles = creditsTitles.Count;
		
		for(int k =0; k < numTitles; k ++)
		{
			CreditsTitle title = creditsTitles[k];

			GameObject titleObj = (GameObject)Instantiate(titleGameObject);
			titleObj.transform.parent = scroller.transform;
			titleObj.transform.localPosition = new Vector3(0, -yPosition, 0); 
			SpriteText titleText = titleObj.GetComponent<SpriteText>();
			titleText.Text = title.name;
			
			int numCreditsEntries = title.creditsEntries.Count;
			for(int j =0; j < numCreditsEntries; j ++)
			{
				yPosition += EntrySpacing;
				CreditsEntry entry = title.creditsEntries[j];
										
				GameObject creditsEntryObj = (GameObject)Instantiate(entryGameObject);
				creditsEntryObj.transform.parent = scroller.transform;
				creditsEntryObj.transform.localPosition = new Vector3(0, -yPosition, 0); 
				SpriteText sprite = creditsEntryObj.GetComponent<SpriteText>();
				sprite.Text = entry.name;
				// This ends as the last entry of the last title, which Update watches to restart
				// the loop.
				lastCredit = creditsEntryObj;
				
			}
			yPosition += TitleSpacing;
		}
	}
	
	private void OnCreditsScreenClicked()
	{
		FacebookManager.Instance.HideCreditsScreen();
	}
}

/*
 * Shows how many reward actions remain open: one for each of the two Facebook likes not yet set
 * and one when rewards are available. When the count is 0, the counter moves itself to z 1000.
 */
using UnityEngine;

public class MoreCoinsCounter : MonoBehaviour {
	
	public SpriteText countText;
	
	public bool updateOnFirstRun;
	
	/// <summary>
	/// Starts at -1 so the first comparison fails for any real coin count; the coin and premium
	/// values only trigger a recount and do not enter the count.
	/// </summary>
	private long lastCoinCheckValue = -1;
	
	private long lastPremiumCheckValue = -1;
	
	private bool lastRewardsCheckValue;
	
	private bool firstRun = true;
	
	void OnEnable() {
		if(!firstRun  || updateOnFirstRun) {
			updateCounter();	
		}
		
		if(firstRun) {
			firstRun = false;
		}
	}
	
	public void updateCounter() {
		
		// Only continue if something has changed
		if (lastCoinCheckValue == GameState.Instance.Coins &&
			lastPremiumCheckValue == GameState.Instance.GrubCount &&
			lastRewardsCheckValue == VungleManager.instance.hasAvailableRewards())
		{
			return;
		};
		
		// Record the new values
		lastCoinCheckValue = GameState.Instance.Coins;
		lastPremiumCheckValue = GameState.Instance.GrubCount;
		lastRewardsCheckValue = VungleManager.instance.hasAvailableRewards();
		
		int count = 0;
		
		if(!GameState.Instance.IsLikedOnFacebook) 
		{
			count++;	
		}
		
		if(!GameState.Instance.LikedF84GamesOnFacebook) 
		{
			count++;	
		}
		
		if (VungleManager.instance.hasAvailableRewards())
		{
			count++;
		}
		
		countText.Text = count.ToString();
		
		Vector3 pos = transform.localPosition;
		pos.z = (count==0) ? 1000 : -0.5f;
		this.transform.localPosition = pos;
		
	}
}

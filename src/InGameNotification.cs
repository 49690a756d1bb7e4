/*
 * Shows a single popup whose header and body come from localization keys chosen by the
 * notification type. The popup moves itself into view when shown and parks itself far off-screen
 * when dismissed. Setting Type does all the text and button-layout work, so ShowNotification only
 * assigns it, pauses time for the controller-disconnect case and raises the shared showing flag.
 * The buttons, the Escape key, a new game and the tweet button all close the popup through
 * DismissNotification, which clears the flag and signals the popup queue. Language changes re-run
 * the Type setter to refresh the text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


/// <summary>
/// Start detaches the popup to the scene root, so after that the local position set in
/// ShowNotification and the world position set in DismissNotification refer to the same space.
/// </summary>
public class InGameNotification : MonoBehaviour {
	
	public SpriteText headerText;
	
	public SpriteText bodyText;
	
	public Transform normalButtonSet;
	
	public Transform twitterButtonSet;

	/// <summary>
	/// Backing value for Type; it is re-assigned to itself when the language changes, which
	/// rebuilds the strings.
	/// </summary>
	private GameState.GameNotification _Type;
	
	/// <summary>
	/// Static, so every instance shares this flag and other code can read it through showing
	/// without holding a reference to the popup.
	/// </summary>
	private static bool _showing = false;
	
	public GameplayPanel GameplayPanel;

	/// <summary>
	/// Time scale saved when a controller-disconnect notice pauses the game; DismissNotification
	/// checks it to decide whether to resume.
	/// </summary>
	private float prevTimeScale;
	
	#region Properties
	
		public static bool showing { get { return _showing; } }
	
		/// <summary>
		/// Assigning a type sets both text fields from that type's keys, swaps the button sets and
		/// re-localizes the children. A type with no case, such as None, leaves the previous text
		/// in place but still updates the buttons.
		/// </summary>
		public GameState.GameNotification Type {
			get {
				return _Type;
			}
			set {
				_Type = value;
			
				switch(_Type) 
				{
				case GameState.GameNotification.CharacterNote:
						
					headerText.Text = Localization.instance.Get("Notification.CharacterNote.Title");
						
					bodyText.Text = Localization.instance.Get("Notification.CharacterNote.Description");
					
					break;

				case GameState.GameNotification.FacebookNote:
					headerText.Text = Localization.instance.Get("Notification.FacebookNote.Title");
					bodyText.Text = Localization.instance.Get("Notification.FacebookNote.Description");
					break;
					
				case GameState.GameNotification.GearNote:
					headerText.Text = Localization.instance.Get("Notification.GearNote.Title");
					
					bodyText.Text = Localization.instance.Get("Notification.GearNote.Description");
					
					break;

				case GameState.GameNotification.SherpaNote:
					headerText.Text = Localization.instance.Get("Notiification.Gear.SherpaNote.Title"); 

					bodyText.Text = Localization.instance.Get("Notiification.Gear.SherpaNote.Description"); 
				    break;
					
				case GameState.GameNotification.SupplyDropNote:
					headerText.Text = Localization.instance.Get("Notification.SupplyDropNote.Title");
					
					bodyText.Text = Localization.instance.Get("Notification.SupplyDropNote.Description");
					
					break;
					
				case GameState.GameNotification.TwitterNote:
					
					headerText.Text = Localization.instance.Get("Notification.TwitterNote.Title");
					
					bodyText.Text = Localization.instance.Get("Notification.TwitterNote.Description");
					
					break;
					
				case GameState.GameNotification.UpdateNote:
					
					headerText.Text = Localization.instance.Get("Notification.UpdateNote.Title");
				
					// Starts with the iOS wording. NOOK is checked before AMAZON, and the Android
					// key applies only when neither flag is set.
					string description = "Notification.UpdateNote.Description.IOS";
				
					if(GameState.NOOK) 
					{
						description = "Notification.UpdateNote.Description.Nook";
					} 
					else if(GameState.AMAZON) 
					{
						description = "Notification.UpdateNote.Description.Amazon";
					}
					else if(Application.platform == RuntimePlatform.Android) 
					{
						description = "Notification.UpdateNote.Description.Google";
					}
				
					bodyText.Text = Localization.instance.Get(description);
					
					break;		

				case GameState.GameNotification.IAPErrorNote:
					
					headerText.Text = Localization.instance.Get("Notification.IAPErrorNote.Title");
				
					bodyText.Text = Localization.instance.Get("Notification.IAPErrorNote.Description");
				
					break;

				case GameState.GameNotification.IAPPurchaseSuccessNote:
					
					headerText.Text = Localization.instance.Get("Notification.IAPPurchaseSuccessNote.Title");
					
					bodyText.Text = Localization.instance.Get("Notification.IAPPurchaseSuccessNote.Description");
					
					break;

				case GameState.GameNotification.IAPPurchaseFailNote:
					
					headerText.Text = Localization.instance.Get("Notification.IAPPurchaseFailNote.Title");
					
					bodyText.Text = Localization.instance.Get("Notification.IAPPurchaseFailNote.Description");
					
					break;
					
				case GameState.GameNotification.MaxVideosWatchedNote:
					
					headerText.Text = Localization.instance.Get("Notification.MaxVideosWatchedNote.Title");
					
					bodyText.Text = Localization.instance.Get("Notification.MaxVideosWatchedNote.Description");
					
					break;
					
				case GameState.GameNotification.VideoUnavailableNote:
					
					headerText.Text = Localization.instance.Get("Notification.VideoUnavailableNote.Title");
					
					bodyText.Text = Localization.instance.Get("Notification.VideoUnavailableNote.Description");
					
					break;

				case GameState.GameNotification.MogaControllerDisconnected:
					
					headerText.Text = Localization.instance.Get("Notification.MogaDisconnected.Title");
					
					bodyText.Text = Localization.instance.Get("Notification.MogaDisconnected.Description");
					
					break;


				
				}
					
				// Only one button set is visible at a time; the other is parked at 1000 on every
				// axis, well outside the view, instead of being deactivated.
				if(_Type == GameState.GameNotification.TwitterNote) 
				{
					twitterButtonSet.localPosition = Vector3.zero;
					normalButtonSet.localPosition = new Vector3(1000, 1000, 1000);
				}
				else 
				{
					normalButtonSet.localPosition = Vector3.zero;
					twitterButtonSet.localPosition = new Vector3(1000, 1000, 1000);
				}
				
				//Notifications can be a part of  the gameplay scene, refresh the text here
				gameObject.BroadcastMessage("Localize", SendMessageOptions.DontRequireReceiver);
				// Sent after the Localize broadcast, so components that react to finished
				// localization see the new strings.
				gameObject.BroadcastMessage("OnLocalized", SendMessageOptions.DontRequireReceiver);
			
			}
		}
		
	#endregion
	
	#region Unity Methods
	
		/// <summary>
		/// A None argument keeps the current Type, which lets a caller show the last notification
		/// again without resetting its text.
		/// </summary>
		public void ShowNotification(GameState.GameNotification param = GameState.GameNotification.None) 
		{
			if(param != GameState.GameNotification.None) 
			{
				Type = param;
			}
			
			switch(Type) 
			{
				case GameState.GameNotification.MogaControllerDisconnected:
					// The previous scale is stored before pausing, so DismissNotification can tell
					// whether the game was already paused when the controller dropped.
					prevTimeScale = Time.timeScale;
					Time.timeScale = 0;
					
					break;
			}
			
			//Move the notification box to the center of the screen
			gameObject.transform.localPosition = new Vector3(0, 7, -13);
			
			_showing = true;
		}

		public void DismissNotification() 
		{
			switch(Type) 
			{
				case GameState.GameNotification.MogaControllerDisconnected:
					// Gameplay resumes with a countdown only if it was running at full speed; if
					// the scale was 0 before the notice, it stays paused.
					if(prevTimeScale == 1) 
					{
						GameplayPanel.ResumeGameplayWithCountdown();
					}
					break;
			}			
			
			//Move the notification box off of the screen
			gameObject.transform.position = new Vector3(1000, 1000, 1000);
			
			// Clearing the static flag stops Update from reacting to Escape and lets
			// OnStartNewGame skip this popup.
			_showing = false;
			
			// Every dismissal path ends here, so the popup queue hears about each removal.
			PopupQueue.FireEventPopupRemoved();

		}
		
		public void OnTweetPressed() 
		{
			// The popup is dismissed first, so it is off-screen and the queue is notified before
			// the tweet sheet opens.
			DismissNotification();
			
			// The score is formatted with group separators and no decimals; for example, 1234567
			// becomes 1,234,567 under an English culture.
			string tweet = "I just scored " + GameState.Instance.CurrentScore.ToString("n0") + " points in @TrailTitleApp with @BearGrylls. http://goo.gl/P8dDp";
			
			F84Twitter.ShowTweetSheet(tweet);
		}

		// Use this for initialization
		void Start () 
		{
			//Detach this object from its parent
			gameObject.transform.parent = null;
		}
	
		void OnEnable () 
		{
			// Subscribed here and removed in OnDisable, so a disabled popup neither refreshes its
			// text nor dismisses on a new game, and re-enabling does not add a second handler.
			Localization.onLanguageChanged += onLanguageChanged;
			
			GameState.StartNewGame += OnStartNewGame;
		}
	
		void OnDisable() 
		{
			Localization.onLanguageChanged -= onLanguageChanged;
			
			GameState.StartNewGame -= OnStartNewGame;
		}
	
		//To respond to changes in the app's language, re-set Type to itself to refresh the text strings
		private void onLanguageChanged() 
		{
			Type = _Type;	
		}
	
		void Update ()
		{
			if(!_showing) 
			{
				return;
			}
			
			// Unity also reports the Android back key as Escape, so the back key closes an open
			// notification.
			if(Input.GetKeyDown(KeyCode.Escape)) 
			{
				DismissNotification();	
			}
		}
	#endregion
	
	#region Custom Event Handlers
	
		//Dismiss a notification if it is currently showing
		private void OnStartNewGame () 
		{
			if(_showing) 
			{
				DismissNotification();
			}
		}
    
	#endregion
	
}

/*
 * Drives a companion bird that follows the player while the SquirrelSuit gear is equipped. A new
 * game or a finished chopper rescue calls Reset, which places the bird above the view and restarts
 * its timers. FixedUpdate then eases it each step toward a point above the player, swaying
 * sideways and rolling toward where it is heading. Player events switch its mode: slides lower it
 * briefly, death sends it up and away, gullies narrow its sway and dividers stop it. During a base
 * jump its trigger is on, so touching something makes it dive sideways before returning.
 */
using UnityEngine;

public class Eagle : MonoBehaviour {
	private const float NormalHeight = 1.75f;
	private const float SlideHeight = 0.1f;
	private const float EagleCoinHeight = 1f;
	private const float OffscreenHeight = 6.0f;
	private const float NormalWanderingDistance = 0.75f;
	private const float GullyWanderingDistance = 0.25f;
	
	public AudioClip SndSfxEagle;
	
	private Animation eagleAnimation;
	private Transform eagleTransform;
	private Transform meshTransform;
	
	private Vector3 position;
	private float targetX = 1.0f;
	private float rotation;
	private float targetHeight;
	private float targetHorizontalOffset;
	
	/// <summary>
	/// These flags are modes read by FixedUpdate. When attached, the bird follows the player's
	/// height. The chase flag sends it to a fixed side point. With neither set, it goes to
	/// targetHeight as an absolute height.
	/// </summary>
	private bool isAttachedToPlayer;
	private bool isWandering = true;
	private bool isChasingCoin;
	private float wanderingDistance = NormalWanderingDistance;
	
	private Collider eagleCollider;
	
	#region Event Handlers
	
	/// <summary>
	/// Each subscription here has a matching removal in OnDisable, so a deactivated bird reacts to
	/// no player or chopper events. River end narrows the sway like a gully, while river start and
	/// base-jump start restore the normal sway.
	/// </summary>
	private void OnEnable() {
		Adventurer.enterSlideBox			+= OnEnterSlideBox;
		Adventurer.beginCrash				+= OnPlayerDying;
		Adventurer.beginEaten				+= OnPlayerDying;
		Adventurer.beginFall				+= OnPlayerDying;
		Adventurer.exitBaseJumpStart	+= OnExitBaseJumpStart;
		Adventurer.enterBaseJumpEnd		+= OnEnterBaseJumpEnd;
		Adventurer.enterDivider			+= OnEnterDivider;
		Adventurer.exitDivider				+= OnExitDivider;
		Adventurer.enterGully				+= OnEnterGully;
		Adventurer.enterRiverEnd			+= OnEnterGully;
		Adventurer.enterRiverStart			+= OnExitGully;
		Adventurer.exitGully				+= OnExitGully;
		Adventurer.enterBaseJumpStart	+= OnExitGully;
		Chopper.StateChange				+= OnChopperStateChange;
	}
	
	private void OnDisable() {
		Adventurer.enterSlideBox			-= OnEnterSlideBox;
		Adventurer.beginCrash				-= OnPlayerDying;
		Adventurer.beginEaten				-= OnPlayerDying;
		Adventurer.beginFall				-= OnPlayerDying;
		Adventurer.exitBaseJumpStart	-= OnExitBaseJumpStart;
		Adventurer.enterBaseJumpEnd		-= OnEnterBaseJumpEnd;
		Adventurer.enterDivider			-= OnEnterDivider;
		Adventurer.exitDivider				-= OnExitDivider;
		Adventurer.enterGully				-= OnEnterGully;
		Adventurer.enterRiverEnd			-= OnEnterGully;
		Adventurer.enterRiverStart			-= OnExitGully;
		Adventurer.exitGully				-= OnExitGully;
		Adventurer.enterBaseJumpStart	-= OnExitGully;
		
		Chopper.StateChange				-= OnChopperStateChange;
	}

	#endregion
	
	#region Native Methods
			
	// Use this for initialization
	private void Start () {
		eagleAnimation = GetComponentInChildren<Animation>();
		eagleTransform = transform;
		eagleCollider = GetComponentInChildren<Collider>(); 
		meshTransform = eagleTransform.GetChild(0);
		
	}
	
	/// <summary>
	/// This is subscribed in Awake, not OnEnable, so Reset still runs for a new game while the bird
	/// is deactivated and can switch it back on.
	/// </summary>
	private void Awake() {
		// Reset everything when a new game starts.
		GameState.StartNewGame += Reset;
	}
	
	private void Reset() {
		// This stops the self-renewing FlipTargetX chain and any pending slide or dive timers, so
		// restarting does not stack a second chain.
		CancelInvoke();
		bool shouldBeActive = GameState.Instance.IsGearEquipped(StoreItem.Gear.SquirrelSuit) == true;
		
		// Deactivating also removes the event handlers through OnDisable.
		gameObject.SetActiveRecursively(shouldBeActive);
		
		if (shouldBeActive) {
			AudioMgr.Instance.PlayAtVolume(SndSfxEagle, 1f);
		}

		eagleAnimation.Play("fly");
		targetHeight = NormalHeight;
		Vector3 initialPosition = Adventurer.AdventurerTransform.position;
		targetX = -0.5f;
		initialPosition.x = targetX;
		initialPosition.y += targetHeight;
		initialPosition.z -= 1.25f;
		position = initialPosition;
		// Only x and z of the computed point are kept. The bird starts at the off-screen height
		// and descends toward the player.
		position.y = OffscreenHeight;
		transform.position = position;
		transform.rotation = Quaternion.identity;
		rotation = 0;
		isAttachedToPlayer = true;
		isChasingCoin = false;
		eagleCollider.enabled = false;
		isWandering = true;
		wanderingDistance = NormalWanderingDistance;
		// FlipTargetX, OnExitSlideBox and ReturnHome are all invoked by name, so renaming any of
		// them breaks its timer.
		Invoke("FlipTargetX", 2f);
	}
	
	private void FixedUpdate () {
		Vector3 destination = Adventurer.AdventurerTransform.position;
		if (isWandering) {
			// The sway amplitude is 0.75 normally or 0.25 in a gully, with a period of 2π/3, about
			// 2.1 seconds.
			destination.x += wanderingDistance * Mathf.Sin(3 * Time.timeSinceLevelLoad);
		}
		// z is an absolute value, not an offset from the player.
		destination.z = -1.25f;
		
		if (isAttachedToPlayer) {
			destination.y += targetHeight;
		}
		else if (isChasingCoin) {
			destination.x = targetHorizontalOffset;
			destination.y = EagleCoinHeight;
			destination.z = 5.0f;
		}
		else {
			destination.y = targetHeight;
		}
		
		// SlideHeight (0.1) doubles as the easing fraction: each fixed step covers a tenth of the
		// remaining gap, so a 1-unit gap shrinks to 0.9, then 0.81.
		position = Vector3.Lerp(position, destination, SlideHeight);
		transform.position = position;
		
		
		// Roll follows the remaining horizontal gap, clamped to ±1 and mapped to at most 30
		// degrees. Example: a destination 0.5 to the right gives a target of -15 degrees, and
		// rotation moves 20% of the way there each step.
		float horizontalOffset = destination.x - position.x;
		const float maxHorizontalOffset = 1f;
		if (horizontalOffset > maxHorizontalOffset) {
			horizontalOffset = maxHorizontalOffset;
		}
		else if (horizontalOffset < -maxHorizontalOffset) {
			horizontalOffset = -maxHorizontalOffset;
		}
		
		const float rotationModifier = -1f;  // -1f because we want him to face right when moving to the left
		float newRotationAmount = horizontalOffset * rotationModifier / maxHorizontalOffset;
		const float rotationMaxDeg = 30f;
		float targetRotation = newRotationAmount * rotationMaxDeg;
		const float rollLerpAmount = 0.2f;
		rotation = Mathf.Lerp(rotation, targetRotation, rollLerpAmount);
		
		// Only the child mesh rolls, which leaves the root's rotation to the base-jump handlers.
		meshTransform.localRotation = Quaternion.Euler(0, 0, rotation);
	}
	
	#endregion
	
	#region Private Methods
	
	private void FlipTargetX() {
		if (!isChasingCoin) {
			targetX *= -1;		
		}
		
		// This reschedules itself every 2 seconds until CancelInvoke in Reset stops it.
		Invoke("FlipTargetX", 2f);
	}
	#endregion
		
	#region Event Handlers
		
	private void OnEnterSlideBox() {
		targetHeight = SlideHeight;
		// Each slide entry schedules its own return to normal height half a second later.
		Invoke("OnExitSlideBox", 0.5f);
	}
		
	private void OnExitSlideBox() {
		targetHeight = NormalHeight;
	}
		
	private void OnPlayerDying() {
		// With attachment off, FixedUpdate treats targetHeight as an absolute height of 6, which
		// flies the bird up out of view.
		isAttachedToPlayer = false;
		targetHeight = OffscreenHeight;
		// A slide's pending return to normal height would pull the dying bird back into view.
		CancelInvoke("OnExitSlideBox");
	}
		
	private void OnChopperStateChange(Chopper.ChopperState newState) {
		if (newState == Chopper.ChopperState.RefuelingAfterRescue) {
			// Reset also reattaches the bird after OnPlayerDying detached it.
			Reset();			
			if  (Adventurer.Instance.IsInBaseJump) {
				// if player returns from rescue during a base jump, animations aren't reset correctly without this.
				OnExitBaseJumpStart(null);
			}
		}
	}
		
	private void OnExitBaseJumpStart(Transform pivotTransform) {
		// The trigger is on only for the jump, the window in which OnTriggerEnter can fire.
		// OnEnterBaseJumpEnd and Reset switch it off again.
		eagleCollider.enabled = true;
		transform.rotation = Quaternion.Euler(-30,0,0);
		eagleAnimation.Play("glide");
	}
		
	private void OnEnterBaseJumpEnd(Transform pivotTransform) {
		eagleCollider.enabled = false;
		transform.rotation = Quaternion.identity;
		eagleAnimation.Play("fly");
	}
	
	
	private void OnTriggerEnter(Collider otherCollider) {
		AudioMgr.Instance.PlayAtVolume(SndSfxEagle, 1f);
		isAttachedToPlayer = false;
		isChasingCoin = true;
		
		// The chase point is 5 units toward the side of the touched object's x: an x of 0 or less
		// sends the bird to -5. The crossfade reuses SlideHeight, so it lasts 0.1 seconds.
		targetHorizontalOffset = otherCollider.transform.position.x > 0f ? 5f : -5f;
		eagleAnimation.CrossFade("dive", SlideHeight);
		// ReturnHome runs half a second later and restores following.
		Invoke("ReturnHome", 0.5f);
	}
	
	private void ReturnHome() {
		isAttachedToPlayer = true;
		isChasingCoin = false;
		eagleAnimation.CrossFade("glide", 0.3f);
	}
	
	
	//Divider
	private void OnEnterDivider() {
		// Stopping the sway keeps the bird directly over the player's x.
		isWandering = false;		
	}
	
	private void OnExitDivider() {
		isWandering = true;
	}
	
	//Gully
	private void OnEnterGully() {
		wanderingDistance = GullyWanderingDistance;
	}
	
	private void OnExitGully() {
		wanderingDistance = NormalWanderingDistance;
	}
	
	#endregion
}

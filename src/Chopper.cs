using UnityEngine;

/// <summary>
/// The rescue chopper; every change of its state is announced.
/// </summary>
public class Chopper : MonoBehaviour {
	
	public enum ChopperState {
		Idle,
		Rescuing,
		RefuelingAfterRescue,
	}
	
	public delegate void StateChangeHandler(ChopperState newState);
	public static event StateChangeHandler StateChange;
	
	private ChopperState state = ChopperState.Idle;
	
	public void ChangeState(ChopperState newState) {
		if (newState == state) {
			return;
		}
		state = newState;
		if (StateChange != null) {
			StateChange(newState);
		}
	}
}

/*
 * Base MonoBehaviour for HUD shield controllers; its Init and Remove are empty virtual hooks.
 */
using UnityEngine;

public class UIHUDShieldController : MonoBehaviour {

	public UIHUDShieldController() {
	}

	public virtual void Init() {
	}

	public virtual void Remove() {
	}

}

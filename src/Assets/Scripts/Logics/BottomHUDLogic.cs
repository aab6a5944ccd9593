/*
 * Plain class, not a MonoBehaviour, whose constructor and Update both do nothing.
 */
using UnityEngine;

public class BottomHUDLogic {

	public BottomHUDLogic(){
	}

	public void Update() {
	}


}

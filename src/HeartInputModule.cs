/*
 * Floating module that rises toward the cloud layer at half speed.
 */
using UnityEngine;


public class HeartInputModule : FlyingObjectModule{
	protected override void Start(){
		base.Start();
		
		mSpeedFactor = 0.5f; 
	}
}

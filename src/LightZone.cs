/*
 * Passes light tinted from black toward lightColor by a tenth of the zone value, with intensity 1
 * minus value.
 */
using UnityEngine;

[AddComponentMenu("CloudsAndSheep/World/LightZone")]
public class LightZone : ColorZone {

	public Color lightColor = Constant.Color.white;
	static readonly Color black = Constant.Color.black;

	protected override void SetColor( ColorizableObject obj, float value){
		if( obj != null){
			var lColor = Color.Lerp(black,lightColor,value*0.1f);
			obj.SetLight( this.gameObject, lColor, 1 - value);
		}
	}

}

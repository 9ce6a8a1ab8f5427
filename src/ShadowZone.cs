/*
 * Passes a shadow tint, blended from white by the zone value, and intensity 1 minus value to the
 * object.
 */
using UnityEngine;

[AddComponentMenu("CloudsAndSheep/World/ShadowZone")]
public class ShadowZone : ColorZone {

	public Color shadowColor = Constant.Color.white;

	private Color invertedColor = Constant.Color.white;

	static readonly Color white = Constant.Color.white;

	protected override void SetColor( ColorizableObject obj, float value){
		if( obj != null){
			if(invertedColor.r + shadowColor.r != 1.0f ||
			   invertedColor.g + shadowColor.g != 1.0f ||
			   invertedColor.b + shadowColor.b != 1.0f)
			{
				invertedColor = new Color(1 - shadowColor.r,
								  1 - shadowColor.g,
								  1 - shadowColor.b,
								  0);
			}
			
			//reversed shadow color gets brighter during the day
			var timeCompensation = (1 - DayController.dayTimeValue) * 0.8f;

			// Each target channel is the shadow value plus its complement times the compensation.
			// Example: shadow 0.4 and dayTimeValue 0 give 0.4 + 0.6 × 0.8 = 0.88.
			var sColor = Color.Lerp(white,shadowColor + invertedColor * timeCompensation, value);

			obj.SetShadow(this.gameObject, sColor, 1 - value);
		}
	}

}

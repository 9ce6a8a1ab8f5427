/*
 * Tints a sheep's child sprites, the body in the skin color and all others in the wool color, each
 * as base times shadow plus light with alpha set to the light intensity. It also turns fire heat
 * into sheep heat and, after a sustained stay in fire, into a solved fire need.
 */
using UnityEngine;

public class ColorizableSheep : ColorizableObject {
	SheepSprite[] mSheepSprites;

	Color mWoolColor = Constant.Color.white;

	FlockSheep mFlockSheep;
	float mTimeOfLastFireContact;
	float mTimeInFire;

	protected override void Start () {
		base.Start();
		mFlockSheep = GetComponent<FlockSheep>();
		UpdateSprites();
	}
	 
	public override void UpdateHeat(float heatChange)
	{
		// A contact gap over half a second restarts the timer, so if called every frame the need
		// is solved after just over one second of unbroken contact with positive heat.
		if (Time.time - mTimeOfLastFireContact > 0.5f)
		{
			mTimeInFire = 0;
		}
		else
		{
			mTimeInFire += Time.deltaTime;
		}
		
		mTimeOfLastFireContact = Time.time;
		
		//the time compensates the update heat call on a sheep.update
		//so fire makes the sheep solve its need. 
		if (mTimeInFire > 1f)
		{
			SheepNeedHandler need = GetComponent<SheepNeedHandler>();
			if (need != null && heatChange > 0)
			{
				need.OnNeedSolved(SheepNeedSolution.Solution.kFire);
			}
		}
		
		//new heat
		if (mFlockSheep != null)
		{
			// The heat change is treated as a rate per second and scaled by the frame time.
			mFlockSheep.heat.value +=
					heatChange * Time.deltaTime;
		}
	}

	public override void UpdateColor ( bool forceUpdate ){
		//this should be null only if the object is destroyed.
		if( this == null){
			return;
		}
		
		if( mSheepSprites == null )
			UpdateSprites();
		
		var skinColor = mDefaultColor * mShadowColor + mLightColor;
		var woolColor = mWoolColor * mShadowColor + mLightColor;
		
		skinColor.a = mLightIntensity;
		woolColor.a = mLightIntensity;

		for( int i=0; i < mSheepSprites.Length; i++){
			SheepSprite sprite = mSheepSprites[i];
			if( sprite == null)
				continue;
				
			if( sprite.spriteType == SheepSprite.SpriteType.kBody){
				sprite.spriteRenderer.color = skinColor;
			}else{
				sprite.spriteRenderer.color = woolColor;
			}
		}
	}
		
	public void UpdateSprites(){
		mSheepSprites = GetComponentsInChildren<SheepSprite>(true);
	}
	
	public void WoolColorChanged( Color woolColor){
		mWoolColor = woolColor;
		UpdateColor(true);
	}
}

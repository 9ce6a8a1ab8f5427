using UnityEngine;

/// <summary>
/// Applies the zone tint to a particle system's live particles, since particles keep their own
/// start color and cannot be tinted through a renderer.
/// </summary>
public class ColorizableParticleSystem : ColorizableObject {
	ParticleSystem mParticleSystem;
	ParticleSystem.Particle[] mParticles;

	int mLastAmount;

	//---------------------------------------------------------------
	//Light Color information
	Color mTargetColor = Constant.Color.white;
	Color mLastTargetColor = Constant.Color.white;
	//---------------------------------------------------------------


	protected override void Start () {
		mParticleSystem = GetComponent<ParticleSystem>();
		base.Start();
	}

	public override void UpdateColor ( bool forceUpdate ){
		mTargetColor = mDefaultColor * mShadowColor + mLightColor;
		mTargetColor.a = mLightIntensity;
	}

	public void SetDefaultcolor( Color color){
		mDefaultColor = color;
	}
	

	void LateUpdate () { 
		// Rewrites colors when the tint changed, the live count differs from last frame, or any
		// particles are alive, so newly emitted particles also get the tint.
		if( mLastTargetColor != mTargetColor || mLastAmount != mParticleSystem.particleCount || mParticleSystem.particleCount > 0){
			// The buffer is sized to maxParticles so GetParticles can return every live particle;
			// it grows but is never shrunk.
			if (mParticles == null || mParticles.Length < mParticleSystem.maxParticles){
				mParticles = new ParticleSystem.Particle[mParticleSystem.maxParticles];
			}

			int numParticles = mParticleSystem.GetParticles(mParticles);
			for (int i = 0; i < numParticles; i ++){
				mParticles[i].startColor = (Color32)mTargetColor;
			}
			mParticleSystem.SetParticles(mParticles, numParticles);
			
			mLastTargetColor = mTargetColor;
			mLastAmount = numParticles;
		}
	}
}

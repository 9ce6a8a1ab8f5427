/*
 * Plays a looping fountain sound while the fountain is in use, starting it on activation or
 * rebuild and stopping it on decay or deactivation.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class FountainDecayHandler : DefaultDecayHandler
{	
	/// <summary>
	/// Non-null while the loop plays; PlaySound starts a loop only while it is null, so repeated
	/// calls do not stack loops.
	/// </summary>
	PlaySoundResult	mSoundResult;
	
	protected override string GetPopupDescription ()
	{
		return galrerel.Language.Get("T_POPUP_REBUILD_FOUNTAIN");
	}
	
	protected override void OnDecayed ()
	{
		base.OnDecayed();
		StopSound();
	}
	
	protected override void OnRebuild()
	{
		base.OnRebuild();
		PlaySound();
	}
	#region Highlightable

	public override void OnActivated ()
	{
		base.OnActivated();
		PlaySound();
	}

	public override void OnDeactivated ()
	{
		base.OnDeactivated();
		StopSound();
	}
	#endregion
	
	#region Sound
	
	void PlaySound()
	{
		if (mSoundResult == null)
		{
			mSoundResult = DarkTonic.MasterAudio.MasterAudio.PlaySound3DFollowTransform("FountainLoop",transform);
		}
	}
	
	void StopSound()
	{
		if (mSoundResult != null)
		{
			DarkTonic.MasterAudio.MasterAudio.StopSoundGroupOfTransform(transform, "FountainLoop");
			mSoundResult = null;
		}
	}
	#endregion
}

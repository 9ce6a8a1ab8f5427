/*
 * Builds a hidden frames-per-second label at the bottom-right of the UI camera view. ToggleDisplay
 * shows it and starts a coroutine that counts the frames seen in the last second. Hiding it clears
 * the stored timestamps, and the coroutine's loop ends on its next check because the label is then
 * inactive.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

[AddComponentMenu ("CloudsAndSheep/Other/DebugOutput")]
public class DebugOutput : MonoBehaviour 
{
	public CCFont textFont;
	public Material textMaterial;
	
	CCText mFpsText;
	
	private List<float> frames;
	
	void Start()
	{     
		frames = new List<float>();
		
		GameObject go = new GameObject("FPS_Display");
		go.layer = LayerID.UI;
		go.transform.parent = transform;
		// Viewport (0.995, 0) is the bottom-right corner, and the z value puts the label one unit
		// past the camera's near plane.
		go.transform.position = GlobalGameObjects.UICamera.ViewportToWorldPoint(new Vector3(0.995f, 0f,
		                                                                                     GlobalGameObjects.UICamera.nearClipPlane + 1));
		mFpsText = Helper.CreateText(go, textMaterial, "0 FPS");
		mFpsText.mesh.RecalculateBounds();
		// Scales the text to 0.08 world units tall: a mesh 0.4 units high gets a scale of 0.2.
		mFpsText.transform.localScale = Constant.Vector3.one * (0.08f/mFpsText.mesh.bounds.size.y);
		mFpsText.HorizontalAnchor = CCText.HorizontalAnchorMode.Right;
		mFpsText.VerticalAnchor = CCText.VerticalAnchorMode.Bottom;
		mFpsText.Alignment = CCText.AlignmentMode.Right;
		mFpsText.Width = mFpsText.mesh.bounds.size.x + 0.25f;
		
		mFpsText.gameObject.SetActive(false);
	}
	
	IEnumerator UpdateGUI()
	{
		while (mFpsText.gameObject.activeSelf)
		{
			int oldFrameCount = frames.Count;
			frames.Add(Time.realtimeSinceStartup);
			// Keeps only timestamps newer than one second ago, so the list length is the frame
			// count for the last second.
			frames = frames.Where(x => x > Time.realtimeSinceStartup - 1).ToList();
			
			int currentFrameCount = frames.Count;
			// The text is only reassigned when the count changes.
			if (oldFrameCount != currentFrameCount)
			{
				mFpsText.Text = string.Format("{0} FPS", currentFrameCount);
			}
			yield return null;
		}
	}
	
	public void ToggleDisplay()
	{
		if (mFpsText.gameObject.activeSelf) {
			mFpsText.gameObject.SetActive(false);
			// Clearing means the next showing starts counting from zero.
			frames.Clear();
		} else {
			mFpsText.gameObject.SetActive(true);
			StartCoroutine(UpdateGUI());
		}
	}
}

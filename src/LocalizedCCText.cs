using UnityEngine;

[RequireComponent(typeof(CCText))]
[RequireComponent(typeof(Renderer))]

public class LocalizedCCText : MonoBehaviour {

    /// <summary>
    /// Looks up the mapped material by the name of the current shared material, then sets the
    /// matching font.
    /// </summary>
    protected void Start() {
    	// Set font and material so that correct information is used.
    	CCText ccText = GetComponent<CCText>();
    	if(ccText != null) {
    		Renderer renderer = GetComponent<Renderer>();
    		if(renderer != null) {
    			ccText.SetupMaterial(renderer.sharedMaterial);
    		}
    	}
    }
}

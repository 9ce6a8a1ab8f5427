using UnityEngine;

public class LocalizeText : MonoBehaviour {

    public CCText ccText { get { return mCCText; } }

    private bool mLocalized = false;
    private CCText mCCText;

    /// <summary>
    /// Runs at most once per component, so a later call does not translate the already translated
    /// text again.
    /// </summary>
    public void Localize() {
        if(mLocalized) {
            return;
        }
        mLocalized = true;
        // Find the text-component and get its text entry.
        mCCText = GetComponent<CCText>();
        mCCText.Text = galrerel.Language.Get(mCCText.Text);
        // Check if bounds overflow and if yes, scale text accordingly.
        mCCText.mesh.RecalculateBounds();
        float textWidth = mCCText.mesh.bounds.size.x;
        float width = mCCText.Width;
        // Shrinks uniformly to fit the width. For example, a width of 2 and a text width of 2.5
        // scale the label by 0.8. Text that fits is never enlarged.
        if(textWidth > width) {
            transform.localScale *= width/textWidth;
        }
    }
    
    void Start() {
        Localize();
    }
}

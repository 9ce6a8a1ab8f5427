/*
 * Adapts the inherited item-unlock message to introduce the adventure book. Initialize hides the
 * book's first child, shows the book and plays a jingle before the base setup runs.
 * OnMessageFinished re-enables that child and opens the book tutorial. The icon heads to the
 * adventure display without a path offset and shrinks toward 0.2.
 */
using UnityEngine;


public class AdventureBookIntroMessage : ItemUnlockMessage {

    protected override Vector3 GetIconTargetPosition() {
        return GlobalGameObjects.AdventureDisplay.GetPositionVisible();
    }

    protected override Vector3 GetIconStartScale() {
        return Constant.Vector3.one*0.35f;
    }

    protected override float GetIconEndScaleFactor() {
        return 0.2f;
    }

    protected override Vector3 GetIconAnimationOffset(float progress) {
        return Constant.Vector3.zero;
    }

    /// <summary>
    /// Blends linearly: factor 1 gives defaultScale and factor 0 gives 0.2 on each axis. With
    /// defaultScale 0.35 and factor 0.5, each axis is 0.175 + 0.1 = 0.275.
    /// </summary>
    protected override Vector3 UpdateScale(Vector3 defaultScale, float factor) {
        return defaultScale*factor + Constant.Vector3.one*GetIconEndScaleFactor()*(1.0f-factor);
    }

    protected override float GetGlowScaleFactor() {
        return 4.0f;
    }

    protected override void UpdateIcon(GameObject icon) {
        base.UpdateIcon(icon);

        Animator tongue = icon.GetComponent<Animator>();
        if (tongue != null) {
            tongue.SetTrigger("Tongue");
        }
    }

    protected override void PlaceElements(GameObject text, GameObject glow, GameObject icon, float padding) {
        float titleSize = text.transform.FindChild("Main").GetComponent<Renderer>().bounds.size.y;
        float glowSize = glow.GetComponent<Renderer>().bounds.size.y;
        
        text.transform.localPosition = new Vector3(0.0f, 0.0f, -0.1f);
        // Glow and icon share one y, which is half the summed heights plus padding below the text.
        // For title 0.2, glow 0.6 and padding 0.1, that y is -0.45.
        glow.transform.localPosition = new Vector3(0.0f, -0.5f*(titleSize + glowSize + padding), -0.05f);
        icon.transform.localPosition = new Vector3(0.0f, -0.5f*(titleSize + glowSize + padding), -0.1f);
    }

    public override void Initialize() {
        mDescription = galrerel.Language.Get("T_ADVENTURE_BOOK_NEW");

        GlobalGameObjects.AdventureDisplay.GetBook().transform.GetChild(0).gameObject.SetActive(false);
        GlobalGameObjects.AdventureDisplay.ShowBook();
        DarkTonic.MasterAudio.MasterAudio.PlaySound("AdventureJingle");

        base.Initialize();
    }

    protected override void OnMessageFinished() {
        GlobalGameObjects.AdventureDisplay.GetBook().transform.GetChild(0).gameObject.SetActive(true);
        TutorialSystem.GetInstance().ShowTutorial<AdventureBookIntroduction>();
    }

    /// <summary>
    /// Left empty, so a tap does nothing here instead of running the inherited tap handling.
    /// </summary>
    protected override void OnTapped() {
        //do nothing
    }
}

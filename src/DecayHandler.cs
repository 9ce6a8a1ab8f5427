/*
 * Tracks a placed object's durability from 1 down to 0 and drives what happens around it: a
 * floating decay bar, a switch to a broken model, a removal countdown and a paid rebuild. Every
 * change goes through the decayValue setter, which calls HandleDecayChanged. Crossing the 0.001
 * threshold downward starts the UpdateDecayed coroutine, and crossing it upward restores the
 * complete model and cancels that coroutine. A tap on a decayed object registered with
 * ActivateOnTap opens a rebuild popup; confirming it pays and runs PlayRebuildAnimation, which
 * ends by setting decayValue back to 1. Init, reached through OnCreated, must run before the bar
 * methods, since they use the carrier it creates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using galrerel;
using UnityEngine;
using DarkTonic.MasterAudio;

public abstract class DecayHandler : MonoBehaviour, IActivatableOnTap, IPoolable, ISavegameSerializeable
{
    /// <summary>
    /// Particles emitted by the rebuild effect per unit of rebuild mesh area (width times height);
    /// see PlayRebuildAnimation.
    /// </summary>
    public static float REBUILD_PARTICLE_FACTOR = 20;
    /// <summary>
    /// Seconds a full grow or shrink of the decay bar takes; fades that start from a partial scale
    /// take proportionally less.
    /// </summary>
    protected static float FADE_DURATION = 0.25f;
    protected static float SHOW_DURATION = 2.5f;

    /// <summary>
    /// Durability where 1 is intact and values at or below 0.001 count as decayed. Always write it
    /// through decayValue so the threshold handling runs.
    /// </summary>
    private float _decayValue = 1.0f;
    
    /// <summary>
    /// True from the moment a grow starts until a shrink starts; stops ShowDecayBar from restarting
    /// the grow.
    /// </summary>
    protected bool mIsCurrentlyShowingDecayBar = false;

    public GameObject completeObject;
    public GameObject brokenObject;
    public GameObject decayParticle;
    public Mesh particleMesh;
    public Mesh particleMeshRebuild;

    /// <summary>
    /// Components enabled only while the complete model is shown; UpdateVisual toggles each of
    /// them.
    /// </summary>
    public MonoBehaviour[] completeScripts;

    /// <summary>
    /// Minutes of active time (see OnObjectActive) for decay to fall from 1 to 0 when decaying over
    /// time.
    /// </summary>
    public float minutesToDecay = 60;
    /// <summary>
    /// Minutes a decayed object waits, while untouched, before it is removed; zero or less skips
    /// removal and only enables the rebuild popup.
    /// </summary>
    public float minutesToBeRemoved = 60 * 10;
    /// <summary>
    /// Decay removed by one full use; OnObjectUse scales it by the given fraction.
    /// </summary>
    public float durabilityUsePerActivation = 0.05f;

    protected ProgressBar mDecayProgressBar;
    protected GameObject mProgressBarCarrier;

    /// <summary>
    /// Handle of the running removal countdown; while it is non-null, a second downward crossing
    /// does not start another.
    /// </summary>
    private IEnumerator mDecayedAction;
    private ActivateOnTap mActivateOnTap;

    protected bool mDecayOverTime = false;

    /// <summary>
    /// Count of outstanding ShowDecayBar(true) calls; while it is above zero, HideDecayBar does not
    /// shrink the bar.
    /// </summary>
    private int mForcedDecayBar = 0;
    /// <summary>
    /// Seconds left for a timed display from ShowDecayBar(float); UpdateDecayTimer counts it down.
    /// </summary>
    private float mDecayBarTimer = 0;
    /// <summary>
    /// Coroutine handles are kept so they can be stopped, or checked for null before a new one
    /// starts; the fade and timer coroutines clear their own handle when they finish.
    /// </summary>
    private IEnumerator mBarUpdateAction;
    private IEnumerator mBarFadeAction;
    private IEnumerator mTimerUpdateAction;
    /// <summary>
    /// Gate for RequestRebuild. It is set only after a decayed object has sat for more than one
    /// second, and rebuilds, activation and destroy clear it again.
    /// </summary>
    private bool mPopupAllowed = false;
    /// <summary>
    /// True from an accepted rebuild until its effect is destroyed, five seconds after the
    /// three-second animation; it blocks further popups and ends the removal countdown.
    /// </summary>
    private bool mIsRebuilding = false;

    private GameObject mDecayParticleInstance;
    private GameObject mRebuildFX;

    #region Events

    public event Action ObjectDecayed;
    public event Action ObjectRebuild;

    #endregion

    #region Properties

    [SaveGameValue]
    public float decayValue { get { return _decayValue; } 
        // Stores the value first, then reacts, so HandleDecayChanged and everything it calls
        // already read the new value.
        set { 
            float oldDecay = _decayValue;
            _decayValue = value;

            HandleDecayChanged(oldDecay, value);
        } }
    /// <summary>
    /// Uses a small threshold rather than zero, so float drift near zero still counts as decayed.
    /// </summary>
    public bool isDecayed { get { return decayValue <= 0.001f; } }

    #endregion

    /// <summary>
    /// Called from OnCreated. It looks up the ActivateOnTap that the decayed path and the rebuild
    /// later register with, and builds the hidden decay bar.
    /// </summary>
    protected virtual void Init() {
        mActivateOnTap = GetComponent<ActivateOnTap>();
        CreateDecayBar();
    }

    /// <summary>
    /// Plays the full rebuild sequence without the popup or any payment.
    /// </summary>
    public virtual void OnBuild() {
        StartCoroutine(PlayRebuildAnimation());
    }

    /// <summary>
    /// handles the object being decayed.
    /// </summary>
    /// <returns>The decay action.</returns>
    private IEnumerator UpdateDecayed()
    {
        // Blocks the rebuild popup during the destroy effect and the first second of the
        // countdown.
        mPopupAllowed = false;

        if (decayParticle != null)
        {
            mDecayParticleInstance = Instantiate(decayParticle, transform.position + (Constant.Vector3.back * 0.05f), Constant.Quaternion.identity) as GameObject;

            MeshFilter particleMeshfilter = mDecayParticleInstance.GetComponent<MeshFilter>();
            if (particleMeshfilter != null)
            {
                particleMeshfilter.mesh = particleMesh;
            }
        }

        // The broken model appears only after this delay, under the particle burst.
        yield return new WaitForSeconds(0.3f);

        UpdateVisual();

        if (mDecayParticleInstance != null)
        {
            // Stops new particles, then drops the reference.
            mDecayParticleInstance.GetComponent<ParticleEmitter>().emit = false;
            mDecayParticleInstance = null;
        }

        // From here on, a tap on this object reaches OnTapSuccess and can open the rebuild popup.
        mActivateOnTap.RegisterActivatable(this);
        InputHandler handler = GetComponent<InputHandler>();

        // Countdown in seconds; the default of 600 minutes gives 36000 seconds.
        float timer = minutesToBeRemoved * 60;
        float elapsed = 0;

        if (timer <= 0) {
            mPopupAllowed = true;
            yield break;
        }

        while (timer > 0) {
            // The popup opens only after more than one second of elapsed time. That time keeps
            // running even while the countdown pauses.
            mPopupAllowed = elapsed > 1;

            // An accepted rebuild ends the countdown and the object is not removed.
            if ((this.mIsRebuilding)) {
                yield break;
            }

            if(handler == null) {
                handler = GetComponent<InputHandler>();
            }

            // The countdown runs only when there is no handler, or when the handler reports no
            // user input and is not a PlaceablePropInputHandler; for that handler type it stays
            // paused.
            if(handler == null || (!handler.HasUserInput() &&!(handler is PlaceablePropInputHandler))) {
                timer -= Time.deltaTime;
            }

            elapsed += Time.deltaTime;
            yield return null;
        }

        // When the countdown finishes, this notifies, lets the subclass react, then adds Die,
        // which animates the object away and pools or destroys it.
        TutorialSystem.GetInstance().OnObjectRemoved(gameObject, null);
        OnWillBeRemoved();

        gameObject.AddComponent<Die>();
    }

    /// <summary>
    /// Subclass hooks: OnDecayed runs on each downward threshold crossing, before ObjectDecayed
    /// fires; OnWillBeRemoved runs just before Die is added.
    /// </summary>
    protected abstract void OnDecayed();
    protected abstract void OnWillBeRemoved();

    /// <summary>
    /// Shows exactly one of the two models to match isDecayed, and does nothing unless both are
    /// assigned.
    /// </summary>
    private void UpdateVisual()
    {
        if (completeObject == null || brokenObject == null)
        {
            return;
        }

        if (isDecayed)
        {
            brokenObject.SetActive(true);
            completeObject.SetActive(false);
            for (int i = 0; i < this.completeScripts.Length; i++)
            {
                this.completeScripts[i].enabled = false;
            }
        }
        else
        {
            brokenObject.SetActive(false);
            completeObject.SetActive(true);
            for (int i = 0; i < this.completeScripts.Length; i++)
            {
                this.completeScripts[i].enabled = true;
            }
        }
    }

    private void HandleDecayChanged(float oldDecay, float newDecay)
    {
        // The bar value refreshes here only during a timed display; otherwise each ShowDecayBar
        // call refreshes it.
        if (mDecayBarTimer > 0) {
            UpdateProgressBar();
        }

        // Only threshold crossings act. For example, 0.02 to 0.0005 crosses downward and 0 to 1
        // crosses upward, while 0.5 to 0.4 only touches the bar.
        if (oldDecay > 0.001f && newDecay <= 0.001f)
        {
            TutorialSystem.GetInstance().OnObjectRemoved(gameObject, null);

            OnObjectDecayed();

            // The null check keeps a single countdown running.
            if (this.mDecayedAction == null)
            {
                this.mDecayedAction = this.UpdateDecayed();
                this.StartCoroutine(this.mDecayedAction);
            }
        }
        else if (oldDecay <= 0.001f && newDecay > 0.001f)
        {
            TutorialSystem.GetInstance().OnObjectRemoved(gameObject, null);

            UpdateVisual();

            // Stopping the coroutine also cancels the pending removal.
            if (this.mDecayedAction != null) {
                this.StopCoroutine(this.mDecayedAction);
                this.mDecayedAction = null;
            }
        }
    }

    private void OnObjectDecayed()
    {
        OnDecayed();

        // invoke event
        if (ObjectDecayed != null)
            ObjectDecayed();
    }

    #region Decay Bar

    /// <summary>
    /// Shows the decay bar for the given duration.
    /// </summary>
    /// <param name="duration">Duration.</param>
    public void ShowDecayBar(float duration) {
        UpdateProgressBar();

        // A decayed object gets a short fixed 0.625 s (0.25 × 2.5). Otherwise the longer of the
        // remaining time and duration wins, so repeated calls extend the display but never shorten
        // it.
        if (this.isDecayed) {
            mDecayBarTimer = DecayHandler.FADE_DURATION * 2.5f;
        } else {
            mDecayBarTimer = Mathf.Max(mDecayBarTimer, duration);
        }

        // Only one countdown coroutine runs, and a running one picks up the new mDecayBarTimer.
        if (this.mTimerUpdateAction == null) {
            this.mTimerUpdateAction = this.UpdateDecayTimer();
            this.StartCoroutine(this.mTimerUpdateAction);
        }

        // This interrupts any shrink in progress, and the grow continues from the current scale.
        // The position follower starts once and stops only in RemoveDecayBar or OnDeactivated.
        if (!this.mIsCurrentlyShowingDecayBar) {
            if(this.mBarFadeAction != null)
                this.StopCoroutine(this.mBarFadeAction);

            this.mBarFadeAction = this.ActivateDecayBar();
            this.StartCoroutine(this.mBarFadeAction);

            if (this.mBarUpdateAction == null)
            {
                this.mBarUpdateAction = this.UpdateDecayBarPosition();
                this.StartCoroutine(this.mBarUpdateAction);
            }
        }
    }

    /// <summary>
    /// Shows the decay bar and leaves it open, until its called the same amount of time to HideDecayBar with stayOpenOn = true parameter.
    /// </summary>
    /// <param name="stayOpen">If set to <c>true</c> stay open.</param>
    public void ShowDecayBar(Boolean stayOpen = false) {
        UpdateProgressBar();

        // Untimed display; each true call needs a matching HideDecayBar(true).
        if(stayOpen) {
            mForcedDecayBar++;
        }

        if (!this.mIsCurrentlyShowingDecayBar)
        {
            if (this.mBarFadeAction != null)
                this.StopCoroutine(this.mBarFadeAction);

            this.mBarFadeAction = this.ActivateDecayBar();
            this.StartCoroutine(this.mBarFadeAction);

            if (this.mBarUpdateAction == null)
            {
                this.mBarUpdateAction = this.UpdateDecayBarPosition();
                this.StartCoroutine(this.mBarUpdateAction);
            }
        }
    }

    IEnumerator UpdateDecayTimer() {
        // Hides through the normal path, so a bar held by ShowDecayBar(true) stays open.
        while (this.mDecayBarTimer >= 0) {
            this.mDecayBarTimer -= Time.deltaTime;

            yield return null;
        }

        this.HideDecayBar();
        this.mTimerUpdateAction = null;
    }

    protected IEnumerator ActivateDecayBar()
    {
        this.mIsCurrentlyShowingDecayBar = true;
        mProgressBarCarrier.SetActive(true);
        
        // Starting from the current scale lets a grow resume midway: from 0.4 it needs 0.6 × 0.25
        // = 0.15 s.
        float percentage = this.mProgressBarCarrier.transform.localScale.x;

        while (percentage < 1.0f) {
            percentage += Time.deltaTime / FADE_DURATION;
            this.mProgressBarCarrier.transform.localScale = Vector3.Lerp(Constant.Vector3.zero, Constant.Vector3.one, percentage);
            yield return new WaitForEndOfFrame();
        }

        this.mProgressBarCarrier.transform.localScale = Constant.Vector3.one;

        yield return null;

        this.mBarFadeAction = null;
    }

    /// <summary>
    /// Hides the decay bar.
    /// </summary>
    /// <param name="stayOpen">If set to <c>true</c> stay open.</param>
    public void HideDecayBar(Boolean stayOpen = false) {
        // Decrements the hold count, never below zero; the bar shrinks only when no holds remain.
        if(stayOpen) {
            mForcedDecayBar = Mathf.Max((mForcedDecayBar - 1), 0);
        }

        if (mForcedDecayBar == 0 && this.mIsCurrentlyShowingDecayBar) {
            if(this.mBarFadeAction != null)
                this.StopCoroutine(this.mBarFadeAction);

            this.mBarFadeAction = this.RemoveDecayBar();
            this.StartCoroutine(this.mBarFadeAction);
        }
    }

    protected IEnumerator RemoveDecayBar()
    {
        this.mIsCurrentlyShowingDecayBar = false;

        // Progress starts from how far the bar has already shrunk: at scale 0.6 the percentage
        // begins at 0.4, leaving 0.15 s.
        float percentage = 1 - this.mProgressBarCarrier.transform.localScale.x;

        while (percentage < 1.0f) {
            percentage += Time.deltaTime / FADE_DURATION;
            this.mProgressBarCarrier.transform.localScale = Vector3.Lerp(Constant.Vector3.one, Constant.Vector3.zero, percentage);
            yield return new WaitForEndOfFrame();
        }

        this.mProgressBarCarrier.transform.localScale = Constant.Vector3.zero;
        if (this.mProgressBarCarrier.activeSelf)
            mProgressBarCarrier.SetActive(false);

        yield return null;

        this.mBarFadeAction = null;

        // The bar is hidden, so its position follower stops too.
        if (this.mBarUpdateAction != null) {
            this.StopCoroutine(this.mBarUpdateAction);
            this.mBarUpdateAction = null;
        }
    }

    #endregion

    #region Rebuild

    protected virtual string GetPopupDescription() {
        return Language.Get("T_POPUP_REBUILD_OBJECT");
    }

    /// <summary>
    /// Returns only entries with a positive amount, or null when there is no PlaceableObjectData or
    /// shop item. An object whose prices are all zero yields an empty list, not null.
    /// </summary>
    protected virtual List<ShopItem.CurrencyPrices> GetObjectPrice() {
        PlaceableObjectData objectData = GetComponent<PlaceableObjectData>();
        if (objectData != null && objectData.GetShopItem() != null)
            return objectData.GetShopItem().itemPrice.Where(x => x.amount > 0).ToList();
        
        return null;
    }

    protected virtual void RequestRebuild(Vector3 screenPosition) {

        // Ignored until the decayed countdown allows it, and during a rebuild.
        if (!mPopupAllowed || mIsRebuilding)
            return;

        string description = GetPopupDescription();
        List<ShopItem.CurrencyPrices> prices = GetObjectPrice();

        // Without a price the popup is a plain yes/no; with one it also lists the costs.
        if (prices == null)
        {
            PopupQueue.CreatePopup<PopupYesNo>(
                new PopupQueue.PopupYesNoParameters()
                {
                    Title = description,
                    CallbackConfirm = OnRebuildAccepted, 
                    ResourceDisplayVisibility = PopupQueue.Visibility.kOpen, 
                    AddBackgroundPlane = true
                });
        }
        else
        {
            PopupQueue.CreatePopup<PopupYesNoPrice>(
                new PopupQueue.PopupYesNoPriceParameters()
                {
                    Title = description,
                    Prices = prices.ToArray(), 
                    CallbackConfirm = OnRebuildAccepted,
                    ResourceDisplayVisibility = PopupQueue.Visibility.kOpen, 
                    AddBackgroundPlane = true
                });
        }

        GoogleAnalyticsHandler.LogView("REBUILD_OBJECT_POPUP");
    }

    /// <summary>
    /// True when every priced resource is held in full; null prices count as affordable.
    /// </summary>
    private Boolean HasEnoughResources()
    {
        List<ShopItem.CurrencyPrices> prices = GetObjectPrice();
        if (prices != null)
        {
            for (int i = 0, count = prices.Count; i < count; ++i)
            {
                if (!GlobalGameObjects.ResourceManager.HasResource(prices[i].resource, prices[i].amount))
                    return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Free objects rebuild directly. Priced ones either pay at once or go through the gem popup,
    /// which calls PayAndRebuild on confirm.
    /// </summary>
    private void OnRebuildAccepted()
    {
        List<ShopItem.CurrencyPrices> prices = GetObjectPrice();
        if (prices != null)
        {
            if (HasEnoughResources())
            {
                PayAndRebuild();
            }
            else
            {
                int gems = ResourceManager.GetGemCostForMissingResources(prices);
                ShopItem.CurrencyPrices[] missingResources = ResourceManager.GetMissingResources(prices);

                ResourceManager.CreatePayWithGemsPopup(PayAndRebuild, null, gems, missingResources, true);
            }
        }
        else
        {
            OnRebuild();
            mIsRebuilding = true;
        }
    }

    private void PayAndRebuild()
    {
        ResourceManager rm = GlobalGameObjects.ResourceManager;
        List<ShopItem.CurrencyPrices> prices = GetObjectPrice();

        // The gem cost is computed before spending, from what is still missing.
        int gems = ResourceManager.GetGemCostForMissingResources(prices);
        for (int i = 0; i < prices.Count; ++i)
        {
            // Spends at most what is held; for example, a price of 50 with 30 held spends 30.
            rm.UseResource(prices[i].resource, Mathf.Min(prices[i].amount, rm.ResourceAmounts[prices[i].resource]), true);

            // Per-resource spending is logged only when nothing was missing; otherwise a single
            // gem event is logged below.
            if (gems == 0 && prices[i].amount > 0)
            {
                string title = "rebuild " + transform.name;
                GoogleAnalyticsHandler.LogEvent("SPENT_RESOURCE_" + prices[i].resource.ToString().ToUpper(), title, prices[i].amount);
            }
        }

        if (gems > 0)
        {
            string title = "rebuild " + transform.name;
            GoogleAnalyticsHandler.LogEvent("SPENT_RESOURCE_" + Resource.Gem.ToString().ToUpper(), title, gems);
        }

        // mIsRebuilding is set after OnRebuild returns, and by then the rebuild coroutine has
        // already run up to its first yield.
        OnRebuild();
        mIsRebuilding = true;
    }

    /// <summary>
    /// Counts toward the shop item's challenges, starts the animation, plays the sound and raises
    /// ObjectRebuild.
    /// </summary>
    protected virtual void OnRebuild() {

        PlaceableObjectData data = GetComponent<PlaceableObjectData>();
        if (data != null && data.GetShopItem() != null)
        {
            data.GetShopItem().UpdateChallenges(1, gameObject);
        }

        StartCoroutine(PlayRebuildAnimation());
        MasterAudio.PlaySound3DAtTransform("ObjectRebuild", transform, 1.0f, null,  0.05f);

        if(this.ObjectRebuild != null) {
            this.ObjectRebuild();
        }
    }

    protected virtual IEnumerator PlayRebuildAnimation() {

        GameObject prefab = AssetBundleManager.instance.GetAssetFromBundle<GameObject>("prefabs", "prefBuildFX");
        mRebuildFX = Instantiate(prefab, transform.position, Constant.Quaternion.identity) as GameObject;
        mRebuildFX.transform.parent = transform;
        
        Animator toolAnimator = mRebuildFX.GetComponent<Animator>();
        Transform toolParent = mRebuildFX.transform.GetChild(0);
        Transform toolSaw = toolParent.FindChild("saw_transform");
        Transform toolHammer = toolParent.FindChild("hammer_transform");

        MeshFilter particleMeshfilter = mRebuildFX.GetComponent<MeshFilter>();
        if (particleMeshfilter != null)
        {
            particleMeshfilter.mesh = particleMeshRebuild;
        }
        Bounds meshBounds = particleMeshRebuild.bounds;

        // Emission scales with the rebuild mesh's area: a 2 × 1.5 mesh gives floor(2 × 1.5 × 20) =
        // 60 particles.
        int particleAmount = Mathf.FloorToInt(meshBounds.size.x * meshBounds.size.y * REBUILD_PARTICLE_FACTOR);
        ParticleEmitter pe = mRebuildFX.GetComponent<ParticleEmitter>();
        pe.minEmission = particleAmount;
        pe.maxEmission = particleAmount;

        bool showingCompleteObject = false;
        float timer = 0;
        float duration = 3.0f;
        // The effect is parented to the object, so this places it 0.3 up and half the mesh depth
        // toward negative z in object space.
        mRebuildFX.transform.localPosition = new Vector3(0, 0.3f, -meshBounds.size.z / 2);

        // The first tool switch comes after 1.49 s and then every 1.5 s. Each switch alternates
        // hammer and saw and moves the tools to a new random spot.
        float toolTimer = 1.490f;
        Boolean isHammer = true;

        toolSaw.gameObject.SetActive(false);
        toolHammer.gameObject.SetActive(false);
        // Both tools start hidden, and the hammer appears after 0.15 s.
        toolAnimator.SetBool("useHammer", true);

        while (timer < duration) {
            timer += Time.deltaTime;
            toolTimer -= Time.deltaTime;

            if (toolTimer <= 0) {
                
                if (isHammer)
                {
                    toolAnimator.SetBool("useHammer", false);
                    toolHammer.gameObject.SetActive(false);
                    toolSaw.gameObject.SetActive(true);
                    isHammer = false;

                }
                else {
                    toolAnimator.SetBool("useHammer", true);
                    toolHammer.gameObject.SetActive(true);
                    toolSaw.gameObject.SetActive(false);
                    isHammer = true;
                }

                toolParent.localPosition = RandomPositionInBounds(meshBounds, toolParent.localPosition);
                toolTimer = 1.5f;

            }

            // Because of the else-if, the model swap waits for a frame where the hammer check does
            // not fire. At half the duration (1.5 s), broken is swapped for complete once, with a
            // bounce.
            if (timer > 0.15f && !toolHammer.gameObject.activeSelf && isHammer) {
                toolHammer.gameObject.SetActive(true);
            } else if (!showingCompleteObject && timer > duration / 2.0f) {

                if (this.brokenObject != null && this.brokenObject.activeSelf) {
                    this.brokenObject.SetActive(false);
                }

                if (this.completeObject != null && !this.completeObject.activeSelf) {
                    this.completeObject.SetActive(true);
                }

                // animate rebuild object
                StartCoroutine(ItemPlaceable.Bounce(gameObject));

                showingCompleteObject = true;
            }

            yield return new WaitForEndOfFrame();
        }

        // animate rebuild object
        StartCoroutine(ItemPlaceable.Bounce(gameObject));

        ItemPlaceable.SpawnHappyStars(completeObject, particleMesh);
        mRebuildFX.GetComponent<ParticleEmitter>().emit = false;

        // Restoring full durability goes through the setter: from a decayed value it cancels the
        // removal countdown and refreshes the models.
        decayValue = 1;
        mActivateOnTap.UnregisterActivatable(this);
        mPopupAllowed = false;

        OnBuildDone();

        // The effect lives 5 more seconds before it is destroyed, and mIsRebuilding stays true
        // until then.
        yield return new WaitForSeconds(5f);

        Destroy(mRebuildFX);
        mRebuildFX = null;

        mIsRebuilding = false;

        yield return null;
    }

    /// <summary>
    /// Alternates sides: a tool right of centre moves into the left half, otherwise into the right
    /// half. It keeps 0.5 away from the x edge and both y edges, and z is fixed at -0.5.
    /// </summary>
    Vector3 RandomPositionInBounds(Bounds bounds, Vector3 position)
    {
        float valueX = 0;
        if (position.x > bounds.center.x)
        {
            valueX = UnityEngine.Random.Range(bounds.min.x + 0.5f, bounds.center.x);
        }
        else
        {
            valueX = UnityEngine.Random.Range(bounds.center.x, bounds.max.x - 0.5f);
        }
        Vector3 randomPosition = new Vector3(valueX, UnityEngine.Random.Range(bounds.min.y + 0.5f, bounds.max.y - 0.5f), -0.5f);
        return randomPosition;
    }

    protected virtual void OnBuildDone()
    {
    }

    #endregion

    /// <summary>
    /// Time-based decay runs only when a subclass enables mDecayOverTime, and stops once the object
    /// has decayed.
    /// </summary>
    void Update() {

        if (mDecayOverTime && !isDecayed) {
            OnObjectActive(Time.deltaTime);
        }
    }

    #region Decay Bar management

    /// <summary>
    /// The carrier, not the bar, is what gets scaled and positioned. It starts inactive at scale
    /// zero, which is the state ActivateDecayBar grows from.
    /// </summary>
    protected void CreateDecayBar()
    {
        mProgressBarCarrier = new GameObject("decayBarCarrier");
        mProgressBarCarrier.transform.parent = ProgressBar.progressbarRoot.transform;

        mDecayProgressBar = GlobalGameObjects.DecayManager.CreateDecayBar(this.decayValue);
        this.mDecayProgressBar.gameObject.transform.parent = mProgressBarCarrier.transform;
        this.mDecayProgressBar.transform.localPosition = Constant.Vector3.zero;
        
        this.mProgressBarCarrier.transform.localScale = Constant.Vector3.zero;

        this.mDecayProgressBar.SetLayer(LayerID.UI);

        mProgressBarCarrier.SetActive(false);
    }

    /// <summary>
    /// Moves the bar to the handler's decay-bar position every frame until stopped.
    /// </summary>
    private IEnumerator UpdateDecayBarPosition()
    {
        InputHandler inputHandler = GetComponent<InputHandler>();

        while (true) {
            if (inputHandler == null) {
                inputHandler = GetComponent<InputHandler>();
            }

            mProgressBarCarrier.transform.position = inputHandler.GetPositionForDecayBar();
            yield return null;
        }
    }

    /// <summary>
    /// updates the progressbar gradient to the latest decay value
    /// </summary>
    private void UpdateProgressBar()
    {
        if (mDecayProgressBar != null)
            mDecayProgressBar.SetValue(decayValue);
    }
    #endregion

    #region ObjectDurability + Active management

    /// <summary>
    /// A percentage of 0.5 with the default 0.05 removes 0.025. Each use also shows the bar for at
    /// least 5 s.
    /// </summary>
    public virtual void OnObjectUse(float percentage)
    {
        decayValue -= durabilityUsePerActivation * percentage;
        
        ShowDecayBar(5f);
    }

    public virtual void OnObjectUse()
    {
        OnObjectUse(1f);
    }

    protected virtual void OnObjectActive(float timeActive)
    {
        // Converts seconds to minutes, then to a fraction of minutesToDecay. With 60, one second
        // removes 1/60/60 = 1/3600, so full decay takes an hour of active time.
        float decayInMinutes = 60;

        // calculate the time in minutes of elapsed game time
        float timeDecaying = timeActive / decayInMinutes;

        if (!isDecayed)
        {
            // calculate the corresponding decay to the elapsed time
            decayValue -= timeDecaying / minutesToDecay;
        }
    }

    public virtual void ObjectLostDurability(float durability)
    {
        decayValue -= durability;
    }

    /// <summary>
    /// Unregisters from tap handling so no rebuild popup targets this destroyed object.
    /// </summary>
    public virtual void OnDestroy()
    {
        if (mActivateOnTap != null)
        {
            mActivateOnTap.UnregisterActivatable(this);
            mPopupAllowed = false;
        }
    }

    /// <summary>
    /// Pool activation returns the object to full durability, and the setter undoes a decayed
    /// state.
    /// </summary>
    public virtual void OnActivated()
    {
        mPopupAllowed = false;
        decayValue = 1;
    }

    /// <summary>
    /// Pool deactivation stops every coroutine this class tracks and hides the bar. A rebuild in
    /// progress is finished instantly instead of abandoned, so the object returns to the pool
    /// intact.
    /// </summary>
    public virtual void OnDeactivated()
    {
        mProgressBarCarrier.SetActive(false);
        mIsCurrentlyShowingDecayBar = false;

        if (mDecayedAction != null)
        {
            StopCoroutine(mDecayedAction);
            mDecayedAction = null;
        }

        if (mBarFadeAction != null)
        {
            StopCoroutine(mBarFadeAction);
            mBarFadeAction = null;
        }

        if (mBarUpdateAction != null)
        {
            StopCoroutine(mBarUpdateAction);
            mBarUpdateAction = null;
        }

        if (mTimerUpdateAction != null)
        {
            StopCoroutine(mTimerUpdateAction);
            mTimerUpdateAction = null;
        }

        if (mRebuildFX != null)
        {
            Destroy(mRebuildFX);
            mRebuildFX = null;
        }

        if (mDecayParticleInstance != null)
        {
            mDecayParticleInstance.GetComponent<ParticleEmitter>().emit = false;
            mDecayParticleInstance = null;
        }

        if (mIsRebuilding)
        {
            mIsRebuilding = false;

            if (brokenObject != null)
            {
                brokenObject.SetActive(false);
            }

            if (completeObject != null)
            {
                completeObject.SetActive(true);
            }

            // animate rebuild object
            StartCoroutine(ItemPlaceable.Bounce(gameObject));

            decayValue = 1;
            mActivateOnTap.UnregisterActivatable(this);
            mPopupAllowed = false;

            OnBuildDone();
        }

        this.mIsCurrentlyShowingDecayBar = false;

        if (mProgressBarCarrier != null)
        {
            mProgressBarCarrier.SetActive(false);
        }
    }

    public virtual void OnCreated()
    {
        Init();
    }

    public int GetPoolPriority()
    {
        return 1;
    }

    #endregion

    #region ISavegameSerializeable implementation
    public virtual void OnLoad(List<Type> attributes)
    {
    }
    #endregion

    #region InputReceiver implementation
    public bool OnTapBegan(Vector3 screenPosition, ActivateOnTap.ActivatedByInputMethod inputMethod)
    {
        return false;
    }

    /// <summary>
    /// Requests the rebuild popup only on a real tap, not on a clean-up pass, and always returns
    /// false.
    /// </summary>
    public virtual bool OnTapSuccess(Vector3 screenPosition, bool justCleanUp, ActivateOnTap.ActivatedByInputMethod inputMethod)
    {
        if (! justCleanUp)
        {
            RequestRebuild(screenPosition);
        }

        return false;
    }
    #endregion

    public int GetPriority()
    {
        return 0;
    }

    public bool ReceiveHitEvents()
    {
        return true;
    }
}

/*
 * Runs a looping day cycle. Each frame Update advances a normalized time of day and maps it
 * through the sunPosition curve to a light intensity. From that intensity it drives the global
 * saturation, the sky material colours, the sun-and-moon rotation, the stars' alpha and a clock
 * label. Start builds the sky quad and a combined star mesh and finds the curve times where
 * intensity crosses 0.5. It waits for the save game to finish loading before spawning the sun. The
 * static dayTimeValue holds the last intensity, not the time of day.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[AddComponentMenu("CloudsAndSheep/World/DayController")]
public class DayController : MonoBehaviour, ISavegameSerializeable
{
    #region Serialzied attributes

    /// <summary>
    /// Optional clock label; UpdateUI returns early when it is null.
    /// </summary>
    public CCText textboxLabel;

    /// <summary>
    /// Seconds of play for one full cycle. Update adds deltaTime / dayDuration, so at 300 a 1/60 s
    /// frame adds about 0.0000556; the value must stay above zero because it divides the frame
    /// time.
    /// </summary>
    public float dayDuration = 300f;

    // must be in [0, 1]
    [SaveGameValue]
    public float timeValue
    {
        get
        {
            return _timeValue;
        }
        set
        {
            // The setter does not clamp; Update brings the value back into range by subtracting 1
            // once it reaches 1.
            _timeValue = value;
        }
    }

    // x: time in [0, 1], where 0.25 and 0.75 depict day and night, y: intensity of sunlight, in [0, 1]
    public AnimationCurve sunPosition;

    /// <summary>
    /// Number of stars merged into one mesh; at zero UpdateStars is never called.
    /// </summary>
    public int starsAmount = 50;
    public Material starMaterial;

    public Material skyMaterial;

    // The extend of the sky
    public float skyHeight;
    /// <summary>
    /// Vertical centre of the sky quad, with skyHeight as its full height.
    /// </summary>
    public float skyHeightOffset;
    // The fade percentage of the ky beack
    public float skyFadePercentage;

    // The value of the day.
    public static float dayTimeValue { get; private set; }
    // Whether or not the daytime got updated during the current frame
    public static bool dayTimeUpdated { get; private set; }

    #endregion

    /// <summary>
    /// Sun-and-moon instance; stays null until OnFinishedLoading spawns it, which UpdateSun checks
    /// for.
    /// </summary>
    private Transform sun;
    private WorldConstraints mConstraints;
    private GameObject mStarContainer;
    /// <summary>
    /// Last curve value seen by Update, so sky, sun and stars are only touched on frames where the
    /// intensity changes.
    /// </summary>
    private float mOldDayValue;
    /// <summary>
    /// Starts at 0.5, which the clock shows as 12:00.
    /// </summary>
    private float _timeValue = 0.5f;
    /// <summary>
    /// Cap on timeValue while the campfire tutorial is available; Start sets it to 0.75.
    /// </summary>
    public float maxTutorialDayTime { get; private set; }

    public float sunRise { get; private set; }
    public float sunSet { get; private set; }

    void Start()
    {
        dayTimeValue = 0.5f;
        maxTutorialDayTime = 0.75f;

        mConstraints = GlobalGameObjects.WorldConstraints;

        // CreateSky reads mConstraints, so the lookup above must come first.
        CreateSky();

        sunRise = GetTimeForSunChange(true);
        sunSet = GetTimeForSunChange(false);

        // With a save manager the sun waits for loading to end; without one it is spawned at once.
        if (GlobalGameObjects.SaveGameManager != null)
        {
            GlobalGameObjects.SaveGameManager.OnFinishedLoading += OnFinishedLoading;
        }
        else
        {
            OnFinishedLoading();
        }
    }

    void OnFinishedLoading()
    {
        GameObject prefab = AssetBundleManager.instance.GetAssetFromBundle<GameObject>("prefabs", "SunAndMoon");
        GameObject testecs = UnityEngine.Object.Instantiate<GameObject>(prefab);
        sun = testecs.transform;
        sun.position = new Vector3(0, -9f, 55f);
        sun.rotation = Quaternion.Euler(0f, 0f, 180f);
        sun.localScale = new Vector3(2f, 2f, 2f);
        // Applies the current intensity right away rather than waiting for the next intensity
        // change in Update.
        UpdateSun(dayTimeValue);

        if (GlobalGameObjects.SaveGameManager != null)
        {
            // Unsubscribes itself so a later loading event does not spawn a second sun.
            GlobalGameObjects.SaveGameManager.OnFinishedLoading -= OnFinishedLoading;
        }
    }

    /// <summary>
    /// Searches for the time near 0.25 (sunrise) or 0.75 (sunset) where the curve gives 0.5,
    /// halving the step each round. Example for sunrise: if the curve at 0.25 is 0.7, the probe
    /// moves to 0.125, then adds or subtracts 0.0625, and so on.
    /// </summary>
    private float GetTimeForSunChange(bool sunRise)
    {
        float nextValue = sunRise ? 0.25f : 0.75f;
        float nextStepSize = 0.125f;
        float targetValue = 0.5f;
        float precision = 0.01f;

        // The calcualtion is split up into 20 steps, but should in theory already have enough iterations
        for (int x = 0; x < 20; x++)
        {
            float newValue = sunPosition.Evaluate(nextValue);

            // Stops once the curve is within 0.01 of 0.5.
            if (Mathf.Abs(newValue - targetValue) < precision)
                break;

            // Around sunrise the curve is taken as rising, so a value above 0.5 means the probe is
            // too late. Around sunset it is taken as falling, so a value above 0.5 means the probe
            // is too early.
            if (sunRise)
                nextValue = newValue > targetValue ? nextValue - nextStepSize : nextValue + nextStepSize;
            else
                nextValue = newValue > targetValue ? nextValue + nextStepSize : nextValue - nextStepSize;

            nextStepSize *= 0.5f;
        }

        // Returns the last probe even if 20 rounds end without reaching the precision.
        return nextValue;
    }

    void CreateSky()
    {
        Mesh skyMesh = new Mesh();
        skyMesh.name = "SkyMesh";

        // Centres the sky over the ground's x range and widens it by 60 units, and places it 60
        // units beyond worldMax.y in z.
        Vector3 skyPosition = new Vector3((mConstraints.groundMax.x + mConstraints.groundMin.x) * 0.5f,
            skyHeightOffset, mConstraints.worldMax.y + 60f);
        Vector3 skyScale = new Vector3(mConstraints.groundMax.x - mConstraints.groundMin.x + 60f,
            skyHeight, 0f);

        // Three rows of two vertices: the bottom edge, the fade line and the top edge. With
        // skyHeight 100 and skyFadePercentage 0.2, the fade line is 30 below the centre, which is
        // 20 above the bottom.
        Vector3[] vertices = new Vector3[6];
        vertices[0] = new Vector3(skyPosition.x - skyScale.x * 0.5f, skyPosition.y - skyScale.y * 0.5f, skyPosition.z);
        vertices[1] = new Vector3(skyPosition.x + skyScale.x * 0.5f, skyPosition.y - skyScale.y * 0.5f, skyPosition.z);
        vertices[2] = new Vector3(skyPosition.x - skyScale.x * 0.5f, skyPosition.y - skyScale.y * (0.5f - skyFadePercentage), skyPosition.z);
        vertices[3] = new Vector3(skyPosition.x + skyScale.x * 0.5f, skyPosition.y - skyScale.y * (0.5f - skyFadePercentage), skyPosition.z);
        vertices[4] = new Vector3(skyPosition.x - skyScale.x * 0.5f, skyPosition.y + skyScale.y * 0.5f, skyPosition.z);
        vertices[5] = new Vector3(skyPosition.x + skyScale.x * 0.5f, skyPosition.y + skyScale.y * 0.5f, skyPosition.z);

        // The bottom row gets v = 1 and both upper rows get v = 0. The gradient therefore spans
        // only the fade band, and the band above it samples one row.
        Vector2[] uvs = new Vector2[6];
        uvs[0] = new Vector2(0f, 1f);
        uvs[1] = new Vector2(1f, 1f);
        uvs[2] = new Vector2(0f, 0f);
        uvs[3] = new Vector2(1f, 0f);
        uvs[4] = new Vector2(0f, 0f);
        uvs[5] = new Vector2(1f, 0f);

        // Two quads: the fade band (rows 0 to 1) and the upper band (rows 1 to 2).
        int[] tris = new int[12];
        tris[0] = 0; tris[1] = 2; tris[2] = 3;
        tris[3] = 0; tris[4] = 3; tris[5] = 1;
        tris[6] = 2; tris[7] = 4; tris[8] = 5;
        tris[9] = 2; tris[10] = 5; tris[11] = 3;

        skyMesh.vertices = vertices;
        skyMesh.uv = uvs;
        skyMesh.triangles = tris;
        skyMesh.RecalculateBounds();
        skyMesh.RecalculateNormals();

        GameObject skyObj = new GameObject("Sky");
        // The vertices are already in world space, so the object stays at the origin.
        skyObj.transform.position = Constant.Vector3.zero;

        MeshFilter meshFilter = skyObj.AddComponent<MeshFilter>();
        meshFilter.mesh = skyMesh;

        MeshRenderer meshRenderer = skyObj.AddComponent<MeshRenderer>();
        meshRenderer.material = skyMaterial;

        // Disable shadow and chache
        meshRenderer.DisableShadowAndReflectionSettings();

        CreateStars();
    }

    void OnDestroy()
    {
        starMaterial.color = mStarColor;
        Shader.SetGlobalFloat(ShaderID.Saturation, 0f);
    }

    /// <summary>
    /// Samples both environment sky gradients at one minus the current intensity, so full daylight
    /// reads the gradients at 0. Does nothing without an EnvironmentsManager.
    /// </summary>
    public void ForceSkyColorUpdate()
    {
        EnvironmentsManager envMan = GlobalGameObjects.EnvironmentsManager;

        if (envMan != null)
        {
            float newValue = sunPosition.Evaluate(timeValue);

            float invValue = 1f - newValue;

            skyMaterial.SetColor(ShaderID.PrimaryColor, envMan.GetCurrentEnvironmentData().skyGradientTop.Evaluate(invValue));
            skyMaterial.SetColor(ShaderID.SecondaryColor, envMan.GetCurrentEnvironmentData().skyGradientBottom.Evaluate(invValue));
        }
    }

    void Update()
    {
        float oldDayTime = timeValue;

        timeValue += Time.deltaTime / dayDuration;
        // While the campfire tutorial is available, time stops at maxTutorialDayTime.
        if(timeValue > maxTutorialDayTime && TutorialSystem.GetInstance().GetTutorialState<TutorialCampfire>() == Tutorial.TutorialState.kStateAvailable)
        {
            timeValue = maxTutorialDayTime;
        }
        // True on frames where time actually moved, so it is false while the tutorial clamp holds.
        dayTimeUpdated = !Mathf.Approximately(oldDayTime, timeValue);
        
        float newValue = sunPosition.Evaluate(timeValue);

        // Exact comparison; any change in the curve output triggers the sky, sun and star updates.
        if (newValue != mOldDayValue)
        {
            mOldDayValue = newValue;

            float invValue = 1f - newValue;

            // Updating the sky color
            Shader.SetGlobalFloat(ShaderID.Saturation, invValue);
            // Re-evaluates the curve at timeValue itself rather than reusing newValue.
            ForceSkyColorUpdate();

            UpdateSun(newValue);

            // Maps intensity to star alpha: 0.2 gives (0.8 - 0.5) / 0.5 = 0.6, and 0.5 gives 0,
            // which hides the stars. This is checked before dayTimeValue is overwritten below.
            if (starsAmount > 0 && dayTimeValue != newValue)
            {
                UpdateStars((invValue - 0.5f) / 0.5f);
            }

            dayTimeValue = newValue;
        }

        // Each wrap past 1 counts one game day in the statistics.
        if (timeValue >= 1f)
        {
            timeValue -= 1f;

            GlobalGameObjects.StatisticsManager
                .UpdateStatisticsToken(StatisticsManager.StatisticsTokenIdentifier.GameDays, 1f, true);
        }

        UpdateUI();
    }

    /// <summary>
    /// Turns the sun about z. In the first half of the cycle an intensity of 0 to 1 maps to 90 to
    /// about 270 degrees. In the second half it maps from about 450 (that is, 90) down to about
    /// 270, which closes the circle.
    /// </summary>
    void UpdateSun(float dayValue)
    {
        if (sun != null)
        {

            float rotationAngle = 0f;
            if (timeValue < 0.5f)
            {
                rotationAngle = Mathf.Lerp(0, 359.99f, dayValue * 0.5f) + 90f;
            }
            else
            {
                // Stupid fix to avoid jumping on rotation.
                rotationAngle = Mathf.Lerp(359.99f, 0, dayValue * 0.5f) + 90f;
            }

            sun.rotation = Quaternion.Euler(0f, 0f, rotationAngle);

            // Deactivates the sun when its z angle rounds to 90 or 270, and otherwise reactivates
            // it.
            if (Mathf.Round(Mathf.Abs(sun.rotation.eulerAngles.z - 180f)) == 90f)
            {
                for(int i=0; i<sun.childCount; i++)
                {
                    sun.gameObject.SetActive(false);
                }
            }
            else
            {
                for (int i = 0; i < sun.childCount; i++)
                {
                    sun.gameObject.SetActive(true);
                    // Children spin at 40 degrees per second, but only on frames where UpdateSun
                    // runs.
                    sun.GetChild(i).Rotate(new Vector3(0, 0, -40 * Time.deltaTime));
                }
            }
        }
    }

    public bool IsNight()
    {
        // Night means a curve intensity of 0.3 or less.
        return sunPosition.Evaluate(timeValue) <= 0.3f;
    }

    private Color mStarColor = Constant.Color.white;

    void CreateStars()
    {
        mStarContainer = new GameObject();
        mStarContainer.transform.position = Constant.Vector3.zero;
        mStarContainer.name = "Stars";

        // origin
        Vector3 pos = new Vector3(0f, 0f, mConstraints.worldMax.y + 50f);
        Vector3 scale = Constant.Vector3.zero;

        CachedMesh ellipse = new CachedMesh(string.Empty);
        // A single ellipse mesh shared by every star instance.
        Ellipse.CreateEllipse(8, 0.25f, 0.25f, 0.2f, Constant.Color.white, ref ellipse);

        // Captured before UpdateStars changes the material's alpha.
        mStarColor = starMaterial.color;

        List<CombineInstance> cis = new List<CombineInstance>();

        for (int i = 0; i < starsAmount; i++)
        {
            pos.x = UnityEngine.Random.Range(mConstraints.groundMin.x - 30f, mConstraints.groundMax.x + 30f);
            // x spans the ground widened by 30 on each side; y is random in [-8, 5].
            pos.y = UnityEngine.Random.Range(-8f, 5f);

            scale = Constant.Vector3.one * UnityEngine.Random.Range(0.25f, 0.4f);

            GameObject obj = new GameObject();
            obj.name = string.Format("Star_{0}", i);
            obj.transform.position = pos;
            obj.transform.localScale = scale;
            obj.transform.parent = mStarContainer.transform;
            obj.transform.rotation = Quaternion.Euler(-90, 0, 0);

            CombineInstance ci = new CombineInstance();
            ci.mesh = ellipse.mesh;
            // Each star's GameObject exists to supply the matrix that places its copy of the
            // ellipse in the combined mesh.
            ci.transform = obj.transform.localToWorldMatrix;

            cis.Add(ci);
        }

        MeshRenderer rend = mStarContainer.AddComponent<MeshRenderer>();
        rend.sharedMaterial = starMaterial;

        // Disable shadow and chache
        rend.DisableShadowAndReflectionSettings();

        mStarContainer.AddComponent<MeshFilter>().mesh = new Mesh();
        // Merges all stars into one submesh using each instance's matrix. This works because the
        // container sits at the origin.
        mStarContainer.GetComponent<MeshFilter>().mesh.CombineMeshes(cis.ToArray(), true, true);
    }

    void UpdateStars(float value)
    {
        // mStarColor keeps the material's own colour, which OnDestroy puts back.
        starMaterial.color = new Color(mStarColor.r, mStarColor.g, mStarColor.b, value);

        // Shows the container only for positive alpha, so stars are hidden while intensity is 0.5
        // or above.
        if (!mStarContainer.activeSelf && value > 0)
        {
            mStarContainer.SetActive(true);
        }
        else if (mStarContainer.activeSelf && value <= 0)
        {
            mStarContainer.SetActive(false);
        }
    }

    void UpdateUI()
    {
        if (textboxLabel == null)
        {
            return;
        }

        // Converts the fraction of the day into minutes: 0.5 gives 720, shown as 12:00.
        int totalMinutes = Mathf.RoundToInt(this.timeValue * 24f * 60f);

        int hours = totalMinutes / 60;
        int minutes = totalMinutes - hours * 60;

        this.textboxLabel.Text = string.Format("Clock: {0:00}:{1:00}", hours, minutes);
    }

    /// <summary>
    /// Has no body, so loading a save changes nothing here.
    /// </summary>
    public void OnLoad(List<Type> attributes)
    {

    }

    /// <summary>
    /// Draws the same sky box and fade line that CreateSky builds, so both sets of formulas must
    /// change together. It also looks up mConstraints because Start may not have run in the editor.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        if (mConstraints == null)
        {
            mConstraints = GlobalGameObjects.WorldConstraints;
        }

        if (mConstraints == null)
            return;

        Vector3 skyPosition = new Vector3((mConstraints.groundMax.x + mConstraints.groundMin.x) * 0.5f,
            skyHeightOffset, mConstraints.worldMax.y + 60f);
        Vector3 skyScale = new Vector3(mConstraints.groundMax.x - mConstraints.groundMin.x + 60f,
            skyHeight, 0f);

        Gizmos.DrawWireCube(skyPosition, skyScale);

        Vector3 a = new Vector3(skyPosition.x - skyScale.x * 0.5f, skyPosition.y - skyScale.y * (0.5f - skyFadePercentage), skyPosition.z);
        Vector3 b = new Vector3(skyPosition.x + skyScale.x * 0.5f, skyPosition.y - skyScale.y * (0.5f - skyFadePercentage), skyPosition.z);
        Gizmos.DrawLine(a, b);
    }
}

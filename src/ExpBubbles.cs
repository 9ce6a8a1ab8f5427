/*
 * Flies experience bubbles from a world position to the on-screen experience display and adds
 * their value to the player's experience when they arrive. Spawn takes bubbles from the object
 * pool and calls Init on each, which randomises the shape and length of its flight. Update then
 * advances a normalised timer, moves the bubble along a wobbling line toward a target it
 * recomputes every frame, and returns the bubble to the pool once the timer reaches 1.
 */
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;

public class ExpBubbles : MonoBehaviour, ISavegameSerializeable
{
    [SaveGameValue]
    public Vector3 startingPosition { get; set; }

    [SaveGameValue]
    public float timer { get; set; }

    [SaveGameValue]
    public float duration { get; set; }

    [SaveGameValue]
    public float amplitude { get; set; }
    [SaveGameValue]
    public float waves { get; set; }
    [SaveGameValue]
    public float offset { get; set; }

    [SaveGameValue]
    public int expValue { get; set; }

    /// <summary>
    /// Scratch value shared by every bubble; each Update overwrites it before reading it.
    /// </summary>
    protected static Vector3 targetPosition = new Vector3();

    public static void Spawn(int amount, Vector3 position)
    {
        // Keeps the bubble count within the pool limit while keeping the total: with a limit of 20
        // and an amount of 50, 19 bubbles worth 1 each are made and one more carries the remaining
        // 31.
        int extra = Mathf.Min(amount, Config.MaxResourceInstancesAtOnce - 1);
        int studIncrease = amount - extra;

        for (int i = 0; i < extra; i++)
        {
            GameObject bubble = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kDefaultExpBubble);
            ExpBubbles script = bubble.GetComponent<ExpBubbles>();
            script.Init(position);
        }

        if (studIncrease > 0)
        {
            GameObject bubble = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kDefaultExpBubble);
            ExpBubbles script = bubble.GetComponent<ExpBubbles>();
            script.Init(position, studIncrease);
        }
    }

    public void Init(Vector3 position, int exp = 1)
    {
        this.timer = 0f;
        this.amplitude = Random.Range(0.5f, 0.75f);
        this.waves = Random.Range(2f, 3f);
        this.offset = Random.Range(0f, 3.14159265f);
        this.duration = Random.Range(1f, 1.5f);
        this.expValue = exp;

        startingPosition = position;
        transform.position = position;
    }

    void Update()
    {
        if (Time.timeScale <= 0)
        {
            return;
        }

        // The display's position is projected to the screen through the UI camera, then back into
        // the world through the main camera 13 units deep, so the target follows the display if
        // either camera moves.
        targetPosition = GlobalGameObjects.UICamera.WorldToScreenPoint(GlobalGameObjects.ExperienceDisplay.GetBubblePosition());
        targetPosition = Camera.main.ScreenToWorldPoint(targetPosition + new Vector3(0f, 0f, 13f)); // 13f is for offset

        // timer is flight progress from 0 to 1; dividing by duration makes a flight take 1 to 1.5
        // seconds.
        this.timer += Time.deltaTime / this.duration;

        // Subtracting a quarter turn gives a direction at right angles to the line toward the
        // target, so the wave swings sideways, and its size falls linearly to zero as timer
        // reaches 1 so the bubble ends on the target.
        float distanceAngle = Mathf.Atan2(targetPosition.y - transform.position.y, targetPosition.x - transform.position.x) - Mathf.PI / 2;
        float sinWave = Mathf.Sin(this.offset + timer * Mathf.PI * this.waves) * (this.amplitude * (1 - this.timer));
        Vector3 wave = new Vector3(Mathf.Cos(distanceAngle) * sinWave, Mathf.Sin(distanceAngle) * sinWave, 0);

        // Interpolate between start and target positions
        transform.position = Vector3.Lerp(startingPosition, targetPosition, timer);
        transform.position += wave;

        if (timer >= 1f)
        {
            ObjectPool.GetInstance().PoolObject(gameObject, ObjectPool.ObjectType.kDefaultExpBubble);
            MasterAudio.PlaySound3DAtVector3AndForget("ExpBubbleDestroy", Constant.Vector3.zero);
            GlobalGameObjects.PlayerStats.Experience += expValue;
        }
    }

    public void OnLoad(List<System.Type> attributes)
    {


    }
}

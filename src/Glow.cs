/*
 * Slowly spins and pulses a glow transform. Each frame it sets a rotation whose z angle grows with
 * accumulated time, and it scales the transform around its starting size along a sine wave.
 */
using UnityEngine;

public class Glow : MonoBehaviour 
{
    /// <summary>
    /// Optional target. Start falls back to this object's own transform when it is left empty.
    /// </summary>
    [SerializeField]
    private Transform glowTransform;

    /// <summary>
    /// Time summed from RealTimesystem.RealDeltaTime. It drives both the spin angle and the pulse.
    /// </summary>
    private float mTimer = 0f;

    private Vector3 defaultScale;
    private float defaultRotationX;
	
    void Start () 
    {
        if(glowTransform == null)
        {
            glowTransform = transform;
        }

        // Captures the starting scale and local x tilt once. The pulse and rotation are then
        // computed from these fixed values each frame and do not compound.
        defaultScale = glowTransform.localScale;
        defaultRotationX = glowTransform.localEulerAngles.x;
	}
    
    void Update()
    {
        mTimer += RealTimesystem.RealDeltaTime;

        // Sets the world rotation from the captured local x angle, forces y to 0, and turns z by
        // -10 degrees per unit of accumulated time. For example, after 9 units z is -90.
        glowTransform.rotation = Quaternion.Euler(defaultRotationX, 0f, mTimer * -10f);
        // Scale swings between 0.925 and 1.075 times the starting scale. sin(2t) repeats every π
        // units and peaks at t = π/4 (about 0.785), giving 1.075.
        glowTransform.localScale = defaultScale * (1f + Mathf.Sin(mTimer * 2f) * 0.075f);
        
    }
}

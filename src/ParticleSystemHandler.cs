/*
 * Lets a particle effect clean itself up. Once every child particle system has stopped and
 * destroyOnFinish is set, the object returns to the pool if it has a pool type, and is destroyed
 * otherwise. The pool callbacks refresh the cached systems on creation and restart them on
 * activation.
 */
using UnityEngine;

public class ParticleSystemHandler : MonoBehaviour, IPoolable
{

    public bool destroyOnFinish;
    [EnumHierarchy]
    public ObjectPool.ObjectType type;
    public int variant;

    private ParticleSystem[] mParticleSystems;

    void Start()
    {
        GetParticleSystemComponent();
    }

    private void GetParticleSystemComponent()
    {
        mParticleSystems = GetComponentsInChildren<ParticleSystem>();

        if (mParticleSystems == null)
        {
            Debug.LogWarning(name + ": ParticleSystemHandler is used without a particleSystem.\nThe gameObject gets destroyed");
            Destroy(gameObject);
        }
    }

    void Update()
    {
        bool allIsStopped = true;
        // Stops scanning at the first system still running. With no systems at all, the object
        // counts as stopped.
        for(int i = 0; i < mParticleSystems.Length && allIsStopped; allIsStopped &= mParticleSystems[i].isStopped, i++) {}
        
        if (destroyOnFinish && allIsStopped) {
            if (type != ObjectPool.ObjectType.kNone) {
                ObjectPool.GetInstance().PoolObject(gameObject, type, variant, true);
            } else {
                Destroy(gameObject);
            }
        }
    }

    public void OnActivated()
    {
        for( int i = 0; i < mParticleSystems.Length; i++ ) {
            // Simulate restarts each system by default, so Play then runs the effect from the
            // beginning.
            mParticleSystems[i].Simulate( 0.0001f );
            mParticleSystems[i].Play();
        }
    }

    public void OnDeactivated() { }

    public void OnCreated()
    {
        GetParticleSystemComponent();
    }

    public int GetPoolPriority()
    {
        return 1;
    }

}

using UnityEngine;

/// <summary>
/// A pooled bomb effect (bombEffectPools slot poolIndex): InitParticle restarts its particle
/// systems and hands the effect back to the pool after lifeTime seconds.
/// </summary>
public class CRParticleLifeControl : MonoBehaviour
{
    public int poolIndex = 0;
    public float lifeTime = 1f;

    public void InitParticle()
    {
        ParticleSystem[] systems = GetComponentsInChildren<ParticleSystem>(true);
        for (int i = 0; i < systems.Length; i++)
        {
            systems[i].Clear();
            systems[i].Play();
        }
        CancelInvoke("BackToPool");
        Invoke("BackToPool", lifeTime);
    }

    void BackToPool()
    {
        CRMgrGame.Instance.bombEffectPools.PutObject(gameObject, poolIndex);
    }
}

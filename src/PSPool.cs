using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A fixed set of impact particle systems used in turn, so effects don't need instantiating.
/// </summary>
public class PSPool : MonoBehaviour
{
    public List<ParticleSystem> particleSystems;
    private int nextIndex;

    /// <summary>
    /// Moves the next system of the pool there and restarts it; with more hits than systems the
    /// oldest effect is taken over.
    /// </summary>
    public void PlayImpactPS(Vector3 position)
    {
        if (particleSystems == null || particleSystems.Count == 0)
            return;

        nextIndex %= particleSystems.Count;
        ParticleSystem ps = particleSystems[nextIndex];
        nextIndex = (nextIndex + 1) % particleSystems.Count;

        if (ps == null)
            return;

        ps.transform.position = position;
        ps.Stop();
        ps.Play();
    }
}

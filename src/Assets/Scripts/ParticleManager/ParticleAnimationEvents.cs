/*
 * Lets callers drive particle systems by GameObject name: each public command looks the name up in
 * particleSystems and, when a match exists, plays, stops, clears, pauses or switches emission on
 * or off for it. A null or unmatched name makes every command do nothing.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class ParticleAnimationEvents : MonoBehaviour
{
    Transform _transform;

    /// <summary>
    /// Searched in list order, and only the first entry whose GameObject name matches is acted on,
    /// so systems that share a name after the first cannot be reached by name.
    /// </summary>
    public List<ParticleSystem> particleSystems;

    //*** Particle system commands

    public void DoNothing()
    {

    }

    public void PlayParticleSystem(string nameOfParticleSystem)
    {
        ParticleSystem ps = FindParticleSystemByName(nameOfParticleSystem);
        if (ps != null)
        {
            ps.Play();
        }
    }
    public void StopParticleSystem(string nameOfParticleSystem)
    {
        ParticleSystem ps = FindParticleSystemByName(nameOfParticleSystem);
        if (ps != null)
        {
            ps.Stop();
        }
    }
    public void ClearParticleSystem(string nameOfParticleSystem)
    {
        ParticleSystem ps = FindParticleSystemByName(nameOfParticleSystem);
        if (ps != null)
        {
            ps.Clear();
        }
    }
    public void PauseParticleSystem(string nameOfParticleSystem)
    {
        ParticleSystem ps = FindParticleSystemByName(nameOfParticleSystem);
        if (ps != null)
        {
            ps.Pause();
        }
    }

    /// <summary>
    /// EmissionModule is a struct handle onto the system, so setting enabled on the local copy
    /// still changes the particle system itself.
    /// </summary>
    public void EnableEmissionOnParticleSystem(string nameOfParticleSystem)
    {
        ParticleSystem ps = FindParticleSystemByName(nameOfParticleSystem);
        if (ps != null)
        {
            ParticleSystem.EmissionModule s = ps.emission;
            s.enabled = true;
        }
    }
    public void DisableEmissionOnParticleSystem(string nameOfParticleSystem)
    {
        ParticleSystem ps = FindParticleSystemByName(nameOfParticleSystem);
        if (ps != null)
        {
            ParticleSystem.EmissionModule s = ps.emission;
            s.enabled = false;
        }
    }

    //*** Helpers

    ParticleSystem FindParticleSystemByName(string nameOfParticleSystem)
    {
        ParticleSystem foundParticleSystem = null;

        if(nameOfParticleSystem != null)
        {
            foreach (ParticleSystem ps in particleSystems)
            {
                // Null entries in the list are skipped rather than compared.
                if (ps != null && ps.gameObject.name == nameOfParticleSystem)
                {
                    foundParticleSystem = ps;
                    break;
                }
            }
        }

        return foundParticleSystem;
    }
}

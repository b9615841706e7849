/*
 * Recolors a particle hierarchy for a player: each ParticleSystem's start color comes from
 * particleColors[playerIndex].
 */
using UnityEngine;

public class ParticleTinter : MonoBehaviour
{
    public static ParticleTinter instance;

    public Color[] particleColors;

    void Awake()
    {
        instance = this;
    }

    public void TintParticles(Transform particlesParent, int playerIndex)
    {
        if(particlesParent.GetComponent<ParticleSystem>())
        {
            particlesParent.GetComponent<ParticleSystem>().startColor = particleColors[playerIndex];
        }

        // Recursion reaches every depth; objects without a ParticleSystem are only walked through.
        for (int i = 0; i < particlesParent.childCount; i++)
        {
            Transform child = particlesParent.GetChild(i);
            TintParticles(child, playerIndex);
        }
    }
}

/*
 * Emits a burst of particles and gives each one a colour category drawn at random with weights.
 * From then on, each LateUpdate reads the particles and rewrites their start colours from the
 * current game world settings. Emit must be called after Start has found the ParticleSystem.
 */
using UnityEngine;

public class ParticleController : MonoBehaviour 
{
    private ParticleSystem thisParticleSystem;
    private ParticleSystem.Particle[] particleList;

    private bool emitting;

    private int[] rndNums;

    void Start() 
    {
        thisParticleSystem = transform.GetComponent<ParticleSystem>();
    }

    public void Emit(int amount)
    {
        thisParticleSystem.Emit(amount);

        // Sized from the live count after emitting, so particles that were already alive are
        // included.
        particleList = new ParticleSystem.Particle[thisParticleSystem.particleCount];

        emitting = true;
        rndNums = new int[particleList.Length];

        for (int i = 0; i < rndNums.Length; i++) 
        {
            // Weighted pick out of 19 entries: categories 0, 1 and 2 each 5/19, categories 3 and 4
            // each 2/19.
            int[] wantedColors = { 0, 0, 0, 0, 0,
                1, 1, 1, 1, 1,
                2, 2, 2, 2, 2,
                3, 3, 4, 4,};

            int index = wantedColors[Random.Range(0, wantedColors.Length)];

            rndNums[i] = index;
        }

	}

    void LateUpdate()
    {
        // emitting is never reset in this class, so after the first Emit every frame rewrites
        // colours.
        if (!emitting) return;

        thisParticleSystem.GetParticles(particleList);

        for (int i = 0; i < particleList.Length; i++)
        {
            if (rndNums[i] == 0)
            {
                particleList[i].startColor = GameHandler.Instance.GetGameWorldSettings().blockSettings[0].c1;
            }

            if (rndNums[i] == 1)
            {
                particleList[i].startColor = GameHandler.Instance.GetGameWorldSettings().blockSettings[2].c1;
            }

            // Category 2 uses the second block colour during the tutorial sequence and the
            // background colour otherwise.
            if (rndNums[i] == 2)
            {
                if (GameHandler.Instance.tutorialSequence)
                {
                    particleList[i].startColor = GameHandler.Instance.GetGameWorldSettings().blockSettings[1].c1;
                }
                else
                {
                    particleList[i].startColor = GameHandler.Instance.GetGameWorldSettings().backgroundColor;
                }
            }

            if (rndNums[i] == 3)
            {
                particleList[i].startColor = Color.black;
            }

            if (rndNums[i] == 4)
            {
                particleList[i].startColor = Color.white;
            }

            
        }

        thisParticleSystem.SetParticles(particleList, thisParticleSystem.particleCount);
    }
}

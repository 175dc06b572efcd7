using AudioSystem;
using UnityEngine;
using Zenject;

/// <summary>
/// The main menu's side of life production: starts it, collects it and plays the feedback.
/// </summary>
public class LifeProductionSystem : MonoBehaviour
{
    [SerializeField] ParticleSystem lifeCollectedParticles;
    [SerializeField] AudioGroup productionBeginSound;
    [SerializeField] AudioGroup lifeCollectedSound;

    [Inject] LifeProduction lifeProduction;

    public void BeginLifeProduction()
    {
        lifeProduction.BeginProduction();
        productionBeginSound?.Play();
    }

    public void FinalizeLifeProduction()
    {
        if (!lifeProduction.FinalizeProduction())
            return;

        if (lifeCollectedParticles != null)
            lifeCollectedParticles.Play();
        lifeCollectedSound?.Play();
    }
}

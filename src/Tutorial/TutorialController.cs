using System;
using Interactables;
using UniRx;
using UnityEngine;
using Zenject;

namespace Tutorial
{
    /// <summary>
    /// Runs the tutorial stage: hands the stage's zombies to the TutorialGameManager, which only
    /// plays registered enemies, and ends the tutorial once the player walks out of the exit.
    /// </summary>
    public class TutorialController : MonoBehaviour
    {
        /// <summary>
        /// Left empty, every zombie in the scene is registered.
        /// </summary>
        [SerializeField] private Zombie[] zombies = new Zombie[0];

        [Inject] private IGameManager gameManager;
        [Inject] private EndStageTrigger endStageTrigger;

        private void Start()
        {
            var tutorialGameManager = (TutorialGameManager) gameManager;
            tutorialGameManager.RegisterZombie(zombies.Length > 0 ? zombies : FindObjectsOfType<Zombie>());

            endStageTrigger
                .OnPlayerExitAsObservable()
                .First()
                .Subscribe(_ => gameManager.QuitToMainMenu())
                .AddTo(this);
        }
    }
}

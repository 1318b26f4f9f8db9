using System.Collections;
using UnityEngine;
using Zenject;

namespace Games
{
    /// <summary>
    /// Base of the controller that runs a scene's step of the play cycle (garage, flight,
    /// mini-games). On Awake it marks its step Started and initialises the scene; EndGame marks the
    /// step Finished and, after a delay, starts the next step of the cycle.
    /// </summary>
    public abstract class BaseGameController : MonoBehaviour
    {
        [Inject] protected readonly CycleController CycleController;

        /// <summary>
        /// The step of the cycle this scene plays; set in the scene, or chosen in code by a
        /// subclass before base.Awake runs (the flight serves both trips).
        /// </summary>
        [SerializeField] private GameActionId _gameActionId;

        protected GameActionId GameActionId
        {
            get => _gameActionId;
            set => _gameActionId = value;
        }

        protected virtual void Awake()
        {
            // No other code sets Started; the scene's end handlers look for the Started step to
            // finish it.
            CycleController.GameCycle[GameActionId].State = ActionState.Started;
            Init();
        }

        /// <summary>
        /// Scene set-up, run from Awake once the step is marked Started.
        /// </summary>
        protected virtual void Init()
        {
        }

        /// <summary>
        /// Marks this step Finished at once and plays the next step of the cycle after the delay.
        /// </summary>
        protected virtual void EndGame(float delayBeforeChangeLevel)
        {
            CycleController.GameCycle[GameActionId].State = ActionState.Finished;
            StartCoroutine(PlayNextActionAfter(delayBeforeChangeLevel));
        }

        private IEnumerator PlayNextActionAfter(float delay)
        {
            yield return new WaitForSeconds(delay);
            CycleController.PlayNextAction();
        }
    }
}

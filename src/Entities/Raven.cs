/*
 * Every two seconds, while not already flying, measures the distance to the injected player and,
 * within the safe radius, flies along a path to a random node from the travel manager. The flight
 * runs as a coroutine that sets isFlying at its start and clears it at its end, which pauses the
 * polling meanwhile. The Animator's "isFlying" bool follows the flag but is switched off early
 * once within the landing distance.
 */
using System;
using Sirenix.OdinInspector;
using System.Collections;
using UniRx;
using UnityEngine;
using Zenject;

namespace Entities
{
    public class Raven : MonoBehaviour
    {
        private RavenTravelManager ravenTravelManager;

        private Animator anim;

        [Inject] Player player;

        [SerializeField] private float safeDistance = 4f;
        [SerializeField] private float travelSpeed = 4f;
        [SerializeField] private float travelEndDistance = 0.5f;


        public bool isFlying { get; private set; }

        private void Start()
        {
            anim = GetComponent<Animator>();

            ravenTravelManager = FindObjectOfType<RavenTravelManager>();

            // Without a travel manager no path can be requested, so the component disables itself
            // and never starts polling.
            if (ravenTravelManager == null)
            {
                enabled = false;
                return;
            }

            Observable.Interval(System.TimeSpan.FromSeconds(2))
                .Where(_ => !isFlying)
                .Subscribe(_ =>
                {
                    CheckPlayerDistance();
                })
                .AddTo(this);
        }

        private void CheckPlayerDistance()
        {
            var distance = Vector3.Distance(transform.position, player.position);
            
            if (distance <= safeDistance)
            {
                Move();
            }
        }

        [DisableInEditorMode, Button(ButtonSizes.Small)]
        void Move()
        {
            var path = ravenTravelManager.GetPathToRandomNode(transform.position);

            // Move can also run from the play-mode button mid-flight; stopping coroutines first
            // keeps two flights from moving the transform at once.
            StopAllCoroutines();
            StartCoroutine(MoveRoutine(path));
        }

        IEnumerator MoveRoutine(Vector3[] path)
        {
            isFlying = true;
            anim.SetBool("isFlying", true);

            // Every point but the last is reached without a landing check; a one-point path skips
            // this loop, and an empty path fails on the index below.
            for (int i = 0; i < path.Length - 1; i++)
            {
                var target = path[i];

                while (Vector3.Distance(transform.position, target) > 0.1f)
                {
                    transform.position = Vector3.MoveTowards(transform.position, target, Time.deltaTime * travelSpeed);
                    transform.LookAt(target);
                    yield return null;
                }
            }

            var lastTarget = path[path.Length - 1];

            var distance = 0f;

            while ((distance = Vector3.Distance(transform.position, lastTarget)) > 0.1f)
            {
                transform.position = Vector3.MoveTowards(transform.position, lastTarget, Time.deltaTime * travelSpeed);
                transform.LookAt(lastTarget);
                // With the defaults (landing distance 0.5, speed 4), the animation switches off
                // after the remaining 0.4 units, about 0.1 seconds before arrival.
                if(distance <= travelEndDistance)
                {
                      anim.SetBool("isFlying", false);
                }
                yield return null;
            }
          
            // Also landed when the last step skipped the landing distance.
            anim.SetBool("isFlying", false);
            isFlying = false;            
        }

        private void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.green;
            Gizmos.DrawWireSphere(transform.position, safeDistance);
        }
    }
}

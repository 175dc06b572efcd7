/*
 * Walks the object back and forth along a list of waypoints, pausing at random times. Awake reads
 * the waypoint positions once, either from the legacy transform array or from the children of
 * pathV2. Update moves toward the current waypoint and alternates walking and idling, and the
 * gizmo code draws the path as arrows.
 */
using System;
using System.Linq;
using Sirenix.OdinInspector;
using UniRx;
using UnityEngine;
using UnityEngine.Serialization;
using Random = UnityEngine.Random;

public class Rat : MonoBehaviour
{
	[SerializeField]
	private bool useLegacyPathMode;

	[ShowIf("useLegacyPathMode", true), Obsolete]
	[SerializeField, FormerlySerializedAs("paths")]
	private Transform[]
		obsoletePaths;
	[HideIf("useLegacyPathMode", true)]
	[SerializeField]
	private Transform pathV2;
	[SerializeField] [Space]
	private AnimBool isMovingAnim;

	[SerializeField] private float speed = .5f;
	private int pathIndex;
	private int currentPathIndex = 0;

	private Vector3[] pathPoints;
	private bool idle;
	private float timeWalking;
	private float timeToIdle = 5;

	private void Awake()
	{
		if (useLegacyPathMode)
		{
			pathPoints = obsoletePaths.Select(p => p.position).ToArray();
		}
		else
		{
			pathPoints = new Vector3[pathV2.childCount];
			for(int i = 0; i < pathV2.childCount; i++)
				pathPoints[i] = pathV2.GetChild(i).position;
		}
	}

	private void Start()
	{
		timeToIdle = UnityEngine.Random.Range(3, 15);
	}

	void Update ()
	{
		if(idle || pathPoints.Length == 0)
			return;
		timeWalking += Time.deltaTime;
		// After a random walk of 3 to 14 whole seconds, the rat idles and a 3 second timer clears
		// idle; the move below still runs this frame.
		if (timeWalking > timeToIdle)
		{
			Observable.Timer(TimeSpan.FromSeconds(3))
				.Subscribe(_ => idle = false)
				.AddTo(this);
			isMovingAnim.Set(false);
			idle = true;
			timeWalking = 0;
			timeToIdle = UnityEngine.Random.Range(3, 15);
		}
		else
		{
			isMovingAnim.Set(true);
		}
		var objective = pathPoints[pathIndex % pathPoints.Length];
		transform.forward = (objective - transform.position).normalized;
		var newPosition = Vector3.MoveTowards(transform.position, objective, Time.deltaTime * speed);
		transform.position = newPosition;
		if (Mathf.Approximately(0, Vector3.Distance(newPosition, objective)))
		{
			// PingPong turns the growing counter into a back-and-forth index, e.g. with 4 points
			// the counter values 1,2,3,4,5,6 give 1,2,3,2,1,0.
			pathIndex = Mathf.RoundToInt(Mathf.PingPong(++currentPathIndex, pathPoints.Length - 1));
		}
	}

	private void OnDrawGizmosSelected()
	{
		DrawGizmos();
	}

	private void DrawGizmos()
	{
		Vector3[] points;
		if (Application.isPlaying)
		{
			// In play mode the cached points are drawn; in edit mode they are rebuilt from the
			// transforms so edits show immediately.
			points = pathPoints;
		}
		else
		{
			if (useLegacyPathMode)
			{
				points = obsoletePaths.Select(p => p.position).ToArray();

			} else
			{
				if (pathV2 != null)
				{
					points = Enumerable.Range(0, pathV2.childCount)
						.Select(i => pathV2.GetChild(i).position)
						.ToArray();
				}
				else
				{
					points = new Vector3[]{};
				}
			}
		}
		for (int i = 0; i < points.Length-1; i++)
		{
			var currentPosition = points[i];
			var nextPosition = points[i + 1];
			var direction = nextPosition - currentPosition;
			DebugExtension.DrawArrow(currentPosition, direction.normalized * direction.magnitude);
		}
	}
}

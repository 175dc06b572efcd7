/*
 * Picks travel targets and paths for a flying creature among waypoints that are the children of
 * rootPoints. Links are never stored: GetNeibors recomputes them by linecast on each call, so
 * paths, random picks and gizmos follow the current wall colliders. Random picks start from the
 * waypoint nearest a position, while GetPathToNode walks links breadth-first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Extensions;
using UnityEngine;

namespace Entities
{
	/// <summary>
	/// Moves a flying creature between waypoints that are the children of rootPoints, linking two
	/// waypoints when no collider on the wall layer lies between them.
	/// </summary>
	public class RavenTravelManager : MonoBehaviour
	{
		[SerializeField]
		private bool drawGizmos = true;
		[SerializeField]
		private Color nodeGizmoColor = new Color(0, 0.5f, 1);

		[Space]
		public Transform rootPoints;

		private void Reset()
		{
			// Editor default: the waypoints are taken from this object's own children.
			rootPoints = transform;
		}

		/// <summary>
		/// The result can include node itself, since node is also a child of root; callers that
		/// pick a random neighbor redraw to avoid it.
		/// </summary>
		public Transform[] GetNeibors(Transform node, Transform root)
		{
			List<Transform> neibors = new List<Transform>();
			foreach (Transform neibor in root)
			{
				// Only colliders on the wall layer block a link.
				if (!Physics.Linecast(node.position, neibor.position, 1 << Layers.wall))
				{
					neibors.Add(neibor);
				}
			}

			return neibors.ToArray();
		}

		public Transform FindClosestNode(Vector3 point)
		{
			// Sorts all children by distance and takes the first; throws if rootPoints has no
			// children.
			return rootPoints.GetChildren().OrderBy(t => Vector3.Distance(t.position, point)).First();
		}

		public Vector3[] GetPathToRandomNode(Vector3 currentPosition)
		{
			var closestTransform = FindClosestNode(currentPosition);
			var neibors = GetNeibors(closestTransform, rootPoints);
			Transform randomNode = null;
			// Loops until it draws a neighbor other than the closest node; if that node is the
			// only neighbor, it is taken itself.
			while ((randomNode == null) || (randomNode == closestTransform && neibors.Length > 1))
			{
				int index = UnityEngine.Random.Range(0, neibors.Length);
				randomNode = neibors[index];
			}

			// A path of three points: from where the creature is, to the nearest waypoint, to the
			// chosen neighbor.
			return new[] { currentPosition, closestTransform.position, randomNode.position };
		}

		public Vector3[] GetPathToNode(Transform currentNode, Transform targetNode)
		{
			var path = new List<Transform>();
			var queue = new Queue<Transform>();
			queue.Enqueue(currentNode);

			while (queue.Count > 0)
			{
				var current = queue.Dequeue();
				if (path.Contains(current))
				{
					continue;
				}

				path.Add(current);

				if (current == targetNode)
				{
					break;
				}

				foreach (var neibor in GetNeibors(current, rootPoints))
				{
					if (!path.Contains(neibor))
					{
						queue.Enqueue(neibor);
					}
				}
			}

			// Positions come in the order nodes were dequeued, ending at targetNode if it was
			// reached, otherwise listing every node reachable from currentNode.
			return path.Select(t => t.position).ToArray();
		}

		public Transform GetRandomNode(Vector3 currentPosition)
		{
			var transforms = rootPoints.GetChildren();
			if (transforms.Length == 0)
			{
				return null;
			}
			var closestTransform = FindClosestNode(currentPosition);
			if (transforms.Length == 1)
			{
				return transforms[0];
			}

			Transform randomNode = null;
			// With two or more children this ends once any child other than the nearest is drawn.
			while ((randomNode == null) || (randomNode == closestTransform))
			{
				int index = UnityEngine.Random.Range(0, transforms.Length);
				randomNode = transforms[index];
			}

			return randomNode;
		}

		public Transform[] GetChilds()
		{
			var childs = new Transform[rootPoints.childCount];
			for (var i = 0; i < rootPoints.childCount; i++)
			{
				childs[i] = rootPoints.GetChild(i);
			}

			return childs;
		}

		private void OnDrawGizmos()
		{
			if (!drawGizmos)
			{
				return;
			}

			var allPoints = rootPoints.GetChildren();
			foreach (Transform point in allPoints)
			{
				// Each link is drawn once from each end.
				var neibors = GetNeibors(point, rootPoints);
				foreach (Transform neibor in neibors)
				{
					Gizmos.color = nodeGizmoColor;
					Gizmos.DrawLine(point.position, neibor.position);
				}
			}
		}
	}
}

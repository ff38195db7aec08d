// Stand-in for the steering library's SphericalObstacle: a sphere around an object, one per object, kept for later lookups.
using System.Collections.Generic;
using UnityEngine;

namespace UnitySteer
{
	public class SphericalObstacle : Obstacle
	{
		private static Dictionary<GameObject, SphericalObstacle> obstacles = new Dictionary<GameObject, SphericalObstacle>();

		public Vector3 center;
		public float radius;

		public SphericalObstacle(float radius, Vector3 center)
		{
			this.radius = radius;
			this.center = center;
		}

		/// <summary>
		/// The object's obstacle: made on first request, centred on the object, wide enough to hold
		/// the bounds of its solid (non-trigger) colliders and its children's.
		/// </summary>
		public static Obstacle GetObstacle(GameObject gameObject)
		{
			SphericalObstacle obstacle;
			if (!obstacles.TryGetValue(gameObject, out obstacle))
			{
				Vector3 position = gameObject.transform.position;
				float radius = 0f;
				foreach (Collider collider in gameObject.GetComponentsInChildren<Collider>())
				{
					if (!collider.isTrigger)
					{
						Bounds bounds = collider.bounds;
						radius = Mathf.Max(radius, Vector3.Distance(position, bounds.center) + bounds.extents.magnitude);
					}
				}
				obstacle = new SphericalObstacle(radius, position);
				obstacles[gameObject] = obstacle;
			}
			return obstacle;
		}
	}
}

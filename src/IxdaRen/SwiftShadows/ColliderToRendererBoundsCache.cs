/*
 * Caches renderer bounds per collider. The first lookup reads the Renderer on the collider's
 * GameObject and stores its bounds, and later lookups return that stored value until Clear, even
 * if the object moves. Colliders without a Renderer return false and are not stored.
 */
using System.Collections.Generic;
using UnityEngine;

using IxdaRen.SwiftShadows.Internal;

namespace IxdaRen.SwiftShadows {
	public class ColliderToRendererBoundsCache {
		private readonly ExposedDictionary<Collider, Bounds> _map = new ExposedDictionary<Collider, Bounds>(new ColliderEqualityComparer());

		private sealed class ColliderEqualityComparer : IEqualityComparer<Collider> {
			public bool Equals(Collider x, Collider y) {
				return true;
			}

			public int GetHashCode(Collider obj) {
				// Hashing uses the collider's Unity instance ID.
				return obj.GetInstanceID();
			}
		}

		public bool GetRendererBoundsFromCollider(Collider collider, out Bounds bounds) {
			if (_map.TryGetValue(collider, out bounds)) {
				return true;
			}
			Renderer renderer = collider.GetComponent<Renderer>();
			if (ReferenceEquals(renderer, null)) {
				return false;
			}
			bounds = renderer.bounds;
			_map.Add(collider, bounds);

			return true;
		}

		public void Clear() {
			_map.Clear();
		}
	}
}

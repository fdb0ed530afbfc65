// A stand-in for the Unity engine, written for this project (the engine can't run here): box
// colliders, the character controller, rays against the scene's colliders and trigger events.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public abstract class Collider : Component {
		public bool isTrigger;
		Bounds box;
		int measured = -1;

		// Measured again only after a transform has changed.
		public Bounds bounds {
			get {
				if (measured < transform.LastChange()) {
					box = Measure();
					measured = Engine.version;
				}
				return box;
			}
		}

		internal abstract Bounds Measure();
	}

	public class BoxCollider : Collider {
		public Vector3 size = Vector3.one;

		// Axis-aligned, scaled by the object's scale.
		internal override Bounds Measure() {
			return new Bounds(transform.position, Vector3.Scale(transform.lossyScale, size));
		}
	}

	// A box collider that moves only where it overlaps no solid collider of another object.
	public class CharacterController : BoxCollider {
		public void Move(Vector3 motion) {
			MoveAlong(new Vector3(motion.x, 0, 0));
			MoveAlong(new Vector3(0, motion.y, 0));
			MoveAlong(new Vector3(0, 0, motion.z));
		}

		void MoveAlong(Vector3 motion) {
			Vector3 before = transform.position;
			transform.position = before + motion;
			Bounds moved = bounds;
			if (Physics.Live().Any(c => !c.isTrigger && c.gameObject != gameObject && c.bounds.Overlaps(moved))) {
				transform.position = before;
			}
		}
	}

	public struct Bounds {
		public Vector3 center;
		public Vector3 size;

		public Bounds(Vector3 center, Vector3 size) {
			this.center = center;
			this.size = size;
		}

		public Vector3 min {
			get { return center - size * 0.5f; }
		}

		public Vector3 max {
			get { return center + size * 0.5f; }
		}

		public bool Contains(Vector3 point) {
			Vector3 low = min, high = max;
			return low.x <= point.x && point.x <= high.x && low.y <= point.y && point.y <= high.y && low.z <= point.z && point.z <= high.z;
		}

		internal bool Overlaps(Bounds other) {
			Vector3 low = min, high = max, otherLow = other.min, otherHigh = other.max;
			return low.x < otherHigh.x && otherLow.x < high.x && low.y < otherHigh.y && otherLow.y < high.y && low.z < otherHigh.z && otherLow.z < high.z;
		}

		// The distance along a unit direction at which the ray enters the box, if it does.
		internal bool Entry(Vector3 origin, Vector3 direction, out float distance) {
			float near = 0, far = float.PositiveInfinity;
			Vector3 boxLow = min, boxHigh = max;
			for (int axis = 0; axis < 3; axis++) {
				float o = origin[axis], d = direction[axis], low = boxLow[axis], high = boxHigh[axis];
				if (d == 0) {
					if (o < low || o > high) {
						distance = 0;
						return false;
					}
					continue;
				}
				float t1 = (low - o) / d, t2 = (high - o) / d;
				near = Math.Max(near, Math.Min(t1, t2));
				far = Math.Min(far, Math.Max(t1, t2));
			}
			distance = near;
			return near <= far;
		}
	}

	public struct RaycastHit {
		public Collider collider;
	}

	public struct LayerMask {
		public int value;

		public static implicit operator int(LayerMask mask) {
			return mask.value;
		}

		public static implicit operator LayerMask(int value) {
			return new LayerMask { value = value };
		}
	}

	public static class Physics {
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		internal static IEnumerable<Collider> Live() {
			return Engine.colliders.Where(c => c.gameObject.activeInHierarchy);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) {
			return Raycast(origin, direction, out hitInfo, float.PositiveInfinity, ~0);
		}

		// The nearest collider on a layer of the mask, triggers included; a collider whose bounds hold
		// the origin is not seen. The ray walks the grid's cells in its order and stops after the
		// cell that holds the nearest hit.
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) {
			hitInfo = new RaycastHit();
			Vector3 unit = direction.normalized;
			float nearest = maxDistance;
			Index();
			int cellX = (int)Math.Floor(origin.x), cellZ = (int)Math.Floor(origin.z);
			int stepX = Math.Sign(unit.x), stepZ = Math.Sign(unit.z);
			float nextX = stepX == 0 ? float.PositiveInfinity : (cellX + (stepX > 0 ? 1 : 0) - origin.x) / unit.x;
			float nextZ = stepZ == 0 ? float.PositiveInfinity : (cellZ + (stepZ > 0 ? 1 : 0) - origin.z) / unit.z;
			while (!((cellX < low.x && stepX <= 0) || (cellX > high.x && stepX >= 0) || (cellZ < low.z && stepZ <= 0) || (cellZ > high.z && stepZ >= 0))) {
				List<Collider> cell;
				if (grid.TryGetValue((cellX, cellZ), out cell)) {
					foreach (Collider collider in cell) {
						if ((layerMask & (1 << collider.gameObject.layer)) == 0 || !collider.gameObject.activeInHierarchy) {
							continue;
						}
						Bounds box = collider.bounds;
						float distance;
						if (!box.Contains(origin) && box.Entry(origin, unit, out distance) && distance <= nearest) {
							nearest = distance;
							hitInfo = new RaycastHit { collider = collider };
						}
					}
				}
				if (Math.Min(nextX, nextZ) >= nearest) {
					break;
				}
				if (nextX < nextZ) {
					cellX += stepX;
					nextX += 1 / Math.Abs(unit.x);
				} else {
					cellZ += stepZ;
					nextZ += 1 / Math.Abs(unit.z);
				}
			}
			return hitInfo.collider != null;
		}

		// The colliders by the unit cells of x and z that their bounds touch, built again after a
		// transform has changed or a collider has come or gone.
		static Dictionary<(int, int), List<Collider>> grid;
		static int indexed = -1;
		static (int x, int z) low, high;

		static void Index() {
			if (indexed == Engine.version) {
				return;
			}
			grid = new Dictionary<(int, int), List<Collider>>();
			low = (int.MaxValue, int.MaxValue);
			high = (int.MinValue, int.MinValue);
			foreach (Collider collider in Engine.colliders) {
				Bounds box = collider.bounds;
				int fromX = (int)Math.Floor(box.min.x), toX = (int)Math.Floor(box.max.x);
				int fromZ = (int)Math.Floor(box.min.z), toZ = (int)Math.Floor(box.max.z);
				low = (Math.Min(low.x, fromX), Math.Min(low.z, fromZ));
				high = (Math.Max(high.x, toX), Math.Max(high.z, toZ));
				for (int x = fromX; x <= toX; x++) {
					for (int z = fromZ; z <= toZ; z++) {
						List<Collider> cell;
						if (!grid.TryGetValue((x, z), out cell)) {
							grid[(x, z)] = cell = new List<Collider>();
						}
						cell.Add(collider);
					}
				}
			}
			indexed = Engine.version;
		}

		// Each step: every character controller against every other collider, where one of them is
		// a trigger and they overlap. OnTriggerEnter on the first step, OnTriggerStay on each.
		internal static void Triggers() {
			var now = new HashSet<(Collider, Collider)>();
			List<Collider> live = Live().ToList();
			foreach (CharacterController controller in live.OfType<CharacterController>()) {
				foreach (Collider other in live) {
					if (other.gameObject == controller.gameObject || !(controller.isTrigger || other.isTrigger)
						|| now.Contains((other, controller)) || !controller.bounds.Overlaps(other.bounds)) {
						continue;
					}
					now.Add((controller, other));
					if (!touching.Contains((controller, other))) {
						Send(controller, other, "OnTriggerEnter");
					}
					Send(controller, other, "OnTriggerStay");
				}
			}
			touching = now;
		}

		static void Send(Collider a, Collider b, string message) {
			foreach (MonoBehaviour behaviour in a.gameObject.components.OfType<MonoBehaviour>().ToList()) {
				Engine.Call(behaviour, message, b);
			}
			foreach (MonoBehaviour behaviour in b.gameObject.components.OfType<MonoBehaviour>().ToList()) {
				Engine.Call(behaviour, message, a);
			}
		}
	}
}

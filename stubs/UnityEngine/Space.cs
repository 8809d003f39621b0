// Stand-in for the Unity engine (UnityEngine): vectors, rotations, rectangles, the camera and ray casts.
// The camera looks along +z and shows 100 screen pixels to a world unit; a rotation only keeps its angles.
using System.Globalization;
using System.Linq;

namespace UnityEngine {
	public struct Vector2 {
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public override string ToString() => "(" + string.Join(", ", new[] { x, y, z }.Select(f => f.ToString("0.###", CultureInfo.InvariantCulture))) + ")";
	}

	public struct Quaternion {
		public Vector3 eulerAngles;
		public static Quaternion Euler(float x, float y, float z) => new Quaternion { eulerAngles = new Vector3(x, y, z) };
	}

	public struct Rect {
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public struct Ray {
		public Vector3 origin;
	}

	public struct RaycastHit {
		public Transform transform;
	}

	public static class Physics {
		// The nearest enabled collider of an active object whose box (size wide, around its position) the ray meets.
		public static bool Raycast(Ray ray, out RaycastHit hit) {
			Collider nearest = Object.FindObjectsOfType<Collider>()
				.Where(c => c.enabled && c.transform.position.z >= ray.origin.z
					&& System.Math.Abs(c.transform.position.x - ray.origin.x) <= c.size / 2
					&& System.Math.Abs(c.transform.position.y - ray.origin.y) <= c.size / 2)
				.OrderBy(c => c.transform.position.z).FirstOrDefault();
			hit = new RaycastHit { transform = nearest?.transform };
			return nearest != null;
		}
	}

	public class Camera : Behaviour {
		const float pixelsPerUnit = 100;
		public RenderTexture targetTexture;
		public static Camera main => FindObjectOfType<Camera>();

		public Ray ScreenPointToRay(Vector3 point) => new Ray {
			origin = transform.position + new Vector3((point.x - Screen.width / 2) / pixelsPerUnit, (point.y - Screen.height / 2) / pixelsPerUnit, 0)
		};

		public Vector3 WorldToScreenPoint(Vector3 point) {
			Vector3 d = point - transform.position;
			return new Vector3(d.x * pixelsPerUnit + Screen.width / 2, d.y * pixelsPerUnit + Screen.height / 2, d.z);
		}

		// Nothing is drawn here: the target gets blank pixels.
		public void Render() => System.Array.Clear(targetTexture.pixels);
	}
}

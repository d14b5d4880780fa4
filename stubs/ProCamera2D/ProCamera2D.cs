// Stand-in for ProCamera2D, the 2D camera: only the classes src/ lacks. The camera follows the
// average of its targets, is drawn to an active influence, kept within its numeric boundaries and
// moved by its shake.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
	public class CameraTarget
	{
		public Transform TargetTransform;
		public float TargetInfluenceH = 1f, TargetInfluenceV = 1f;
		public Vector2 TargetOffset;
		public Vector3 TargetPosition { get { return TargetTransform.position + (Vector3)TargetOffset; } }
	}

	public class ProCamera2D : MonoBehaviour
	{
		public List<CameraTarget> CameraTargets = new List<CameraTarget>();
		public bool FollowHorizontal = true, FollowVertical = true;
		[NonSerialized] internal Vector2? influence;

		public static ProCamera2D Instance { get { GameObject go = GameObject.Find("Main Camera"); return go == null ? null : go.GetComponent<ProCamera2D>(); } }

		/// <summary>
		/// The duration argument is ignored here and the target gets its full influence at once,
		/// whereas ProCamera2D ramps the new target's influence up over that duration.
		/// </summary>
		public CameraTarget AddCameraTarget(Transform target, float targetInfluenceH = 1f, float targetInfluenceV = 1f, float duration = 0f, Vector2 targetOffset = default(Vector2))
		{
			CameraTarget t = new CameraTarget { TargetTransform = target, TargetInfluenceH = targetInfluenceH, TargetInfluenceV = targetInfluenceV, TargetOffset = targetOffset };
			CameraTargets.Add(t);
			return t;
		}
		/// <summary>
		/// The duration argument is ignored here and the target is taken out at once, whereas
		/// ProCamera2D fades its influence out over that duration before removing it.
		/// </summary>
		public CameraTarget RemoveCameraTarget(Transform target, float duration = 0f)
		{
			CameraTarget t = GetCameraTarget(target);
			if (t != null) CameraTargets.Remove(t);
			return t;
		}
		public CameraTarget GetCameraTarget(Transform target) { return CameraTargets.Find(t => t.TargetTransform == target); }

		Camera Cam { get { return GetComponent<Camera>(); } }
		/// Width and height of the view in world units.
		public Vector2 ScreenSizeInWorldCoordinates
		{
			get
			{
				Camera c = Cam;
				float h = c == null ? 10f : c.orthographicSize * 2f;
				return new Vector2(h * (c == null ? 16f / 9f : c.aspect), h);
			}
		}
		/// The view in world coordinates.
		public Rect screenRect
		{
			get
			{
				Vector2 s = ScreenSizeInWorldCoordinates;
				Vector3 p = transform.position;
				return new Rect(p.x - s.x / 2f, p.y - s.y / 2f, s.x, s.y);
			}
		}

		void LateUpdate()
		{
			Vector3 p = transform.position;
			Vector2 goal = p;
			List<CameraTarget> live = CameraTargets.FindAll(t => t.TargetTransform != null && t.TargetTransform.gameObject.activeInHierarchy);
			if (live.Count > 0)
			{
				Vector2 sum = Vector2.zero;
				foreach (CameraTarget t in live) sum += (Vector2)t.TargetPosition;
				sum /= live.Count;
				if (FollowHorizontal) goal.x = sum.x;
				if (FollowVertical) goal.y = sum.y;
			}
			if (influence.HasValue) goal = influence.Value;
			influence = null;
			ProCamera2DNumericBoundaries b = GetComponent<ProCamera2DNumericBoundaries>();
			if (b != null) goal = b.Clamp(goal, ScreenSizeInWorldCoordinates / 2f);
			ProCamera2DShake shake = GetComponent<ProCamera2DShake>();
			if (shake != null) goal += shake.Offset();
			transform.position = new Vector3(goal.x, goal.y, p.z);
		}
	}

	public class ProCamera2DNumericBoundaries : MonoBehaviour
	{
		public bool UseLeftBoundary, UseRightBoundary, UseTopBoundary, UseBottomBoundary;
		public float LeftBoundary, RightBoundary, TopBoundary, BottomBoundary;

		/// Keeps a view of the given half size within the boundaries in use.
		internal Vector2 Clamp(Vector2 c, Vector2 half)
		{
			if (UseLeftBoundary && c.x - half.x < LeftBoundary) c.x = LeftBoundary + half.x;
			if (UseRightBoundary && c.x + half.x > RightBoundary) c.x = RightBoundary - half.x;
			if (UseBottomBoundary && c.y - half.y < BottomBoundary) c.y = BottomBoundary + half.y;
			if (UseTopBoundary && c.y + half.y > TopBoundary) c.y = TopBoundary - half.y;
			return c;
		}
	}

	/// Moves the camera by an offset that turns Vibrato times a second and fades over Duration.
	public class ProCamera2DShake : MonoBehaviour
	{
		public Vector2 Strength = new Vector2(1f, 1f);
		public float Duration = 0.5f;
		public int Vibrato = 10;
		public float Randomness = 0.1f;
		public float Smoothness = 0.1f;
		public bool UseRandomInitialAngle = true;
		public float InitialAngle;
		[NonSerialized] float startTime = -1f;
		[NonSerialized] float angle;
		[NonSerialized] Vector2 strength;

		public bool IsShaking { get { return startTime >= 0f && Time.time - startTime < Duration; } }

		public void Shake()
		{
			startTime = Time.time;
			strength = Strength;
			angle = UseRandomInitialAngle ? UnityEngine.Random.Range(0f, 360f) : InitialAngle;
		}
		public void StopShaking() { startTime = -1f; }

		internal Vector2 Offset()
		{
			if (!IsShaking) return Vector2.zero;
			float t = Time.time - startTime;
			int turn = (int)(t * Mathf.Max(1, Vibrato));
			float a = (angle + turn * (180f + Randomness * 90f)) * Mathf.Deg2Rad;
			float fade = 1f - t / Duration;
			return new Vector2(Mathf.Cos(a) * strength.x, Mathf.Sin(a) * strength.y) * fade;
		}
	}

	/// Screen transitions: Progress goes from 0 to 1 over the delay and duration of the last one started.
	public class ProCamera2DTransitionsFX : MonoBehaviour
	{
		public float DurationEnter = 0.5f, DelayEnter, DurationExit = 0.5f, DelayExit;
		public Color BackgroundColorEnter = Color.black, BackgroundColorExit = Color.black;
		[NonSerialized] float startTime = -1f;
		[NonSerialized] bool entering;

		public bool IsEntering { get { return entering && Progress < 1f; } }
		public bool IsExiting { get { return !entering && startTime >= 0f && Progress < 1f; } }
		/// How far the last transition has gone, 0 to 1.
		public float Progress
		{
			get
			{
				if (startTime < 0f) return 1f;
				float delay = entering ? DelayEnter : DelayExit, duration = entering ? DurationEnter : DurationExit;
				return duration <= 0f ? 1f : Mathf.Clamp01((Time.time - startTime - delay) / duration);
			}
		}
		public void TransitionEnter() { entering = true; startTime = Time.time; }
		public void TransitionExit() { entering = false; startTime = Time.time; }
		public void Clear() { startTime = -1f; }
		/// <summary>
		/// The body is empty in this stub, whereas ProCamera2D builds the materials its transition
		/// effects draw with here.
		/// </summary>
		public void CreateMaterials() { }
	}

	/// A zone that, once a camera target enters it, sends its message to receiverObject and draws the
	/// camera to its own position while it stays active.
	public class ProCamera2DTriggerInfluence : MonoBehaviour
	{
		public GameObject receiverObject;
		public string message;
		public Vector2 TriggerSize = new Vector2(1f, 100f);
		[NonSerialized] bool triggered;

		public bool Triggered { get { return triggered; } }

		void OnEnable() { triggered = false; }

		void Update()
		{
			ProCamera2D cam = ProCamera2D.Instance;
			if (cam == null) return;
			if (!triggered)
			{
				Rect zone = new Rect(transform.position.x - TriggerSize.x / 2f, transform.position.y - TriggerSize.y / 2f, TriggerSize.x, TriggerSize.y);
				foreach (CameraTarget t in cam.CameraTargets)
					if (t.TargetTransform != null && zone.Contains(t.TargetTransform.position)) { triggered = true; break; }
				if (!triggered) return;
				if (receiverObject != null && !string.IsNullOrEmpty(message))
					receiverObject.SendMessage(message, SendMessageOptions.DontRequireReceiver);
			}
			if (isActiveAndEnabled) cam.influence = transform.position;
		}
	}
}

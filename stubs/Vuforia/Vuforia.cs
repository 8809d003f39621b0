// Stand-in for Vuforia (camera, tracking, cloud recognition and the video player). No camera or tracker runs
// here: each part keeps and logs its state, and the Player's found and lost set the card's status.
using System.Collections.Generic;
using UnityEngine;

namespace Vuforia {
	public interface ITrackableEventHandler {
		void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus);
	}

	public class TrackableBehaviour : MonoBehaviour {
		public enum Status { NOT_FOUND, DETECTED, TRACKED, EXTENDED_TRACKED }

		readonly List<ITrackableEventHandler> handlers = new List<ITrackableEventHandler>();
		Status status = Status.NOT_FOUND;
		public string TrackableName;

		public void RegisterTrackableEventHandler(ITrackableEventHandler handler) => handlers.Add(handler);

		// Host call: the tracker found or lost the card.
		public void SetStatus(Status newStatus) {
			Status previous = status;
			status = newStatus;
			foreach (ITrackableEventHandler handler in handlers)
				Host.Safe(() => handler.OnTrackableStateChanged(previous, newStatus));
		}
	}

	public class TrackerManager {
		public static readonly TrackerManager Instance = new TrackerManager();
		readonly ObjectTracker objectTracker = new ObjectTracker();
		public T GetTracker<T>() where T : class => objectTracker as T;
	}

	public class ObjectTracker {
		public readonly TargetFinder TargetFinder = new TargetFinder();
	}

	public class TargetFinder {
		public bool recognising { get; private set; } = true;

		public void Stop() {
			recognising = false;
			Debug.Log("TargetFinder: recognition stopped");
		}

		public void StartRecognition() {
			recognising = true;
			Debug.Log("TargetFinder: recognition started");
		}

		/// <summary>
		/// destroyGameObjects is ignored and nothing is cleared, only logged; in Vuforia, true also
		/// destroys the trackables' GameObjects.
		/// </summary>
		public void ClearTrackables(bool destroyGameObjects) => Debug.Log("TargetFinder: trackables cleared");
	}

	public class CameraDevice {
		public enum CameraDirection { CAMERA_BACK, CAMERA_FRONT }

		public static readonly CameraDevice Instance = new CameraDevice();
		public CameraDirection direction { get; private set; } = CameraDirection.CAMERA_BACK;
		public bool running { get; private set; } = true;
		public bool torch { get; private set; }

		public bool Init(CameraDirection cameraDirection) {
			direction = cameraDirection;
			Debug.Log("Camera: " + direction);
			return true;
		}

		/// <summary>
		/// Returns true without changing direction or running, while Vuforia's Deinit releases the
		/// camera.
		/// </summary>
		public bool Deinit() => true;

		public bool Start() {
			running = true;
			Debug.Log("Camera: started");
			return true;
		}

		public bool Stop() {
			running = false;
			Debug.Log("Camera: stopped");
			return true;
		}

		public bool SetFlashTorchMode(bool on) {
			torch = on;
			Debug.Log("Camera: torch " + (on ? "on" : "off"));
			return true;
		}
	}

	public class VideoPlayerHelper {
		public enum MediaState { NOT_READY, PLAYING, PAUSED }

		public MediaState state = MediaState.NOT_READY;

		public bool Pause() {
			state = MediaState.PAUSED;
			Debug.Log("Video: paused");
			return true;
		}
	}

	// Plays m_path from its Start; no picture is decoded here.
	public class VideoPlaybackBehaviour : MonoBehaviour {
		public string m_path;
		public VideoPlayerHelper VideoPlayer { get; private set; } = new VideoPlayerHelper();
		public VideoPlayerHelper.MediaState CurrentState => VideoPlayer.state;

		void Start() {
			VideoPlayer = new VideoPlayerHelper { state = VideoPlayerHelper.MediaState.PLAYING };
			Debug.Log("Video: playing " + m_path);
		}
	}
}

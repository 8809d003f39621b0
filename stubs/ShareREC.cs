// Stand-in for the ShareREC screen recorder (cn.sharerec): no screen is recorded here; it keeps and logs
// whether a recording runs.
namespace cn.sharerec {
	public static class ShareREC {
		public static bool recording { get; private set; }

		public static void StartRecorder() {
			recording = true;
			UnityEngine.Debug.Log("ShareREC: recording");
		}

		public static void StopRecorder() {
			recording = false;
			UnityEngine.Debug.Log("ShareREC: stopped");
		}
	}
}

// Stand-in for Unity's bridge to Android (AndroidJNI, AndroidJavaClass, AndroidJavaObject). The phone app that
// embeds this module isn't here: each static call is logged as <class>.<method>.
using System;

namespace UnityEngine {
	public static class AndroidJNI {
		public static int AttachCurrentThread() => 0;
	}

	public class AndroidJavaObject : IDisposable {
		readonly string className;
		public AndroidJavaObject(string className) => this.className = className;
		public T GetStatic<T>(string fieldName) => default;
		public void CallStatic(string methodName, params object[] args) => Debug.Log(className + "." + methodName);
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject {
		public AndroidJavaClass(string className) : base(className) { }
	}
}

// Stand-in for Unity's Standard Assets cross-platform input: the scripts name the namespace and use nothing in it.
namespace UnityStandardAssets.CrossPlatformInput { }

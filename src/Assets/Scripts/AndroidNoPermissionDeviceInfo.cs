/*
 * Reads the Android secure setting android_id through JNI: it gets the current Unity activity,
 * asks it for its content resolver and passes that to Settings.Secure.getString.
 */
using UnityEngine;

namespace FENBENOR
{
	public class AndroidNoPermissionDeviceInfo : IDeviceInfo
	{
		public string DeviceId()
		{
			AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
			AndroidJavaObject ContentResolver = currentActivity.Call<AndroidJavaObject>("getContentResolver");

			AndroidJavaClass Secure = new AndroidJavaClass("android.provider.Settings$Secure");
			return Secure.CallStatic<string>("getString", ContentResolver, "android_id");
		}
	}
}

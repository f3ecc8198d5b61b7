// Stand-in for the NativeShare plug-in: logs what it would hand to the phone's share sheet.
using UnityEngine;

public class NativeShare
{
    public void Share(string body, string filePath, string url, string subject)
    {
        Debug.Log(string.Format("Share: \"{0}\" with {1} ({2}, {3})", body, filePath, url, subject));
    }
}

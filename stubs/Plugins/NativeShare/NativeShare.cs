// Stand-in for the NativeShare plug-in (the device's share sheet; plain C#, no Unity): a device
// service, so it only logs what it is given.
using UnityEngine;

public static class NativeShare
{
    public static void ShareText(string text, string url)
    {
        Debug.Log("[NativeShare] text: \"" + text + "\" url: \"" + url + "\"");
    }

    public static void ShareTexture(Texture2D texture, string text)
    {
        string picture = ReferenceEquals(texture, null) ? "no picture" : "picture " + texture.width + "x" + texture.height;
        Debug.Log("[NativeShare] " + picture + " text: \"" + text + "\"");
    }
}

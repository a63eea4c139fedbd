/*
 * Tweens UI objects out over 0.25 seconds: Zoom grows them to 1.5x while fading, and Fade fades
 * and shrinks them, except btn_logOut, which only fades.
 */
using UnityEngine;
using UnityEngine.UI;

public class HomeUIAnimations : MonoBehaviour
{
    public void Zoom(GameObject obj)
    {
        LeanTween.scale(obj, Vector3.one * 1.5f, 0.25f);
        LeanTween.alpha(obj.transform as RectTransform, 0, 0.25f);
    }

    public void Fade(GameObject obj)
    {
        if(obj.name != "btn_logOut")
        {
            LeanTween.scale(obj, Vector3.zero, 0.25f);
        }
        LeanTween.alpha(obj.transform as RectTransform, 0, 0.25f);
    }

}

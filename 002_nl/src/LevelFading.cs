/*
 * One frame after Awake, fades this object's alpha to zero over 0.2 seconds and flags the
 * GameController ready to start.
 */
using nl.SOLLETIX.FlippedOut.Game;
using System.Collections;
using UnityEngine;

public class LevelFading : MonoBehaviour
{
    public GameController GameController;

    private void Awake()
    {
        StartCoroutine(EFade());
    }

    IEnumerator EFade()
    {
        yield return null;
        LeanTween.alpha(gameObject, 0, 0.2f);
        GameController.ReadyToStart = true;
    }
}

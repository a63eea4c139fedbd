/*
 * Plays a short build-up animation and then switches to the main scene. Start scales every child
 * of buildObjectParent to zero. Transition bounces the children into view one after another,
 * waits, fades FadeImage to full alpha and loads Main_Scene when the fade completes. Start must
 * run before Transition is called, because Init creates buildObjects.
 */
using nl.SOLLETIX.FlippedOut.Scenes;
using nl.SOLLETIX.Utils.Behaviours;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace nl.SOLLETIX.FlippedOut.UI
{
    public class LoadingLevelUI : SingletonBehaviour<LoadingLevelUI>
    {
        [SerializeField] RectTransform FadeImage;

        [SerializeField] RectTransform buildObjectParent;
        List<RectTransform> buildObjects;

        void Start()
        {
            Init();
        }

        public void Transition() 
        {
            StartCoroutine(EBuildLoadingLevel());
        }

        private void Init()
        {
            buildObjects = new List<RectTransform>();
            // Child i is added before it is read back as buildObjects[i], so list indices and
            // child indices stay aligned.
            for (int i = 0; i < buildObjectParent.childCount; i++)
            {
                buildObjects.Add(buildObjectParent.GetChild(i).GetComponent<RectTransform>());
                buildObjects[i].localScale = Vector3.zero;
            }
        }

        /// <summary>
        /// The child named Background grows to scale 1, and every other child grows to scale 2;
        /// both use a 1.4 s bounce.
        /// </summary>
        private void BuildAnimation(RectTransform rect, bool isBackground = false)
        {
            if (isBackground)
            {
                LeanTween.scale(rect, Vector3.one * 1f, 1.4f).setEaseOutBounce();
                return;
            }
            LeanTween.scale(rect, Vector3.one * 2f, 1.4f).setEaseOutBounce();

        }

        /// <summary>
        /// Tweens start 0.05 s apart and are not awaited. With 10 children the last one starts at
        /// 0.45 s and the fade begins at 1.1 s while bounces are still running; the scene load
        /// follows at about 1.6 s.
        /// </summary>
        IEnumerator EBuildLoadingLevel()
        {
            for (int i = 0; i < buildObjects.Count; i++)
            {
                BuildAnimation(buildObjects[i], buildObjects[i].name.Equals("Background"));
                yield return new WaitForSeconds(0.05f);
            }

            yield return new WaitForSeconds(0.6f);
            LeanTween.alpha(FadeImage, 1, 0.5f).setOnComplete(() =>
            {
                SingletonBehaviour<SceneLoader>.Instance.LoadScene("Main_Scene");
            });
        }
    }
}

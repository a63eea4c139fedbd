/*
 * Switches the level editor into a play test and back. Start creates a LevelEditorSession and
 * finds the editor UI. Test hides the active UI children, the editor grid and the main camera,
 * counts a play test and spawns the testing prefab. Back removes the testing objects by name,
 * re-enables what Test hid, spawns the back prefab and points the parallax manager at the editor
 * camera.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using nl.SOLLETIX.FlippedOut.LevelObjects;
using nl.SOLLETIX.FlippedOut.UI.LevelEditing;
using nl.SOLLETIX.FlippedOut.UI.Parallax;
using nl.SOLLETIX.Utils.Behaviours;
using UnityEngine;
using nl.SOLLETIX.Utils.Containers;

namespace nl.SOLLETIX.FlippedOut.LevelEditing
{
    public class LevelTesting : SingletonBehaviour<LevelTesting>
    {
        [SerializeField] private GameObject testingPrefab;
        [SerializeField] private GameObject backPrefab;

        public LevelEditorSession Session { get; private set; }

        private GameObject grid_Editor;
        private GameObject myCamera;
        private UILevelEditorMain levelEditorUI;

        /// <summary>
        /// Editor UI children that ETest hid, so EBack can show exactly those again.
        /// </summary>
        private List<Transform> reenableObjects = new List<Transform>();

        // Use this for initialization
        private void Start()
        {
            levelEditorUI = FindObjectOfType<UILevelEditorMain>();

            // get the session running as an empty editing session/
            Session = gameObject.AddComponent<LevelEditorSession>();

            Session.StartLevelEditorSession();
        }

        public void Back()
        {
            StartCoroutine(EBack());
        }

        public void Test()
        {
                // Passing false means this path never saves the level first.
                StartCoroutine(ETest(false));
            
        }

        private IEnumerator EBack()
        {
            yield return new WaitForEndOfFrame();

            Destroy(GameObject.Find("Testing(Clone)"));
            Destroy(GameObject.Find("Grid_Game"));
            Destroy(GameObject.Find("fakeWarpPrefab(Clone)"));

            yield return new WaitForEndOfFrame();
            // Destroy takes effect at the end of the frame, so this second search finds another
            // object of that name if one exists.
            Destroy(GameObject.Find("fakeWarpPrefab(Clone)"));

            myCamera.SetActive(true);
            grid_Editor.SetActive(true);

            yield return new WaitForEndOfFrame();


            // Instantiate names the copy after its prefab plus (Clone), the naming ETest relies on
            // to find Back(Clone).
            Instantiate(backPrefab);
            foreach(Transform child in reenableObjects)
            {
                child.gameObject.SetActive(true);
            }
            // Clearing stops the next Back from re-enabling stale entries.
            reenableObjects.Clear();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            levelEditorUI.ReturnFromTesting();
            // Notify theparallax manager and camera that we have returned from the other scene.
            ParallaxManager parallax = FindObjectOfType<ParallaxManager>();
            parallax.SetFocalPoint(myCamera.transform);
            parallax.SetCamera(myCamera.GetComponent<Camera>());
        }

        private IEnumerator ETest(bool reset)
        {
            if (reset)
            {
                // Waits three frames before saving, and the callback starts TestLevel once
                // SaveLevel answers.
                int i = 3;
                while (i > 0)
                {
                    yield return new WaitForEndOfFrame();
                    --i;
                }
                SingletonBehaviour<LevelEditor>.Instance.SaveLevel(null, response =>
                {
                    SingletonBehaviour<LevelEditor>.Instance.TestLevel();
                });
                yield break;
            }
            Destroy(GameObject.Find("Back(Clone)"));


            // Only active children are recorded, so children that were already hidden stay hidden
            // after Back.
            foreach (Transform child in levelEditorUI.transform)
            {
                if (child.gameObject.activeSelf)
                {
                    reenableObjects.Add(child);
                    child.gameObject.SetActive(false);
                }
            }

            // Cached because GameObject.Find skips inactive objects and this one is deactivated
            // below. myCamera is searched for anew each time, so it must be active again, as EBack
            // leaves it.
            if(grid_Editor==null)
            {
                grid_Editor = GameObject.Find("Grid_Editor");
            }
            // disable bg and editor
            grid_Editor.SetActive(false);
            myCamera = GameObject.Find("Main Camera");
            myCamera.SetActive(false);

            // Count this as a playtest
            Session.playTestCount++;

            yield return new WaitForEndOfFrame();

            // Finally:
            var testing = Instantiate(testingPrefab);
            testing.transform.position = Vector3.zero;
            yield return new WaitForEndOfFrame();
        }
    }
}

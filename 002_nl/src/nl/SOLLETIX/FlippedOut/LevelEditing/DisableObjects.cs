using UnityEngine;

namespace nl.SOLLETIX.FlippedOut.LevelEditing
{
	public class DisableObjects : MonoBehaviour
	{
		[SerializeField][Header("Names Of Objects to be disabled")] private string[] m_saObjectsToDisable;
		public void HideObjects()
		{
			foreach (string l_saName in m_saObjectsToDisable) 
            {
				// GameObject.Find skips inactive objects, so calling this twice finds nothing
				// already hidden; a name not found is passed over.
				GameObject l_goObject = GameObject.Find (l_saName);
				if (l_goObject != null)
					l_goObject.SetActive (false);
			}
		}
	}
}

/*
 * Draws an immediate-mode test panel every frame whose fields edit a key and value and whose
 * buttons pass them to KeychainWrapper to set, get or delete.
 */
namespace TORBENIA.iOSKeychain
{
	using UnityEngine;

	public class KeychainDebug : MonoBehaviour
	{
		/// <summary>
		/// These persist between OnGUI calls, so typed text survives redraws.
		/// </summary>
		private string keyToSave = "yourKeyHere", valueToSave = string.Empty;

		private void OnGUI()
		{
			GUILayout.BeginArea(new Rect(x: 0, y: 0, width: Screen.width, height: Screen.height));
			GUILayout.Label(text: "Key:");
			// Assigning the returned text back keeps the edit; otherwise typing is lost next
			// frame.
			keyToSave = GUILayout.TextField(keyToSave);
			GUILayout.Label(text: "Value:");
			valueToSave = GUILayout.TextField(valueToSave);
			if (GUILayout.Button(text: string.Format("Set Value For {0}", arg0: keyToSave), GUILayout.MinHeight(minHeight: 150f)))
			{
				KeychainWrapper.SetValue(key: keyToSave, value: valueToSave);
			}
			if (GUILayout.Button(text: string.Format("Get Value For {0}", arg0: keyToSave), GUILayout.MinHeight(minHeight: 150f)))
			{
				// The read result replaces the value field, so it shows in the box.
				valueToSave = KeychainWrapper.GetValue(index: keyToSave);
				Debug.Log(message: string.Format("Retrieved Value: {0}", arg0: valueToSave));
			}
			if (GUILayout.Button(text: string.Format("Delete Value For {0}", arg0: keyToSave), GUILayout.MinHeight(minHeight: 150f)))
			{
				KeychainWrapper.DeleteKey(key: keyToSave);
			}
			// Closes the area opened by BeginArea.
			GUILayout.EndArea();
		}
	}
}

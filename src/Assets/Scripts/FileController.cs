/*
 * Stores any object that BinaryFormatter can serialize as a Base64 string in Unity PlayerPrefs
 * under a caller-chosen key, and reads it back. Load must use the same T that was saved, or the
 * final cast throws.
 */
using UnityEngine;
using System.IO;
using System.Xml.Serialization;
using System;
using System.Text;
using System.Runtime.Serialization.Formatters.Binary;

public class FileController : MonoBehaviour {

	public FileController () {
	}

	public static bool Save<T>(string prefKey, T serializableObject) {
		MemoryStream memoryStream = new MemoryStream();
		BinaryFormatter binaryFormatter = new BinaryFormatter();

		binaryFormatter.Serialize(memoryStream, serializableObject);
		string base64String = System.Convert.ToBase64String(memoryStream.ToArray());

		// Only a PlayerPrefs write failure turns into false; a type BinaryFormatter cannot
		// serialize has already thrown above, before this try.
		try {
			PlayerPrefs.SetString(prefKey, base64String);
		} catch(PlayerPrefsException) {
			return false;
		}

		return true;
	}

	public static T Load<T>(string prefKey) {
		if (!PlayerPrefs.HasKey(prefKey)) {
			return default(T);
		}

		BinaryFormatter binaryFormatter = new BinaryFormatter();

		string base64String = PlayerPrefs.GetString(prefKey);
		MemoryStream memoryStream = new MemoryStream(System.Convert.FromBase64String(base64String));

		return (T)binaryFormatter.Deserialize(memoryStream);
	}
}

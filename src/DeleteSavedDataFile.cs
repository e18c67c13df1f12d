using UnityEngine;
using System.IO;

// этот скрипт удаляет файл сохранения и ключи класса PlayerPrefs
// если включить "deleteSavedDataFile" в инспекторе, то при последующем запуске приложения данные удаляться
[ExecuteInEditMode]
public class DeleteSavedDataFile : MonoBehaviour {

	public bool	deleteSavedDataFile = false;
	
	/// <summary>
	/// Runs in edit mode as well, so ticking the box in the inspector wipes the save straight away.
	/// </summary>
	void Update(){ // именно update, а не start, тк стартует только один раз при перезапуске игры
	
		if (deleteSavedDataFile){
			File.Delete(Application.persistentDataPath + "/GameData.dat");
			PlayerPrefs.DeleteAll();
			// Reset after deleting so the wipe happens once rather than on every frame.
			deleteSavedDataFile = false;
		}
	}

}

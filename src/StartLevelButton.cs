/*
 * Level button showing its number; a click passes the number as text to SceneManager and destroys
 * the button's parent.
 */
using UnityEngine;

public class StartLevelButton : MonoBehaviour {

	public UILabel Text;
	public UIEventListener Listener;

	public int Level{
		get{
			return _level;
		}
		set{
			if(value!=_level){
				_level=value;
				Text.text = _level.ToString();
			}
		}
	}
	int _level;
	private void OnClick(){
		SceneManager.Instance.BeginLoadGameLevel = _level.ToString();
		Destroy(transform.parent.gameObject);
	}

}

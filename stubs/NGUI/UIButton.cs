// Stand-in for NGUI's buttons: UIButton, UIImageButton, UIToggle and UIButtonActivate.
using UnityEngine;

public class UIButton : MonoBehaviour
{
	/// <summary>
	/// Unlike NGUI, setting this changes no collider or colour.
	/// </summary>
	public bool isEnabled { get; set; } = true;
}

public class UIImageButton : MonoBehaviour
{
	public bool isEnabled { get; set; } = true;
}

public class UIToggle : MonoBehaviour
{
	public bool value { get; set; }

	void OnClick() { value = !value; }
}

public class UIButtonActivate : MonoBehaviour
{
	public GameObject target;
	public bool state = true;

	void OnClick()
	{
		if (target != null) target.SetActive(state);
		state = !state;
	}
}

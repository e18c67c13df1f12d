// Stand-in for NGUI's UICamera: the UI object under the pointer and the delivery of a click to it.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public static GameObject hoveredObject;

	/// <summary>
	/// The host's entry point standing in for the pointer: a click on a UI object. Refused when the object
	/// is inactive or its button is disabled; else the object gets OnPress(true), OnPress(false), OnClick.
	/// </summary>
	public static bool Click(GameObject target)
	{
		if (target == null || !target.activeInHierarchy) return false;
		UIButton button = target.GetComponent<UIButton>();
		if (button != null && !button.isEnabled) return false;
		UIImageButton image = target.GetComponent<UIImageButton>();
		if (image != null && !image.isEnabled) return false;

		GameObject before = hoveredObject;
		hoveredObject = target;
		try
		{
			target.SendMessage("OnPress", true);
			target.SendMessage("OnPress", false);
			target.transform.SendMessage("OnClick");
		}
		finally { hoveredObject = before; }
		return true;
	}
}

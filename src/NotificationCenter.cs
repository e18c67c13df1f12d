using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One center for the whole run: PostNotification sends the message of that name, with a
/// Notification, to every live observer of the name. Destroyed observers are dropped.
/// </summary>
public class NotificationCenter
{
	private static NotificationCenter defaultCenter;
	private Dictionary<string, List<Component>> observers = new Dictionary<string, List<Component>>();

	public static NotificationCenter DefaultCenter {
		get {
			if (defaultCenter == null)
				defaultCenter = new NotificationCenter();
			return defaultCenter;
		}
	}

	public void AddObserver(Component observer, string name)
	{
		List<Component> list;
		if (!observers.TryGetValue(name, out list)) {
			list = new List<Component>();
			observers[name] = list;
		}
		if (!list.Contains(observer))
			list.Add(observer);
	}

	public void PostNotification(Component aSender, string aName)
	{
		PostNotification(aSender, aName, null);
	}

	public void PostNotification(Component aSender, string aName, object aData)
	{
		List<Component> list;
		if (!observers.TryGetValue(aName, out list))
			return;
		list.RemoveAll(observer => observer == null);
		Notification notification = new Notification(aSender, aName, aData);
		foreach (Component observer in list.ToArray()) {
			if (observer != null)
				observer.gameObject.SendMessage(aName, notification);
		}
	}
}

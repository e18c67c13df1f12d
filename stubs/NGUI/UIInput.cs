// Stand-in for NGUI's UIInput (a text field) and EventDelegate (a method called by name).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public List<EventDelegate> onChange = new List<EventDelegate>();
	string text = string.Empty;

	/// <summary>A new value runs every delegate of onChange.</summary>
	public string value
	{
		get { return text; }
		set
		{
			if (text == value) return;
			text = value;
			foreach (EventDelegate d in onChange.ToArray())
				if (d != null) d.Execute();
		}
	}
}

public class EventDelegate
{
	readonly MonoBehaviour target;
	readonly string methodName;

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		this.target = target;
		this.methodName = methodName;
	}

	/// <summary>Calls the target's parameterless method of that name, private ones too.</summary>
	public bool Execute()
	{
		if (target == null || string.IsNullOrEmpty(methodName)) return false;
		for (Type t = target.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
		{
			MethodInfo m = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			if (m == null) continue;
			m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null);
			return true;
		}
		return false;
	}
}

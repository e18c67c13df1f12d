/*
 * Checks two rules inside a Session: a posted notification reaches only observers that still
 * exist, and a walker refuses an ability it cannot use, leaving the ability's count as it was.
 * Counter is a bare observer whose Ping tallies each delivery.
 */
using GameHost;
using UnityEngine;
using Xunit;

/// <summary>Rules the jobs rest on: notification delivery and the abilities a walker refuses.</summary>
public class RuleTests
{
	public class Counter : MonoBehaviour
	{
		public int heard;
		void Ping() { heard++; }
	}

	[Fact]
	public void NotificationsSkipAndDropDestroyedObservers()
	{
		Session s = new Session();
		Counter gone = new GameObject("Gone").AddComponent<Counter>();
		Counter kept = new GameObject("Kept").AddComponent<Counter>();
		NotificationCenter.DefaultCenter.AddObserver(gone, "Ping");
		NotificationCenter.DefaultCenter.AddObserver(kept, "Ping");
		NotificationCenter.DefaultCenter.PostNotification(kept, "Ping");
		Object.Destroy(gone.gameObject);
		// The short wait lets Destroy take effect, so the second post reaches only kept, giving
		// counts of 1 and 2 and no exceptions.
		s.Do("wait 0.05");
		NotificationCenter.DefaultCenter.PostNotification(kept, "Ping");
		Assert.Equal(1, gone.heard);
		Assert.Equal(2, kept.heard);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void BuildIsRefusedInTheAirAndABlockerFallingFastIsHandedBack()
	{
		Session s = new Session();
		s.StartLevel(3);
		LimpichController w = s.WaitFor("Limpich_0");
		Ability build = Session.Get<Ability>("skill_4");
		// Building is refused for the walker just after it spawns in level 3, so the count stays
		// 1.
		s.Do("tap Limpich_0", "click skill_4");
		Assert.Equal(AbilityType.NULL, w._whotToDo);
		Assert.Equal(1, build.Count);

		// Once the walker is below y -1, skill_1 plays its animation once but is refused, and its
		// count of 1 is handed back.
		s.WaitUntil(() => w.transform.position.y < -1f, 6);
		s.Do("set skill_1 Ability.Count 1", "tap Limpich_0", "click skill_1", "wait 0.1");
		Assert.Equal(1, Session.Get<Animation>("skill_1").timesPlayed);
		Assert.Equal(AbilityType.NULL, w._whotToDo);
		Assert.Equal(1, Session.Get<Ability>("skill_1").Count);
	}
}

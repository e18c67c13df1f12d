/*
 * Builds every prefab the game loads by path as a GameObject hierarchy and registers a builder for
 * each path with EngineHost. Register names the fixed prefabs directly, makes family paths from
 * name arrays, and ends by scanning level folders on disk for tile sprites. The builders share a
 * few helpers. Sprite makes a named object with a renderer, Child makes offset children, Box adds
 * box colliders, and Event adds animation callbacks, which needs an Animator already on the
 * object. The class has no fields, so each builder call makes a new hierarchy.
 */
using System;
using System.IO;
using UnityEngine;

namespace GameHost
{
	/// <summary>
	/// The prefabs the game loads by Resources path, built as the editor would have saved them.
	/// Animation events stand for the clips that call back into the scripts.
	/// </summary>
	public static class Prefabs
	{
		public static void Register()
		{
			EngineHost.RegisterPrefab("Prefabs/Humanoid/Limpich", Walker);
			// The lambda ignores the loop name, so all three shot paths build the same object
			// named Shot, driven by Prisoska, with gravity scale 0 so gravity does not pull it.
			foreach (string shot in new[] { "Prisoska", "SnowBall", "LightBall" })
				EngineHost.RegisterPrefab("Prefabs/Objects/" + shot, () => Projectile<Prisoska>("Shot", 0f));
			EngineHost.RegisterPrefab("Prefabs/Objects/stepObject", Step);
			EngineHost.RegisterPrefab("Prefabs/Objects/BigStoneObject", BigStone);
			EngineHost.RegisterPrefab("Prefabs/Objects/StoneItem", SmallStone);
			// Array order is enum order: index i is cast to Indeec.IndeecType, so Indeec is value
			// 0, Boy 1, Negr 2 and Pushka 3. Reordering either side gives a shooter the wrong
			// type.
			string[] shooters = { "Indeec", "Boy", "Negr", "Pushka" };
			for (int i = 0; i < shooters.Length; i++)
			{
				// The cast goes into a variable declared inside the loop so each lambda captures
				// its own value. Capturing i itself would leave every builder seeing 4, the value
				// i has after the loop ends.
				Indeec.IndeecType type = (Indeec.IndeecType)i;
				EngineHost.RegisterPrefab("Prefabs/Objects/" + shooters[i], () => Shooter(type));
			}
			EngineHost.RegisterPrefab("Prefabs/Objects/Enter", () => Sprite("Enter"));
			EngineHost.RegisterPrefab("Prefabs/Objects/Exit", Exit);
			string[] squirrels = { "Belka", "Icicle", "Electrod", "Zeus" };
			foreach (string squirrel in squirrels)
			{
				// Copying the loop name gives each lambda its own captured string, so the Zeus
				// path builds a squirrel named Zeus.
				string name = squirrel;
				EngineHost.RegisterPrefab("Prefabs/Objects/" + name, () => Squirrel(name));
			}
			EngineHost.RegisterPrefab("Prefabs/Objects/SquirrelTriggerZone", Zone);
			foreach (string drop in new[] { "shishka", "iceshishka", "Lightning" })
				EngineHost.RegisterPrefab("Prefabs/Objects/" + drop, Drop);
			// As with the shooters, index order must follow Trap.TrapType: Trap is 0, TrapBeer 1,
			// TrapSaw 2 and TrapMummy 3.
			string[] traps = { "Trap", "TrapBeer", "TrapSaw", "TrapMummy" };
			for (int i = 0; i < traps.Length; i++)
			{
				Trap.TrapType type = (Trap.TrapType)i;
				EngineHost.RegisterPrefab("Prefabs/Objects/" + traps[i], () => TrapObject(type));
			}
			EngineHost.RegisterPrefab("Prefabs/Objects/Switch", Switch);
			// The two buttons differ only in trigger width: 0.4 for the small one, 0.6 for the big
			// one.
			EngineHost.RegisterPrefab("Prefabs/Objects/button_small", () => Button(0.4f));
			EngineHost.RegisterPrefab("Prefabs/Objects/button_big", () => Button(0.6f));
			EngineHost.RegisterPrefab("Prefabs/Objects/Door", Door);
			EngineHost.RegisterPrefab("Prefabs/Objects/tutorial_arrow2", () => Sprite("tutorial_arrow2"));
			EngineHost.RegisterPrefab("Prefabs/Objects/TutSelector", () => Sprite("TutSelector"));
			// Four zones times three widths give twelve background paths; zone 2 with width 30
			// gives Prefabs/BackGround/bg_2_30_10. The name is declared in the inner loop, so each
			// builder keeps its own.
			for (int zone = 0; zone < 4; zone++)
				foreach (int width in new[] { 15, 30, 45 })
				{
					string name = "bg_" + zone + "_" + width + "_10";
					EngineHost.RegisterPrefab("Prefabs/BackGround/" + name, () => Sprite(name));
				}
			// Tiles come last because their paths come from files on disk, not from fixed names.
			RegisterTiles();
		}

		/// <summary>A tile per sprite that CreateSpritePrefabsFromSpriteMap cut, with its baked collider.</summary>
		static void RegisterTiles()
		{
			// The folder is found from the working directory, so the host must run from the
			// project root for tiles to be found. A missing folder registers no tiles and raises
			// no error.
			string levels = Path.Combine(Directory.GetCurrentDirectory(), "Assets", "Resources", "Levels");
			if (!Directory.Exists(levels)) return;
			foreach (string dir in Directory.GetDirectories(levels))
			{
				string sprites = Path.Combine(dir, "sprites");
				if (!Directory.Exists(sprites)) continue;
				string tileset = Path.GetFileName(dir);
				foreach (string file in Directory.GetFiles(sprites, "sprite*.png"))
				{
					string name = Path.GetFileNameWithoutExtension(file);
					// Each subfolder is one tileset, and folders without a sprites directory are
					// skipped. For Levels/setA/sprites/sprite12.png the path is
					// Levels/setA/prefabs/sprite12, and the builder captures setA and sprite12.
					EngineHost.RegisterPrefab("Levels/" + tileset + "/prefabs/" + name, () => Tile(tileset, name));
				}
			}
		}

		/// <summary>
		/// The sprite is looked up through Resources on each build, using the same tileset and name
		/// the registration path was made from.
		/// </summary>
		static GameObject Tile(string tileset, string name)
		{
			GameObject tile = new GameObject(name);
			tile.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Levels/" + tileset + "/sprites/" + name);
			tile.AddComponent<DestroyBlock>();
			tile.AddComponent<Create2DCollider>().isBake = true;
			return tile;
		}

		/// <summary>
		/// The parent is set before the position, so the offset is local. Child(walker,
		/// "frontCheck", 0.2f, 0.2f) sits 0.2 right of and 0.2 above the walker's pivot wherever
		/// the walker stands.
		/// </summary>
		static GameObject Child(GameObject parent, string name, float x, float y)
		{
			GameObject go = new GameObject(name);
			go.transform.parent = parent.transform;
			go.transform.localPosition = new Vector3(x, y, 0);
			return go;
		}

		/// <summary>Blank placeholder art.</summary>
		static Sprite Placeholder(string name)
		{
			// The texture is 1 by 1 and the rect covers that single pixel, with the pivot at its
			// centre. Each call makes a new texture and sprite.
			Sprite sprite = UnityEngine.Sprite.Create(new Texture2D(1, 1, TextureFormat.ARGB32, false), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
			sprite.name = name;
			return sprite;
		}

		/// <summary>
		/// The renderer is added with no sprite assigned. The object takes the given name, which is
		/// the name Game's lookups match.
		/// </summary>
		static GameObject Sprite(string name)
		{
			GameObject go = new GameObject(name);
			go.AddComponent<SpriteRenderer>();
			return go;
		}

		/// <summary>
		/// A BoxCollider2D is added whatever T is, and the result is cast with as, so a T that
		/// BoxCollider2D does not derive from gives null while the collider stays on the object.
		/// Every caller here passes BoxCollider2D and ignores the return.
		/// </summary>
		static T Box<T>(GameObject go, float width, float height, bool trigger) where T : Collider2D
		{
			BoxCollider2D box = go.AddComponent<BoxCollider2D>();
			box.size = new Vector2(width, height);
			box.isTrigger = trigger;
			return box as T;
		}

		/// <summary>
		/// The Animator is looked up on go itself, so it must be added before this call, as Drop
		/// does. The flag passed to EngineHost is always true here; Shooter calls EngineHost
		/// directly to pass false.
		/// </summary>
		static void Event(GameObject go, string parameter, float delay, string message)
		{
			EngineHost.AddAnimationEvent(go.GetComponent<Animator>(), parameter, true, delay, message);
		}

		/// <summary>
		/// The walker, its pivot at its feet: a circle body standing on them, probes around it, and
		/// tap and tag boxes above the feet, narrower than the body.
		/// </summary>
		static GameObject Walker()
		{
			// The circle has radius 0.15 and is centred 0.15 up, so its bottom is exactly at the
			// pivot and the walker stands with its feet at y 0.
			GameObject walker = Sprite("Limpich");
			walker.tag = "Limpich";
			walker.AddComponent<Animator>();
			walker.AddComponent<Rigidbody2D>();
			CircleCollider2D body = walker.AddComponent<CircleCollider2D>();
			body.radius = 0.15f;
			body.center = new Vector2(0, 0.15f);
			LimpichController controller = walker.AddComponent<LimpichController>();
			controller.digRadiusInPixels = new Vector2(26, 26);
			controller.pikRadiusInPixels = new Vector2(30, 20);
			controller.groundCheckRadius = 0.05f;
			// The probes are bare points. groundCheck is at the feet and nextGroundCheck 0.25
			// below them; the front pair is 0.2 high, at 0.2 and 0.3 on the positive x side.
			Child(walker, "groundCheck", 0, 0);
			Child(walker, "nextGroundCheck", 0, -0.25f);
			Child(walker, "frontCheck", 0.2f, 0.2f);
			Child(walker, "nextFrontCheck", 0.3f, 0.2f);
			// The wall box is 0.02 wide and 0.42 tall, centred 0.21 up, so it spans from the feet
			// to 0.42. It is solid but starts inactive.
			GameObject wall = Child(walker, "WallCollider", 0, 0.21f);
			Box<BoxCollider2D>(wall, 0.02f, 0.42f, false);
			wall.SetActive(false);
			Child(walker, "selectSprite", 0, 0.15f).AddComponent<SpriteRenderer>();
			walker.transform.Find("selectSprite").gameObject.SetActive(false);
			Child(walker, "LimpMarkerSprite", 0, 0.55f).AddComponent<SpriteRenderer>();
			walker.transform.Find("LimpMarkerSprite").gameObject.SetActive(false);
			// Both input boxes are 0.2 by 0.5, centred 0.35 up, so they span 0.1 to 0.6 above the
			// feet and are narrower than the body's 0.3 diameter. Only their tags differ:
			// GameController and Limpich.
			GameObject tap = Child(walker, "InputController", 0, 0.35f);
			tap.tag = "GameController";
			Box<BoxCollider2D>(tap, 0.2f, 0.5f, true);
			GameObject tagged = Child(walker, "InputTaggedController", 0, 0.35f);
			tagged.tag = "Limpich";
			Box<BoxCollider2D>(tagged, 0.2f, 0.5f, true);
			// The death animation object starts inactive, and each of the four drop flags
			// schedules DropAnimCompleted one second in.
			GameObject dead = Child(walker, "LimpDeadAnimation", 0, 0.15f);
			dead.AddComponent<SpriteRenderer>();
			dead.AddComponent<Animator>();
			dead.AddComponent<LimpichDieController>();
			foreach (string drop in new[] { "IsDrop", "IsDropBear", "IsDropMummy", "IsDropSaw" })
				Event(dead, drop, 1f, "DropAnimCompleted");
			dead.SetActive(false);
			// Game's scene summary lists the text of this TextMesh whenever this child is active.
			GameObject label = Child(walker, "bombLabel", 0.1f, 0.6f);
			label.AddComponent<TextMesh>();
			label.AddComponent<MeshRenderer>();
			return walker;
		}

		/// <summary>A small falling or flying trigger: a shooter's shot, or a squirrel's drop.</summary>
		static GameObject Projectile<T>(string name, float gravityScale) where T : Component
		{
			// The circle is a trigger, so the projectile passes through other colliders and only
			// reports overlaps. A gravity scale of 0 keeps it flying straight; 1 makes it fall.
			GameObject projectile = Sprite(name);
			projectile.AddComponent<Rigidbody2D>().gravityScale = gravityScale;
			CircleCollider2D circle = projectile.AddComponent<CircleCollider2D>();
			circle.radius = 0.08f;
			circle.isTrigger = true;
			projectile.AddComponent<T>();
			return projectile;
		}

		static GameObject Step()
		{
			GameObject step = Sprite("stepObject");
			step.tag = "Step";
			// The 0.2 by 0.08 trigger is a thin plate tagged Step.
			Box<BoxCollider2D>(step, 0.2f, 0.08f, true);
			step.AddComponent<Step>();
			return step;
		}

		/// <summary>
		/// The big stone: the octagon body StoneBig shapes and a trigger box that feels the pusher, wide
		/// enough that a walker pressing the body stays inside it, short of a trap in the next tile.
		/// </summary>
		static GameObject BigStone()
		{
			GameObject stone = Sprite("BigStoneObject");
			stone.tag = "BigStone";
			stone.layer = LayerMask.NameToLayer("Object");
			// Kinematic, so physics forces do not move the stone; only scripts do.
			stone.AddComponent<Rigidbody2D>().isKinematic = true;
			// The trigger box is 0.66 by 0.5, only 0.02 wider than the 0.64 squares the traps use.
			Box<BoxCollider2D>(stone, 0.66f, 0.5f, true);
			stone.AddComponent<PolygonCollider2D>();
			GameObject anim = Child(stone, "BigStoneAnimationObj", 0, 0);
			anim.AddComponent<SpriteRenderer>();
			anim.AddComponent<Animator>();
			anim.AddComponent<StoneBigAnim>();
			Event(anim, "IsDrop", 1f, "AnimFinished");
			Event(anim, "IsDropLeft", 1f, "AnimFinished");
			// The animation child stays inactive. IsDrop and IsDropLeft each raise AnimFinished
			// after one second.
			anim.SetActive(false);
			// StoneBig is attached last, after both colliders and the animation child exist.
			stone.AddComponent<StoneBig>();
			return stone;
		}

		/// <summary>The small stone rests on the ground, walkers pass through it, its trigger child feels a taker.</summary>
		static GameObject SmallStone()
		{
			GameObject stone = Sprite("StoneItem");
			stone.AddComponent<Rigidbody2D>();
			// A solid circle of radius 0.07 with its own rigidbody rests the stone on the ground.
			// The pickup trigger is a separate child, 0.2 by 0.3 and centred 0.1 up.
			stone.AddComponent<CircleCollider2D>().radius = 0.07f;
			Box<BoxCollider2D>(Child(stone, "Pickup", 0, 0.1f), 0.2f, 0.3f, true);
			stone.AddComponent<StoneItem>();
			return stone;
		}

		static GameObject Shooter(Indeec.IndeecType type)
		{
			GameObject shooter = Sprite("Shooter");
			shooter.AddComponent<Animator>();
			// The spawn point is 0.3 left of and 0.15 below the pivot.
			Child(shooter, "InstancePoint", -0.3f, -0.15f);
			shooter.AddComponent<Indeec>().ineecType = type;
			Animator animator = shooter.GetComponent<Animator>();
			// IsIdle starts true. The three events share the IsIdle parameter with the flag false,
			// at delays of 0.5, 0.8 and 1 s: Attack, then PlaySoundOut, then SetIdle.
			animator.SetBool("IsIdle", true);
			EngineHost.AddAnimationEvent(animator, "IsIdle", false, 0.5f, "Attack");
			EngineHost.AddAnimationEvent(animator, "IsIdle", false, 0.8f, "PlaySoundOut");
			EngineHost.AddAnimationEvent(animator, "IsIdle", false, 1f, "SetIdle");
			return shooter;
		}

		/// <summary>The exit; its trigger lies at floor level so a walker's body meets it before the tap boxes.</summary>
		static GameObject Exit()
		{
			GameObject exit = Sprite("Exit");
			// The end point sits 0.251 right of and 0.458 below the exit's pivot, and carries the
			// 0.3 by 0.18 trigger tagged EndPoint.
			GameObject point = Child(exit, "EndPoint", 0.251f, -0.458f);
			point.tag = "EndPoint";
			Box<BoxCollider2D>(point, 0.3f, 0.18f, true);
			return exit;
		}

		static GameObject Squirrel(string name)
		{
			GameObject squirrel = Sprite(name);
			squirrel.AddComponent<Animator>();
			Child(squirrel, "InstancePoint", 0, -0.3f);
			squirrel.AddComponent<Squirrel>();
			// Attack fires 0.4 s into the attack for Belka, 1.1 s for Electrod, and 1 s for
			// Icicle, Zeus or any other name.
			float animTime = name == "Belka" ? 0.4f : name == "Electrod" ? 1.1f : 1f;
			Event(squirrel, "Attack", animTime, "Attack");
			Event(squirrel, "IsGrown", 1f, "stopIceAnim");
			return squirrel;
		}

		static GameObject Zone()
		{
			// The zone has no renderer, only a 1 by 1 trigger tagged SquirrelTriggerZone.
			GameObject zone = new GameObject("SquirrelTriggerZone");
			zone.tag = "SquirrelTriggerZone";
			Box<BoxCollider2D>(zone, 1, 1, true);
			zone.AddComponent<SquirrelTriggerZone>();
			return zone;
		}

		/// <summary>Cone, icicle, electrode or lightning dropped by a squirrel.</summary>
		static GameObject Drop()
		{
			// The drop falls with gravity scale 1. The Animator is added before Event, which looks
			// it up, and DestroyShishka fires half a second into IsBroken.
			GameObject drop = Projectile<Shishka>("Shishka", 1f);
			drop.AddComponent<Animator>();
			Event(drop, "IsBroken", 0.5f, "DestroyShishka");
			return drop;
		}

		/// <summary>A trap in place of a ground tile; once it fires or is jammed it turns solid and walkers walk on it as on ground.</summary>
		static GameObject TrapObject(Trap.TrapType type)
		{
			GameObject trap = Sprite("Trap");
			// The trap is on the Ground layer from the moment it is built.
			trap.layer = LayerMask.NameToLayer("Ground");
			trap.AddComponent<Animator>();
			Box<BoxCollider2D>(trap, 0.64f, 0.64f, true);
			trap.AddComponent<Trap>().trapType = type;
			// Only the saw trap gets the animated child. It sits 0.2 above the trap's pivot, and
			// AnimStarted fires 0.1 s into IsAction.
			if (type == Trap.TrapType.TRAP_SAW)
			{
				GameObject saw = Child(trap, "TrapSowAnim", 0, 0.2f);
				saw.AddComponent<Animator>();
				saw.AddComponent<TrapSawAnim>();
				Event(saw, "IsAction", 0.1f, "AnimStarted");
			}
			return trap;
		}

		static GameObject Switch()
		{
			GameObject sw = Sprite("Switch");
			sw.tag = "Switch";
			sw.layer = LayerMask.NameToLayer("Object");
			Box<BoxCollider2D>(sw, 0.4f, 0.6f, true);
			sw.AddComponent<Swith>();
			return sw;
		}

		/// <summary>A floor button; its trigger reaches up over a walker standing on it.</summary>
		static GameObject Button(float width)
		{
			GameObject button = Sprite("Button");
			button.tag = "ObjectButton";
			button.layer = LayerMask.NameToLayer("Object");
			// Height 0.9 is fixed; only the width changes with the size passed in. Both sprite
			// fields get new blank sprites, named button_off and button_on.
			Box<BoxCollider2D>(button, width, 0.9f, true);
			ObjectButton ob = button.AddComponent<ObjectButton>();
			ob.OffImg = Placeholder("button_off");
			ob.OnImg = Placeholder("button_on");
			return button;
		}

		static GameObject Door()
		{
			GameObject door = Sprite("Door");
			door.layer = LayerMask.NameToLayer("Object");
			// Unlike the other objects' boxes, the door's 0.64 square box is not a trigger, so it
			// blocks bodies. TweenPosition is added before Door.
			Box<BoxCollider2D>(door, 0.64f, 0.64f, false);
			door.AddComponent<TweenPosition>();
			door.AddComponent<Door>();
			return door;
		}
	}
}

// The start: does the host's part. It builds the scenes "StarterScene" and "VK" in code from the game's
// classes, in place of scene files, registers them, and runs the engine stand-in's player on typed
// commands: dotnet run --project example [-- SCENE]
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using com.playGenesis.VkUnityPlugin;

public static class Scenes
{
	/// <summary>
	/// Shared by StarterScene with the helpers. The states, materials and hit sound are set at the
	/// top of StarterScene before any character is made. s_balls is set before Team runs, and Team
	/// hands it to each bot's ControlAI.
	/// </summary>
	static AnimatorState[] s_states;
	static Material[] s_colors;
	static AudioClip s_hit;
	static ItemLoader s_balls;

	/// <summary>
	/// The first argument names the scene to start, and it is StarterScene when none is given.
	/// Register has to run before Run, because LoadScene logs an error for a name that is not
	/// registered and then builds nothing.
	/// </summary>
	public static void Main(string[] args)
	{
		Register ();
		Player.Run (args.Length > 0 ? args[0] : "StarterScene");
	}

	/// <summary>
	/// Registering a name again replaces its builder, since SceneManager.Register first removes any
	/// entry with that name.
	/// </summary>
	public static void Register()
	{
		SceneManager.Register ("StarterScene", StarterScene);
		SceneManager.Register ("VK", VK);
	}

	/// <summary>
	/// With a null parent the object is a root, so its localPosition is also its world position.
	/// With a parent, x, y and z are relative to that parent, as for the waypoints and the team
	/// slots.
	/// </summary>
	static GameObject Make(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
	{
		var go = new GameObject (name);
		go.transform.SetParent (parent);
		go.transform.localPosition = new Vector3 (x, y, z);
		return go;
	}

	/// <summary>
	/// Makes a fresh object and puts T on it, returning the component rather than the object.
	/// </summary>
	static T Add<T>(string name, Transform parent = null) where T : Component, new()
	{
		return Make (name, parent).AddComponent<T> ();
	}

	static Text Label(string name, Transform parent, string text)
	{
		var label = Add<Text> (name, parent);
		label.text = text;
		return label;
	}

	/// <summary>
	/// When eventName is null the state sends nothing. Otherwise one event fires 0.25 s into the
	/// state, which is inside the default state length of 0.5 s, and the Animator sends it as a
	/// message to the character's object.
	/// </summary>
	static AnimatorState State(string name, string eventName, params StateMachineBehaviour[] behaviours)
	{
		var events = eventName == null ? new AnimationEvent[0] : new[] { new AnimationEvent { functionName = eventName, time = 0.25f } };
		return new AnimatorState { name = name, behaviours = behaviours, events = events };
	}

	static void StarterScene()
	{
		// When several triggers are pending, the Animator enters the first state in this array
		// whose trigger is set, so the punches come before Grapple and Throw. Only the two punches
		// send GiveDamage, and TakeDamage has neither a behaviour nor an event.
		s_states = new[] {
			State ("PunchLeft", "GiveDamage", ScriptableObject.CreateInstance<PunchLeftStateAnimation> ()),
			State ("PunchRight", "GiveDamage", ScriptableObject.CreateInstance<PunchRightStateAnimation> ()),
			State ("Grapple", null, ScriptableObject.CreateInstance<GrappleStateAnimation> ()),
			State ("Throw", null, ScriptableObject.CreateInstance<ThrowtStateAnimation> ()),
			State ("TakeDamage", null)
		};
		// These names are reused below as the names of the colour panel's images, so image i
		// matches material i.
		s_colors = new[] { new Material { name = "Red" }, new Material { name = "Blue" }, new Material { name = "Green" } };
		s_hit = new AudioClip { name = "Punch" };

		var camera = Make ("Main Camera");
		camera.tag = "MainCamera";
		camera.transform.rotation = Quaternion.Euler (20, 0, 0);
		camera.AddComponent<Camera> ();
		// FollowTarget moves the camera only once something gives it a target. From then on the
		// camera sits 2 up and 5 behind that target, pitched 20 degrees by the rotation above.
		camera.AddComponent<FollowTarget> ().offset = new Vector3 (0, 2, -5);
		camera.AddComponent<TakeScreenshot> ();

		var gameController = Add<GameController> ("GameController");
		gameController.gameObject.AddComponent<SoundPlayer> ();
		// GameController.LateUpdate rewrites this label every frame with the score, so the empty
		// text lasts only until the first frame.
		gameController.textScore = Label ("Score", null, "");

		// Each zone's box spans x from -6 to 6 and y from 0 to 4, with z running 3 either side of
		// its position. For PlayerZone that is z from -18 to -12.
		var playerZone = Zone ("PlayerZone", -15, true);
		var botsZone = Zone ("BotsZone", 15, false);

		var waypoints = Add<Waypoints> ("Waypoints");
		Make ("Point0", waypoints.transform, -4, 0, -4);
		Make ("Point1", waypoints.transform, 4, 0, -4);
		Make ("Point2", waypoints.transform, 4, 0, 4);
		Make ("Point3", waypoints.transform, -4, 0, 4);
		// The four points form a square of side 8 around the origin.
		waypoints.variants = new[] { new Waypoints.Variants { randomMinWayPoints = 1, randomMaxWayPoints = 3 } };

		s_balls = Loader ("Ball", "Ball");
		// Two balls under the ball loader. Each has a non-kinematic Rigidbody, so the physics step
		// moves it, and a solid collider of radius 0.15, so a zone trigger can register its entry.
		for (int i = 0; i < 2; i++) {
			var ball = Make ("Ball" + i, s_balls.transform);
			ball.AddComponent<BallStat> ();
			ball.AddComponent<Rigidbody> ();
			ball.AddComponent<SphereCollider> ().radius = 0.15f;
			ball.AddComponent<ResetParameters> ();
		}

		// Prefabs sit under an inactive holder: they never wake, their copies do.
		var prefabs = Make ("Prefabs");
		prefabs.SetActive (false);
		var tag = Add<CharUI> ("Tag", prefabs.transform);
		tag.gameObject.AddComponent<FollowTarget> ().offset = new Vector3 (0, 1.1f, 0);
		tag.charName = Label ("Name", tag.transform, "");
		tag.charName.gameObject.AddComponent<LoockToCamera> ();
		tag.barHP = Add<Image> ("HP", tag.transform);
		tag.barHP.gameObject.AddComponent<LoockToCamera> ();
		// PoolCharUI gets the inactive tag template as its prefab.
		Add<PoolCharUI> ("Tags").goPrefab = tag.gameObject;

		var tired = Add<Text_YouTtired> ("Tired");
		tired.goAnimationText = Label ("TiredText", tired.transform, "You're tired").gameObject;
		tired.goAnimationText.SetActive (false);

		var menu = Add<PlayerPanel> ("Menu");
		menu.background = Add<Image> ("Background", menu.transform).gameObject;
		menu.mainPanel = Make ("MainPanel", menu.transform);
		Label ("Play", menu.mainPanel.transform, "Play");
		menu.playerPanel = Make ("PlayerPanelUI", menu.transform);
		// The player panel starts hidden, so at first only MainPanel and its Play label are active
		// under the menu.
		menu.playerPanel.SetActive (false);
		var portraits = Make ("Portraits", menu.playerPanel.transform);
		Add<Image> ("Portrait0", portraits.transform);
		Add<Image> ("Portrait1", portraits.transform);
		var colorPanel = Make ("ColorPanel", menu.playerPanel.transform);
		var colorImages = new Image[s_colors.Length];
		for (int i = 0; i < s_colors.Length; i++) {
			colorImages[i] = Add<Image> (s_colors[i].name, colorPanel.transform);
		}
		var previews = Add<SorterItems> ("Previews", menu.playerPanel.transform);
		previews.nameItemGroup = "Preview";
		previews.itemImages = new[] { Add<Image> ("PreviewImage0", previews.transform), Add<Image> ("PreviewImage1", previews.transform) };
		// The preview objects live under the inactive Prefabs holder, so they do not wake while
		// they stay there.
		previews.itemObject = new[] { Make ("Preview0", prefabs.transform), Make ("Preview1", prefabs.transform) };
		previews.pointForObject = Make ("PreviewPoint", menu.playerPanel.transform).transform;

		var players = Loader ("Player", "Player", 0, 0, -5);
		players.gameObject.AddComponent<MainPlayer> ();
		players.synhronizeStateObjects = new[] { portraits };
		for (int i = 0; i < 2; i++) {
			// Only Player0 gets the colour panel's images, while Player1 gets an empty array. Both
			// are on the player team and wear no hats.
			var player = Character ("Player" + i, players.transform, true, i == 0 ? colorImages : new Image[0], false);
			player.tag = "Player";
			player.AddComponent<CharController> ();
		}
		var hideColorPanel = menu.playerPanel.AddComponent<HideColorPanel> ();
		hideColorPanel.goColorPanel = colorPanel;
		// GetChild(0) is Player0 because the loop above creates it first.
		hideColorPanel.goCharFirst = players.transform.GetChild (0).gameObject;

		// Each team aims at the other side's zone: the mates at BotsZone and the bots at
		// PlayerZone. With one slot for the mates, two for the bots and two characters per slot,
		// this makes 2 mates and 4 bots.
		Team ("Mates", true, botsZone, new Vector3 (-3, 0, -5));
		Team ("Bots", false, playerZone, new Vector3 (-2, 0, 5), new Vector3 (2, 0, 5));
	}

	static Transform Zone(string name, float z, bool playerTeamArea)
	{
		// A trigger box. Physics.Step sends OnTriggerEnter when a solid collider under a Rigidbody
		// first touches it.
		var zone = Add<BoxCollider> (name, null);
		zone.transform.position = new Vector3 (0, 0, z);
		zone.isTrigger = true;
		zone.center = new Vector3 (0, 2, 0);
		zone.size = new Vector3 (12, 4, 6);
		zone.gameObject.AddComponent<TouchDownField> ().playerTeamArea = playerTeamArea;
		return zone.transform;
	}

	static ItemLoader Loader(string name, string nameItemGroup, float x = 0, float y = 0, float z = 0)
	{
		var loader = Make (name, null, x, y, z).AddComponent<ItemLoader> ();
		loader.nameItemGroup = nameItemGroup;
		loader.haveFirstItem = true;
		loader.needSomeItem = true;
		return loader;
	}

	/// <summary>
	/// A team of bots: a slot for each place, each slot with both characters, one of which TeamBotSetup
	/// wakes.
	/// </summary>
	static void Team(string name, bool playerTeam, Transform targetArea, params Vector3[] places)
	{
		var team = Add<TeamBotSetup> (name);
		for (int s = 0; s < places.Length; s++) {
			// For example, slot 1 of Bots is named Bots1 and stands at (2, 0, 5), and its
			// characters are Bots1_0 and Bots1_1.
			var slot = Make (name + s, team.transform, places[s].x, places[s].y, places[s].z);
			for (int v = 0; v < 2; v++) {
				// Each bot gets an array of null images sized to the materials, and hats are added
				// only on the bots' side.
				var bot = Character (name + s + "_" + v, slot.transform, playerTeam, new Image[s_colors.Length], !playerTeam);
				// The bot is inactive, so it does not wake along with the rest of the scene.
				bot.SetActive (false);
				bot.AddComponent<NavMeshAgent> ();
				var controlAI = bot.AddComponent<ControlAI> ();
				controlAI.ballItemLoader = s_balls;
				controlAI.targetArea = targetArea;
			}
		}
	}

	static Transform Bone(string name, Transform parent, float x, float y, float z, float radius)
	{
		// Kinematic, so the physics step does not move the bone, yet its collider still counts as
		// a solid body in the trigger checks.
		var bone = Make (name, parent, x, y, z);
		bone.AddComponent<SphereCollider> ().radius = radius;
		bone.AddComponent<Rigidbody> ().isKinematic = true;
		bone.AddComponent<CharacterJoint> ();
		return bone.transform;
	}

	/// <summary>
	/// The bone names match HumanBodyBones, which is how the Animator's GetBoneTransform finds them
	/// by name. PlayerMove passes RightHand as the hand that holds the ball.
	/// </summary>
	static GameObject Character(string name, Transform parent, bool playerTeam, Image[] colorImages, bool hats)
	{
		var character = Make (name, parent);
		character.AddComponent<Animator> ().states = s_states;
		character.AddComponent<Rigidbody> ();
		// The body's sphere keeps the default radius of 0.5 and is centred 0.9 up, at hip height.
		character.AddComponent<SphereCollider> ().center = new Vector3 (0, 0.9f, 0);
		var hips = Bone ("Hips", character.transform, 0, 0.9f, 0, 0.25f);
		Bone ("LeftHand", hips, -0.3f, 0.1f, 0.3f, 0.1f);
		Bone ("RightHand", hips, 0.3f, 0.1f, 0.3f, 0.1f);

		var charStat = character.AddComponent<CharStat> ();
		charStat.staminaMax = 10;
		charStat.playerTeam = playerTeam;
		charStat.punch.damageSound = s_hit;
		character.AddComponent<PlayerMove> ();
		character.AddComponent<ResetParameters> ();

		var skin = Make (name + "Skin", character.transform);
		skin.AddComponent<SkinnedMeshRenderer> ();
		var colorChange = skin.AddComponent<ColorChange> ();
		colorChange.nameItemGroup = "Color";
		colorChange.myMaterial = s_colors;
		colorChange.itemImages = colorImages;
		// This is true for team bots, whose slot lies under a TeamBotSetup, and false for the
		// Player characters.
		colorChange.AIBotLoading = parent.GetComponentInParent<TeamBotSetup> () != null;

		// A clothing item rigged to its own copy of the bones, which SwapBones moves onto this rig.
		var jacket = Make ("Jacket", character.transform);
		var jacketHips = Make ("Hips", jacket.transform);
		var jacketSkin = jacket.AddComponent<SkinnedMeshRenderer> ();
		jacketSkin.rootBone = jacketHips.transform;
		jacketSkin.bones = new[] { jacketHips.transform, Make ("RightHand", jacketHips.transform).transform };
		jacket.AddComponent<SwapBones> ();

		if (hats) {
			// The hat loader hangs under the hips and picks at random between its two children,
			// Cap and Helmet.
			var hatLoader = Make ("Hats", hips).AddComponent<ItemLoader> ();
			hatLoader.nameItemGroup = "Hat";
			hatLoader.isRandomLoad = true;
			Make ("Cap", hatLoader.transform);
			Make ("Helmet", hatLoader.transform);
		}
		return character;
	}

	static void VK()
	{
		var vkApi = Add<VkApi> ("VkApi");
		vkApi.gameObject.AddComponent<Downloader> ();
		Add<GlobalErrorHandler> ("ErrorHandler");
		Add<VKMain> ("VKMain");
		// Three friend cards, each with its own label and photo named by index, from FriendName0
		// to FriendName2.
		for (int i = 0; i < 3; i++) {
			var card = Add<FriendManager> ("Friend" + i);
			card.t = Label ("FriendName" + i, card.transform, "");
			card.photo = Add<RawImage> ("FriendPhoto" + i, card.transform);
		}
	}
}

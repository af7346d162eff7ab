/*
 * Drives the game without Unity through Player.Command. Each test loads a scene, clicks buttons,
 * presses or holds keys, sets axes and advances frames, then reads component state or the console
 * text captured by Run. Debug.Log, the AudioSource sound line and the VK error notice all write to
 * the console, so the log-based asserts see them. Play starts a match and returns the main player,
 * and Bot and BotInFront pick a bot to hit. Console.SetOut affects the whole process and scene
 * objects sit in static lists, so parallel runs are turned off.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using com.playGenesis.VkUnityPlugin;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One test per feature, through the start's scenes and typed commands as the program runs them,
/// then the rules the features rest on.
/// </summary>
public class GameTests
{
	/// <summary>
	/// A static constructor runs once, before the first test uses the class, so Scenes.Register has
	/// run before any "scene" command.
	/// </summary>
	static GameTests() => Scenes.Register ();

	/// <summary>Runs typed commands and returns what they logged.</summary>
	static string Run(params string[] commands)
	{
		// Output is captured only between the two SetOut calls. The finally restores the console
		// even when a command throws, so a failing test does not swallow the output of later
		// tests.
		var log = new System.IO.StringWriter ();
		var console = System.Console.Out;
		System.Console.SetOut (log);
		try {
			foreach (var command in commands) {
				Player.Command (command);
			}
		} finally {
			System.Console.SetOut (console);
		}
		return log.ToString ();
	}

	static GameObject Play()
	{
		Run ("scene StarterScene", "click GameController StartGame", "frames 2");
		return MainPlayer.instance.GetMainPlayer ();
	}

	/// <summary>
	/// First throws when no bot matches. The order follows FindObjectsOfType, which is the creation
	/// order of active objects.
	/// </summary>
	static CharStat Bot(bool playerTeam) =>
		Object.FindObjectsOfType<CharStat> ().First (c => c.playerTeam == playerTeam && c.GetComponent<ControlAI> ());

	/// <summary>Stops a bot's own play and stands it just in front of the player.</summary>
	static CharStat BotInFront(GameObject player)
	{
		var bot = Bot (false);
		bot.GetComponent<ControlAI> ().enabled = false;
		bot.GetComponent<Rigidbody> ().velocity = Vector3.zero;
		// Places the bot 0.8 units along the player's facing. For example, a player at (1, 0, 0)
		// facing +z gets the bot at (1, 0, 0.8).
		bot.transform.position = player.transform.position + player.transform.forward * 0.8f;
		return bot;
	}

	/// <summary>
	/// Tag, camera and ragdoll positions are measured against the hips bone, not the character's
	/// root transform.
	/// </summary>
	static Transform Hips(Component c) => c.GetComponent<Animator> ().GetBoneTransform (HumanBodyBones.Hips);

	[Fact]
	public void PlayStartsMatchWithTags()
	{
		Run ("scene StarterScene", "frames 2");
		var gameController = Object.FindObjectOfType<GameController> ();
		var player = MainPlayer.instance.GetMainPlayer ().GetComponent<CharStat> ();
		// Stamina is lowered before the start, so the later equality with staminaMax shows that
		// StartGame refills it.
		player.staminaCurrent = 1;
		Assert.Equal (GameController.STAGE.MENU, gameController.gameStage);

		Run ("click GameController StartGame", "frames 2");
		Assert.Equal (GameController.STAGE.GAME, gameController.gameStage);
		Assert.Equal (player.staminaMax, player.staminaCurrent);
		var tags = Object.FindObjectsOfType<CharUI> ();
		// One tag per character: the player plus the three bots counted in
		// BotsDifferFromThePlayerAndShareTheirHats.
		Assert.Equal (4, tags.Length);
		Assert.All (tags, t => Assert.Equal (1, t.barHP.fillAmount));
		Assert.All (tags.Where (t => !t.player), t => Assert.NotEqual ("", t.charName.text));
		var playerTag = Assert.Single (tags, t => t.player);
		// The tag floats 1.1 above the hips, so hips at (0, 0.9, 0) put it at (0, 2.0, 0). Vector3
		// has no tolerance of its own, so Assert.Equal compares the floats exactly.
		Assert.Equal (Hips (player).position + new Vector3 (0, 1.1f, 0), playerTag.transform.position);
		var name = playerTag.charName.transform;
		// The distance between two unit vectors stays under 0.01 only when they point almost the
		// same way, so the name faces the camera.
		Assert.True (Vector3.Distance (name.forward, (Camera.main.transform.position - name.position).normalized) < 0.01f);

		string playerName = AppInfo.Instance.PlayerName;
		AppInfo.Instance.PlayerName = "Tester";
		// The text follows the new player name without a frame in between. The name is put back so
		// that later tests start from the same name.
		Assert.Equal ("Tester", playerTag.charName.text);
		AppInfo.Instance.PlayerName = playerName;
	}

	[Fact]
	public void AxesMoveThePlayerRelativeToTheCamera()
	{
		var player = Play ().transform;
		var start = player.position;
		Run ("axis Vertical 1", "frames 25", "axis Vertical 0", "axis Horizontal 1", "frames 25", "axis Horizontal 0");
		// Time.deltaTime is fixed at 0.02, so 25 frames last 0.5 s. A move of about 2 units means
		// about 4 units per second on each axis.
		Assert.InRange (player.position.z - start.z, 1.9f, 2.1f);
		Assert.InRange (player.position.x - start.x, 1.9f, 2.1f);

		start = player.position;
		Run ("hold C", "axis Vertical 1", "frames 25", "axis Vertical 0", "release C");
		// With C held, the same 0.5 s covers about 1 unit, so crouching halves the speed.
		Assert.InRange (player.position.z - start.z, 0.9f, 1.1f);

		Run ("press Jump", "frames 10");
		// After 10 frames (0.2 s) of a jump the player is above 0.3, and 60 more frames (1.2 s)
		// bring it back to exactly 0.
		Assert.True (player.position.y > 0.3f);
		Run ("frames 60");
		Assert.Equal (0, player.position.y);
		// The camera ends 2 units up and 5 back along world z from the hips, compared exactly.
		Assert.Equal (Hips (player).position + new Vector3 (0, 2, -5), Camera.main.transform.position);
	}

	[Fact]
	public void PunchHitsOnlyWhatIsInReach()
	{
		var player = Play ();
		// With nothing in reach, the punch logs no "Sound: " line.
		Assert.DoesNotContain ("Sound", Run ("press Fire1", "frames 30"));

		var bot = BotInFront (player);
		string log = Run ("press Fire1", "frames 30");
		// One hit removes damageCurrent from full stamina, and the 0.5 slack lets stamina climb a
		// little over the rest of the 30 frames. For example, max 10 and damage 3 gives a range of
		// 7.0 to 7.5.
		Assert.InRange (bot.staminaCurrent, bot.staminaMax - bot.punch.damageCurrent, bot.staminaMax - bot.punch.damageCurrent + 0.5f);
		Assert.Contains ("Sound: Punch", log);
	}

	[Fact]
	public void ZeroStaminaRagdollsAndStandsUpWhereItLies()
	{
		var player = Play ();
		var bot = BotInFront (player);
		// Picks the tag whose FollowTarget tracks this bot's hips.
		var bar = Object.FindObjectsOfType<CharUI> ().First (t => t.GetComponent<FollowTarget> ().target == Hips (bot));
		for (int i = 0; i < 4; i++) {
			Run ("press Fire1", "frames 30");
		}
		Run ("frames 20");
		Assert.True (bot.isRagDoll);
		Assert.True (bar.barHP.fillAmount < 0.1f);
		var lying = Hips (bot).position;
		// The ragdoll's hips rest exactly at height 0.
		Assert.Equal (0, lying.y);

		// 150 frames are 3 s. By then the bot has stood up with at least a fifth of its bar back,
		// at the x and z where its hips lay.
		Run ("frames 150");
		Assert.False (bot.isRagDoll);
		Assert.True (bot.accesMoving);
		Assert.True (bar.barHP.fillAmount >= 0.2f);
		Assert.Equal (lying.x, bot.transform.position.x);
		Assert.Equal (lying.z, bot.transform.position.z);

		var tired = GameObject.Find ("Tired").GetComponent<Text_YouTtired> ().goAnimationText;
		// 20 damage to the player shows the tired text within one frame, and it hides again within
		// 150 frames.
		player.GetComponent<InputDamage> ().DamageTranslate (20);
		Run ("frames 1");
		Assert.True (tired.activeSelf);
		Run ("frames 150");
		Assert.False (tired.activeSelf);
	}

	[Fact]
	public void BallIsGrabbedCarriedThrownAndDropped()
	{
		var player = Play ();
		var ball = Object.FindObjectOfType<BallStat> ();
		// Puts the ball half a unit ahead on z, within grab reach.
		ball.transform.position = player.transform.position + new Vector3 (0, 0, 0.5f);
		Run ("press Fire2", "frames 2");
		Assert.True (ball.grappled);
		Assert.Equal (player, ball.grappler);
		Assert.Contains ("ball: player's team", GameObject.Find ("Score").GetComponent<Text> ().text);

		Run ("press Fire2", "frames 20");
		Assert.False (ball.grappled);
		// More than 2 units away after 20 frames means the ball was thrown, not dropped at the
		// player's feet.
		Assert.True (Vector3.Distance (ball.transform.position, player.transform.position) > 2);

		ball.transform.position = player.transform.position;
		Run ("press Fire2", "frames 2");
		// Taking damage frees the ball at once; no frame runs before the asserts.
		player.GetComponent<InputDamage> ().DamageTranslate (20);
		Assert.False (ball.grappled);
		Assert.False (player.GetComponent<PlayerMove> ().grappleThrow.ballInArm);
	}

	[Fact]
	public void TouchDownEndsTheRoundAndResetsTheField()
	{
		var player = Play ();
		var ball = Object.FindObjectOfType<BallStat> ().transform;
		var ballStart = ball.position;
		var playerStart = player.transform.position;
		var gameController = Object.FindObjectOfType<GameController> ();

		// Walks the player forward first, so the reset has a changed position to restore.
		Run ("axis Vertical 1", "frames 10", "axis Vertical 0");
		// A ball 1 unit above the bots' zone counts as a point for the player.
		ball.position = GameObject.Find ("BotsZone").transform.position + Vector3.up;
		Assert.Contains ("Round over: PLAYER_WIN", Run ("frames 2"));
		Assert.Equal (GameController.STAGE.PAUSE, gameController.gameStage);
		// The score reads player : bots, so 1 : 0 here and 1 : 1 after the bots score below.
		Assert.StartsWith ("Player 1 : 0", gameController.textScore.text);

		// After 105 frames (2.1 s) of pause, play resumes with the ball and player back exactly at
		// their start positions.
		Run ("frames 105");
		Assert.Equal (GameController.STAGE.GAME, gameController.gameStage);
		Assert.Equal (ballStart, ball.position);
		Assert.Equal (playerStart, player.transform.position);

		ball.position = GameObject.Find ("PlayerZone").transform.position + Vector3.up;
		Assert.Contains ("Round over: BOTS_WIN", Run ("frames 2"));
		Assert.StartsWith ("Player 1 : 1", gameController.textScore.text);
	}

	[Fact]
	public void BotsPlayARoundOnTheirOwn()
	{
		Play ();
		string log = "";
		// Up to 40 batches of 250 frames, which is 10,000 frames or 200 s, stopping once any round
		// ends.
		for (int i = 0; i < 40 && !log.Contains ("Round over"); i++) {
			log += Run ("frames 250");
		}
		Assert.Contains ("Round over", log);
	}

	[Fact]
	public void BotsAttackTheCarrierAndMatesFollowIt()
	{
		var player = Play ().GetComponent<CharStat> ();
		var ball = Object.FindObjectOfType<BallStat> ();
		ball.transform.position = player.transform.position;
		Run ("press Fire2", "frames 60");
		// A bot of the player's team comes within 1.6 of the carried ball within 60 frames.
		Assert.True (Vector3.Distance (Bot (true).transform.position, ball.transform.position) <= 1.6f);

		Run ("frames 300");
		// Within 300 more frames (6 s) the enemy bots reach the carrier and cost it stamina.
		Assert.True (player.staminaCurrent < player.staminaMax);
	}

	[Fact]
	public void BotsDifferFromThePlayerAndShareTheirHats()
	{
		int player = Play ().transform.GetSiblingIndex ();
		var bots = Object.FindObjectsOfType<ControlAI> ();
		Assert.Equal (3, bots.Length);
		// GetSiblingIndex gives 0 for every root object, so the check is waived when the player's
		// index is 0.
		Assert.All (bots, b => Assert.True (player == 0 || b.transform.GetSiblingIndex () != player));
		var colors = bots.Select (b => b.gameObject.GetComponentInChildren<ColorChange> ().currentColor).Distinct ();
		// Assert.Single means all bots wear one colour, and that colour is not the player's saved
		// Color.
		Assert.NotEqual (PlayerPrefs.GetInt ("Color"), Assert.Single (colors));

		var hats = Object.FindObjectsOfType<ItemLoader> ().Where (l => l.isRandomLoad)
			.Select (l => l.GetComponentsInChildren<Transform> ().Skip (1).FirstOrDefault ()?.name);
		Assert.Equal (2, hats.Count ());
		// Two random loaders, both showing the same hat.
		Assert.Single (hats.Distinct ());
		// A new group picks again, until a hat is shown; the shown hat is the loader's current item.
		var hatLoader = Object.FindObjectsOfType<ItemLoader> ().First (l => l.isRandomLoad);
		ItemLoader copy;
		do {
			// Each pass appends "+" to the group name before cloning. The loop stops at the first
			// clone with more than its own transform, which is one that shows a hat.
			hatLoader.nameItemGroup += "+";
			copy = Object.Instantiate (hatLoader.gameObject).GetComponent<ItemLoader> ();
		} while (copy.GetComponentsInChildren<Transform> ().Length == 1);
		Assert.Equal (copy.GetComponentsInChildren<Transform> ()[1].gameObject, copy.GetCurretnItem ());

		var jacket = MainPlayer.instance.GetMainPlayer ().GetComponentsInChildren<SkinnedMeshRenderer> ()[1];
		Assert.Equal (Hips (jacket.transform.parent), jacket.rootBone);
		// The second SkinnedMeshRenderer under the player is bound to its parent character's
		// skeleton: rootBone is the hips, and bone 1 is the hips' second child.
		Assert.Equal (Hips (jacket.transform.parent).GetChild (1), jacket.bones[1]);
	}

	[Fact]
	public void MenuChoicesAreShownSavedAndLoaded()
	{
		Run ("scene StarterScene", "frames 1", "click Menu ToPlayerPanel", "frames 1");
		var panel = GameObject.Find ("PlayerPanelUI");
		Assert.True (panel && !GameObject.Find ("MainPanel"));
		int before = PlayerPrefs.GetInt ("Player");
		// The colour panel is shown only for character 0.
		Assert.Equal (before == 0, GameObject.Find ("ColorPanel") != null);

		Run ("click Player NextItem", "click Previews NextItem", "frames 1");
		int after = PlayerPrefs.GetInt ("Player");
		// With two characters, NextItem toggles between 0 and 1, so after is 1 - before.
		Assert.Equal (1 - before, after);
		Assert.Equal ("Player" + after, MainPlayer.instance.GetMainPlayer ().name);
		Assert.True (GameObject.Find ("Portrait" + after));
		Assert.False (GameObject.Find ("Portrait" + before));
		Assert.Equal (after == 0, GameObject.Find ("ColorPanel") != null);
		int preview = PlayerPrefs.GetInt ("Preview");
		// Instantiate names the preview copy with a "(Clone)" suffix, and it is PreviewPoint's
		// first child.
		Assert.Equal ("Preview" + preview + "(Clone)", GameObject.Find ("PreviewPoint").transform.GetChild (0).name);

		// Only character 0 has colours. Stepping back changes the saved Color, and exactly one
		// image sits under ColorPanel.
		if (after == 0) {
			int color = PlayerPrefs.GetInt ("Color");
			Run ("click Player0Skin PreviousItem");
			Assert.NotEqual (color, PlayerPrefs.GetInt ("Color"));
			Assert.Single (panel.GetComponentsInChildren<Image> (), i => i.transform.parent.name == "ColorPanel");
		}

		// The chosen character and preview come back after a scene reload, through PlayerPrefs.
		Run ("scene StarterScene", "click Menu ToPlayerPanel", "frames 1");
		Assert.Equal ("Player" + after, MainPlayer.instance.GetMainPlayer ().name);
		Assert.Equal (preview, Object.FindObjectOfType<SorterItems> ().currentImage);
		Run ("click Menu ToMainMenu");
		Assert.True (GameObject.Find ("MainPanel") && !GameObject.Find ("PlayerPanelUI"));

		// A character shown again takes its tag back.
		Run ("click Player NextItem", "frames 1", "click Player NextItem", "frames 1");
		var hips = Hips (MainPlayer.instance.GetMainPlayer ().transform);
		Assert.Contains (Object.FindObjectsOfType<CharUI> (), t => t.GetComponent<FollowTarget> ().target == hips);
	}

	[Fact]
	public void F5SavesAScreenshotTimesSupersize()
	{
		// Deleting the file first makes sure the bytes read below come from this run.
		System.IO.File.Delete ("Screenshot_0.png");
		Assert.Contains ("Screenshot saved: Screenshot_0", Run ("scene StarterScene", "press F5", "frames 1"));
		var png = System.IO.File.ReadAllBytes ("Screenshot_0.png");
		// Bytes 16–19 and 20–23 of a PNG are the width and height, big-endian. With Screen fixed
		// at 640×360 and a supersize of 4, that is 2560×1440.
		Assert.Equal (Screen.width * 4, png[16] << 24 | png[17] << 16 | png[18] << 8 | png[19]);
		Assert.Equal (Screen.height * 4, png[20] << 24 | png[21] << 16 | png[22] << 8 | png[23]);
	}

	[Fact]
	public void VkSignsInAtStartAndWhenTheTokenRunsShort()
	{
		// With no token, loading the scene must sign in on its own.
		VkApi.CurrentToken = null;
		Assert.Contains ("VK: signed in", Run ("scene VK", "frames 1"));
		Run ("click VKMain Logout");
		Assert.False (VkApi.VkApiInstance.IsUserLoggedIn);
		Run ("click VKMain Login");
		Assert.True (VkApi.VkApiInstance.IsUserLoggedIn);

		// A token with 60 s left counts as running short. Loading the scene signs in again, and
		// Login's new token lasts a day, so more than 120 s remain.
		VkApi.CurrentToken.expiresAt = System.DateTime.Now.AddSeconds (60);
		Assert.Contains ("VK: signed in", Run ("scene VK", "frames 1"));
		Assert.True (VKToken.TokenValidFor () > 120);
	}

	[Fact]
	public void VkUserInfoGroupsInviteAndErrors()
	{
		Run ("scene VK", "frames 1");
		string log = Run ("click VKMain GetUserInfo", "click VKMain JoinGroup", "click VKMain JoinPlatformGroup", "click VKMain Invite");
		// Each click logs one line, in click order.
		var lines = log.Split ('\n');
		Assert.Contains ("\"id\":100000010,\"first_name\":\"Anna\"", lines[0]);
		Assert.Equal ("{\"response\":1}", lines[1].Trim ());
		Assert.Equal ("{\"response\":1}", lines[2].Trim ());
		// Invite answers with a request id from VkServer's counter.
		Assert.Matches ("^{\"response\":[0-9]+}$", lines[3].Trim ());

		log = Run ("click VKMain Logout", "click VKMain GetUserInfo", "click VKMain JoinGroup");
		Assert.Contains ("Error: VK: {\"error\":{\"error_code\":5", log);
		// Three parts mean error code 5 appears twice, once for each call made while signed out.
		Assert.Equal (3, log.Split ("\"error_code\":5").Length);
	}

	[Fact]
	public void VkShowsThreeFriendsWithPhotos()
	{
		Run ("scene VK", "frames 1", "click VKMain Get3FriendsDataFromVk");
		var cards = Object.FindObjectsOfType<FriendManager> ();
		Assert.Equal (3, cards.Length);
		Assert.Equal (3, cards.Select (c => c.t.text).Distinct ().Count ());
		Assert.All (cards, c => Assert.Equal (c.friend.first_name + " " + c.friend.last_name, c.t.text));
		// Texture2D.LoadImage takes each photo's size from its PNG header.
		Assert.All (cards, c => Assert.True (c.photo.texture.width == 200 && c.photo.texture.height == 200));

		// A second request must neither throw nor add to the list, which stays at 3 rather than 6.
		Assert.DoesNotContain ("Exception", Run ("click VKMain Get3FriendsDataFromVk"));
		Assert.Equal (3, Object.FindObjectOfType<VKMain> ().friends.Count);
	}

	[Fact]
	public void VkBackLoadsStarterScene()
	{
		Run ("scene VK", "frames 1", "click VKMain Back", "frames 1");
		Assert.Null (Object.FindObjectOfType<VKMain> ());
		Assert.NotNull (Object.FindObjectOfType<GameController> ());
	}

	[Fact]
	public void StaminaLatchesAtZeroUntilTheStandUpThreshold()
	{
		Play ();
		var bot = Bot (false);
		bot.GetComponent<ControlAI> ().enabled = false;
		bot.staminaCurrent = 1;
		Run ("frames 1");
		Assert.True (bot.accesMoving);

		bot.staminaCurrent = -1;
		// Stamina below zero turns the bot into a ragdoll and stops its moving.
		Run ("frames 1");
		Assert.True (bot.isRagDoll);
		Assert.False (bot.accesMoving);
		bot.staminaCurrent = 1.9f;
		Run ("frames 1");
		// 1.9 is not enough to stand, so the stand-up threshold lies above it.
		Assert.False (bot.accesMoving);
		bot.staminaCurrent = bot.staminaMaxForStandUp;
		// Reaching staminaMaxForStandUp clears both flags in one frame.
		Run ("frames 1");
		Assert.True (bot.accesMoving);
		Assert.False (bot.isRagDoll);
	}

	[Fact]
	public void ItemLoaderWrapsOrStepsToNone()
	{
		Run ("scene StarterScene", "frames 1");
		var go = new GameObject ("Items");
		for (int i = 0; i < 3; i++) {
			new GameObject ("Item" + i).transform.SetParent (go.transform);
		}
		var loader = go.AddComponent<ItemLoader> ();
		loader.nameItemGroup = "TestItems";
		loader.ChangeItem (2);
		// From Item2 of three, the next step goes past the end to no item, and the step after
		// wraps to Item0. Stepping back runs Item0, none, Item2.
		loader.NextItem ();
		Assert.Null (loader.GetCurretnItem ());
		loader.NextItem ();
		Assert.Equal ("Item0", loader.GetCurretnItem ().name);
		loader.PreviousItem ();
		Assert.Null (loader.GetCurretnItem ());
		loader.PreviousItem ();
		Assert.Equal ("Item2", loader.GetCurretnItem ().name);

		loader.needSomeItem = true;
		// With needSomeItem set, the no-item step is skipped in both directions.
		loader.NextItem ();
		Assert.Equal ("Item0", loader.GetCurretnItem ().name);
		loader.PreviousItem ();
		Assert.Equal ("Item2", loader.GetCurretnItem ().name);
	}

	[Fact]
	public void WaypointRouteCountsItsPoints()
	{
		Run ("scene StarterScene", "frames 1");
		var route = new Waypoints.Variants ();
		route.Start (Waypoints.instance.transform);
		var walker = new GameObject ("Walker").transform;
		for (int i = 0; i < 50; i++) {
			// Each Reset draws a route, and 50 draws check that its length stays within 3 to 7.
			route.Reset ();
			Assert.InRange (route.GetCountPoints (), 3, 7);
		}
		for (int i = 0; i < route.GetCountPoints (); i++) {
			walker.position = route.GetNextPoint (walker).position;
		}
		// Stepping the walker onto each point in turn uses up the route, after which GetNextPoint
		// gives null.
		Assert.Null (route.GetNextPoint (walker));
	}
}

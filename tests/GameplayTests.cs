/*
 * Tests drive Example exactly as event lines would: set Level, build the scene with console output
 * captured, play events, then check State, Look and the printed lines. Engine state is static and
 * shared. The Example constructor's Reset empties the scene and the coroutines for each test, but
 * preferences carry over, so Play sets Level every time.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test plays one of the truck's jobs through the example's scene, as its event lines would.
/// The engine stand-in is shared, so these tests stay in one class and run one after another.
/// </summary>
public class GameplayTests {
	/// <summary>
	/// xUnit creates a new class instance for each test, so this writer holds only that test's
	/// output.
	/// </summary>
	readonly StringWriter output = new StringWriter ();

	Example Play (int level, params string[] events) {
		// Output is redirected before the constructor runs, so the scene and Look lines it prints
		// are captured.
		Console.SetOut (output);
		PlayerPrefs.SetInt ("Level", level);
		Example example = new Example ();
		foreach (string line in events)
			example.Event (line);
		return example;
	}

	[Theory]
	[InlineData (1, "+MilitaryBaseOne(Clone) +MilitaryBaseTwo(Clone) +Level1Resources(Clone) +ParkingBaseOne(Clone) +EndPointBase2(Clone) +TurnSign(Clone) +RoadTurnColliders(Clone)", "truck=(0, 0, 0) sky= ambient=1 light=1 road= trees= trunk= soldiers= terrain= rain=off snow=off heli=off", "time=199")]
	[InlineData (6, "+MilitaryBaseOne(Clone) +MilitaryBaseFour(Clone) +Level5Resources(Clone) +ParkingBaseFour(Clone) +EndPointBase1(Clone) +MiltaryCheckPost(Clone) +TurnSign(Clone) +RoadTurnColliders(Clone)", "truck=(400, 0, 0) sky=RainySky ambient=0.5 light=2.5 road=DirtRoadTex trees= trunk= soldiers=SoldierBrownTex terrain= rain=on snow=off heli=off", "time=179")]
	[InlineData (11, "+MilitaryBaseThree(Clone) +MilitaryBaseFour(Clone) +MilitaryBaseOne(Clone) +MiltaryCheckPost(Clone) +Level11Resources(Clone) +ParkingBaseThree(Clone) +EndPointBase1(Clone) +TurnSign(Clone) +RoadTurnColliders(Clone)", "truck=(300, 0, 0) sky=NightSky ambient=0.3 light=0 road=NightRoadTex trees= trunk= soldiers= terrain= rain=off snow=off heli=on", "time=179")]
	[InlineData (16, "+MilitaryBaseFour(Clone) +MilitaryBaseThree(Clone) +MilitaryBaseTwo(Clone) +Level7Resources(Clone) +ParkingBaseTwo(Clone) +EndPointBase4(Clone) +TurnSign(Clone) +RoadTurnColliders(Clone)", "truck=(200, 0, 0) sky=SnowSky ambient=1 light=1.5 road=SnowRoadTex trees=SnowTreeTex trunk=TreeTrunkTex soldiers= terrain=SnowTexture0,SnowTexture1 rain=off snow=on heli=off", "time=179")]
	public void LevelIsBuiltWithItsPrefabsStartPointTimeLimitAndWeather (int level, string prefabs, string look, string afterOneSecond) {
		Example example = Play (level);
		// The constructor prints exactly two lines: the scene changes, beginning with
		// +Trees(Clone), and then the Look line.
		Assert.Equal ("scene: +Trees(Clone) " + prefabs + "\n" + look + "\n", output.ToString ());
		example.Event ("start");
		example.Event ("wait 1");
		// One second after start, time is one below the limit: 199 for level 1 and 179 for the
		// other levels here.
		Assert.StartsWith (afterOneSecond + " ", example.State ());
	}

	[Fact]
	public void CountdownFailsTheLevelAtZeroOnce () {
		// Time reads 1 after 199 seconds, so the 5 seconds waited before start did not count
		// against the limit of 200.
		Example example = Play (1, "wait 5", "start", "wait 199");
		Assert.StartsWith ("time=1 ", example.State ());
		Assert.Contains ("fail=off", example.State ());
		example.Event ("wait 1");
		example.Event ("wait 5");
		Assert.StartsWith ("time=0 ", example.State ());
		Assert.Contains ("fail=on", example.State ());
		// Splitting on the text gives 2 parts, so "ad: Heyzap" was printed exactly once despite
		// the further waits.
		Assert.Equal (2, output.ToString ().Split ("ad: Heyzap").Length);
	}

	[Fact]
	public void ParkingOverHundredStaysFreezesTheTruckAndBringsThatBasesSoldiers () {
		// After 101 stays the truck is still free. The following stay event freezes it, and the
		// loop ends early once ParkingBase2 leaves the scene.
		Example example = Play (2, "start", "stay ParkingBase2 101");
		Assert.Contains ("stop=off turn=off complete=off fail=off cam=rcc drive=on frozen=None", example.State ());
		example.Event ("stay ParkingBase2 5");
		Assert.Contains ("scene: +SoldiersBase2(Clone) -ParkingBase2\n", output.ToString ());
		Assert.Contains ("stop=on turn=off complete=off fail=off cam=truck drive=off frozen=FreezePositionX, FreezePositionY, FreezePositionZ seated=0", example.State ());
	}

	[Fact]
	public void FourthSoldierBoardingReleasesTheTruck () {
		Example example = Play (1, "start", "stay ParkingBase1 102", "enter Soldier", "enter Soldier", "enter Soldier");
		Assert.Contains ("stop=on turn=off complete=off fail=off cam=truck drive=off frozen=FreezePositionX, FreezePositionY, FreezePositionZ seated=3", example.State ());
		example.Event ("enter Soldier");
		Assert.Contains ("stop=off turn=off complete=off fail=off cam=rcc drive=on frozen=None seated=4", example.State ());
	}

	[Fact]
	public void GatesOpenOnlyWithFourSoldiersAboardAndCloseOnLeaving () {
		// Door3 corresponds to the third gate in Gates order. Entering it with no soldiers aboard
		// leaves every gate untouched.
		Example example = Play (1, "start", "enter Door3");
		Assert.Contains ("gates=-,-,-,-", example.State ());
		example.Event ("exit Door3");
		Assert.Contains ("gates=-,-,shut,-", example.State ());
		foreach (string line in new [] { "enter Soldier", "enter Soldier", "enter Soldier", "enter Soldier", "enter Door3" })
			example.Event (line);
		Assert.Contains ("gates=-,-,open,-", example.State ());
		example.Event ("exit Door3");
		Assert.Contains ("gates=-,-,shut,-", example.State ());
	}

	[Fact]
	public void TurnSignShowsItsTextForTwoSeconds () {
		// 1.98 s is 99 frames, and 0.02 s more completes the 100th frame, at exactly 2 s.
		Example example = Play (1, "start", "enter TurnCollider", "wait 1.98");
		Assert.Contains ("turn=on", example.State ());
		example.Event ("wait 0.02");
		Assert.Contains ("turn=off", example.State ());
	}

	[Fact]
	public void EndPointScoresTwiceTheSecondsLeftAndUnlocksTheNextLevel () {
		Example example = Play (1, "start", "wait 10", "enter EndPoint", "wait 5");
		// Ten seconds used leaves 190 of 200, and the score is 2 × 190 = 380.
		Assert.Contains ("time=190 score=380 start=off stop=off turn=off complete=on fail=off", example.State ());
		Assert.Contains ("ad: Unity", output.ToString ());
		Assert.Equal (2, PlayerPrefs.GetInt ("Level"));
		Assert.Equal ("T", Engine.Prefs["LevelTwoUnlock"]);
	}

	[Fact]
	public void GameOverZoneFailsTheLevelAfterOverHundredStays () {
		// 101 stays leave the level running. One more stay event fails it.
		Example example = Play (1, "start", "stay GameOver 101");
		Assert.Contains ("fail=off", example.State ());
		example.Event ("stay GameOver 1");
		Assert.Contains ("fail=on", example.State ());
		Assert.Contains ("ad: Heyzap", output.ToString ());
	}

	[Fact]
	public void GameOverZoneCountsItsOwnStaysAfterParking () {
		// The 102 stays spent parking do not count toward GameOver, so one stay on it does not
		// fail the level, but 110 more do.
		Example example = Play (1, "start", "stay ParkingBase1 102", "enter Soldier", "enter Soldier", "enter Soldier", "enter Soldier", "stay GameOver 1");
		Assert.Contains ("fail=off", example.State ());
		example.Event ("stay GameOver 110");
		Assert.Contains ("fail=on", example.State ());
	}
}

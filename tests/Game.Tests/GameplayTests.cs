using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Each feature of the game, played through the player's objects, taps, keys and frames.</summary>
    public class GameplayTests : GameTest
    {
        [Fact]
        public void FirstStartShowsLevelsChooserAndMusicAndTheChoiceIsKept()
        {
            Player.Start();
            // Only clones are counted, so a button named exactly LevelButton is left out of the
            // filter.
            var levels = Engine.All<LevelButton>().Where(b => b.name == "LevelButton(Clone)").ToArray();
            Assert.Equal(10, levels.Length);
            Assert.Equal(1, levels[0].level);
            Assert.Equal("nivel1", levels[0].GetComponent<MeshRenderer>().material.name);
            // A first run opens level 1 only, and every other button holds -3.
            Assert.All(levels.Skip(1), b => Assert.Equal(-3, b.level));
            Assert.True(Find<AudioSource>("MusicManager").isPlaying);

            // Choosing the joystick hides the mode chooser. The second Player.Start, after the
            // cache is dropped, must not show it again and must read the joystick choice back from
            // the file.
            Player.Tap("ButtonJoystickFirst");
            Assert.Null(GameObject.Find("SelectModeFirst"));
            PlayerPrefs.Folder = PlayerPrefs.Folder;
            Player.Start();
            Assert.Null(GameObject.Find("SelectModeFirst"));
            Assert.Equal(ControlType.Joystick, Gm.controlType);
        }

        [Fact]
        public void TappedLevelButtonFadesBuildsTheCityAndCountsDown()
        {
            StartSaved();
            // Right after the tap no start flag exists yet. After 1.1 s the cell named 4,1 and
            // exactly one flag must be there.
            Player.Tap("LevelButton(Clone)", 1);
            Assert.Empty(Named("flag_mark(Clone)"));
            Player.Wait(1.1f);
            Assert.NotNull(GameObject.Find("4,1"));
            Assert.Single(Named("flag_mark(Clone)"));
            Assert.Equal(0.9f, Find<CanvasGroup>("CanvasFade(Clone)").alpha, 1);
            string counted = "";
            // Samples the timer once a second for four seconds, expecting 3, 2, 1 and then Go!;
            // each sample adds a trailing space.
            for (int i = 0; i < 4; i++)
            {
                counted += TextOf("TextTimer") + " ";
                Player.Wait(1f);
            }
            Assert.Equal("3 2 1 Go! ", counted);
            // After the countdown the car runs at its normal speed of 12.
            Assert.Equal(12f, Speed(Car), 1);
        }

        /// <summary>
        /// The turn is asked for on a straight stretch. The heading must stay 0 until the corner
        /// and be 90 one second later.
        /// </summary>
        [Theory]
        [InlineData("key")]
        [InlineData("swipe")]
        [InlineData("joystick")]
        public void TurnAskedEarlyIsTakenAtTheNextCorner(string input)
        {
            // Joystick play needs controlType 1 in the save; keys and swipes are run with 0.
            StartSaved(controlType: input == "joystick" ? 1 : 0);
            Play(1);
            if (input == "key") Player.Key(KeyCode.RightArrow);
            if (input == "swipe") Player.Swipe("right");
            if (input == "joystick") Player.Joystick(1f, 0f);
            Assert.Equal(0f, Heading(Car), 1);
            Player.Wait(1f);
            Assert.Equal(90f, Heading(Car), 1);
            // The car ends on row 1's line: z = 1000 - 1 × 3.815 = 996.185, the same grid
            // RuleTests.Above uses.
            Assert.Equal(1000f - 3.815f, Car.transform.position.z, 1);
        }

        [Fact]
        public void NitroSpeedsUpForASecondAndPickupAddsOne()
        {
            StartSaved();
            Play(4);
            Player.Key(KeyCode.RightArrow);
            Player.Key(KeyCode.Tab);
            // Nitro takes the speed from 12 to 18, 1.5 times as fast, and the counter to 1. Two
            // seconds later the speed is back at 12 and a pickup has raised the counter to 2.
            Assert.Equal(18f, Speed(Car), 1);
            Assert.Equal("1", TextOf("TextNitro"));
            Player.Wait(2f);
            Assert.Equal(12f, Speed(Car), 1);
            Assert.Equal("2", TextOf("TextNitro"));
            Player.Tap("ButtonNitro");
            Player.Tap("ButtonNitro");
            // Two taps spend both nitros, and at 0 the button is disabled.
            Assert.Equal("0", TextOf("TextNitro"));
            Assert.False(Find<Button>("ButtonNitro").interactable);
        }

        [Fact]
        public void NitroPressedOrRunningOutDuringATurnSetsTheSpeedTheTurnEndsWith()
        {
            StartSaved();
            Play(4);
            Player.Key(KeyCode.RightArrow);
            while (Speed(Car) > 0) Player.Wait(Player.FrameTime);
            Player.Key(KeyCode.Tab);
            Player.Wait(0.3f);
            // Nitro pressed mid-turn still shows as 18 once the turn is over.
            Assert.Equal(18f, Speed(Car), 1);
            Player.Key(KeyCode.DownArrow);
            Player.Wait(1.47f);
            Player.Key(KeyCode.Tab);
            Player.Wait(1.2f); // this nitro ran out while the car turned down
            // After the down turn, speed must return to 12 rather than stay at nitro's 18.
            Assert.Equal(180f, Heading(Car), 1);
            Assert.Equal(12f, Speed(Car), 1);
        }

        [Fact]
        public void SmokeSlowsThePoliceBehindForASecond()
        {
            StartSaved();
            Play(3);
            GameObject police = Named("police_mds(Clone)")[0];
            // Places the first police car 5 units behind the player in z; after 0.2 s it runs at
            // 8.
            police.transform.position = Car.transform.position - new Vector3(0, 0, 5);
            Player.Wait(0.2f);
            Assert.Equal(8f, Speed(police), 1);
            Player.Key(KeyCode.Space);
            // Smoke halves its speed to 4 at once and leaves 4 in the smoke counter. After 2.5 s
            // the car is back at 8.
            Assert.Equal(4f, Speed(police), 1);
            Assert.Equal("4", TextOf("TextSmoke"));
            Player.Wait(2.5f);
            Assert.Equal(8f, Speed(police), 1);
        }

        [Fact]
        public void FuelIsUsedPerTileRefilledAtThePumpAndEmptyFails()
        {
            StartSaved();
            Play(2);
            Player.Wait(0.3f);
            // After 0.3 s one use has been taken: 100 - 100/200 = 99.5, compared exactly.
            Assert.Equal(100f - 100f / 200f, Gm.OilAmmount);
            Player.Key(KeyCode.DownArrow);
            Player.Wait(0.3f);
            Player.Key(KeyCode.RightArrow);
            // Fuel set to 80 before the pump must read between 99 and 100 two seconds later.
            Gm.OilAmmount = 80f;
            Player.Wait(2f);
            Assert.InRange(Gm.OilAmmount, 99f, 100f);
            Gm.OilAmmount = 20f;
            Player.Wait(0.1f);
            // At 20 the oil bar is pure red; the colors are compared by their text form.
            Assert.Equal(new Color(1f, 0f, 0f).ToString(), Find<Image>("OilBar").color.ToString());
            // A remaining 0.4 runs out within 0.4 s, failing the game with the cause Out of fuel.
            Gm.OilAmmount = 0.4f;
            Player.Wait(0.4f);
            Assert.True(Gm.FailGame);
            Assert.Equal("Out of fuel", TextOf("TextFailCause"));
        }

        [Fact]
        public void LastCheckpointWinsAndUnlocksTheNextLevel()
        {
            PlayerPrefs.SetInt("firstTime", 1);
            Player.Start();
            Play(1);
            Player.Key(KeyCode.RightArrow);
            // Exactly one checkpoint marker is shown before the win; the win clears it and the
            // flag.
            Assert.Single(Named("CheckPointMarker(Clone)"));
            Player.Wait(3f);
            Assert.True(Gm.WinGame);
            Assert.Empty(Named("flag_mark(Clone)"));
            Assert.Empty(Named("CheckPointMarker(Clone)"));
            Assert.Equal("You collected 0 coins", TextOf("TextCollectedCoins"));
            PlayerPrefs.Folder = PlayerPrefs.Folder;
            Assert.Equal(2, PlayerPrefs.GetInt("maxUnlockLevel"));
        }

        [Fact]
        public void CoinsDrivenThroughAreBankedOnAWin()
        {
            // Starts with 4 banked coins and picks up 3 on the way. The win banks 4 + 3 = 7 in Gm,
            // in the coin text and in the saved coinsCount.
            StartSaved(coins: 4);
            Play(4);
            Player.Key(KeyCode.RightArrow);
            Player.Wait(1.5f);
            Assert.Equal(3, Gm.GameCoinsCount);
            Player.Key(KeyCode.DownArrow);
            Player.Wait(4.5f);
            Assert.Equal("You collected 3 coins", TextOf("TextCollectedCoins"));
            Assert.Equal(7, Gm.CountCoins);
            Assert.Equal("7", Gm.CoinText.text);
            Assert.Equal(7, PlayerPrefs.GetInt("coinsCount"));
        }

        [Fact]
        public void PoliceHoldStillDuringCountdownThenCatchThePlayer()
        {
            StartSaved();
            Player.Tap("LevelButton(Clone)", 3);
            Player.Wait(3f);
            GameObject police = Named("police_mds(Clone)")[0];
            // During the countdown the police stay at speed 0. After it, the player's two turns
            // end in a fail with the retry button shown.
            Assert.Equal(0f, Speed(police));
            Player.Wait(2.1f);
            Player.Key(KeyCode.DownArrow);
            Player.Wait(0.3f);
            Player.Key(KeyCode.RightArrow);
            Player.Wait(3f);
            Assert.True(Gm.FailGame);
            Assert.NotNull(GameObject.Find("ButtonRetry"));
        }

        [Fact]
        public void BusRoamsAndTurnsAtJunctions()
        {
            StartSaved();
            // Level 5's bus must move more than 5 units in 1.2 s and face 90 or 270, rounded to
            // whole degrees.
            Player.Tap("LevelButton(Clone)", 5);
            Player.Wait(1.1f);
            GameObject bus = Named("colectivo(Clone)")[0];
            Vector3 start = bus.transform.position;
            Player.Wait(1.2f);
            Assert.True((bus.transform.position - start).magnitude > 5f);
            Assert.Contains(Mathf.Round(Heading(bus)), new[] { 90f, 270f });
        }

        [Fact]
        public void TrainsRunAgainAndAgainAndOneHitFails()
        {
            StartSaved();
            Play(8);
            Transform train = Named("tren01(Clone)")[0].transform;
            // Level 8's first train moves at 10 along x. After 10 s its Transform compares equal
            // to null, and exactly one train is on the map.
            Assert.Equal(10f, train.GetComponent<Rigidbody>().velocity.x);
            Player.Wait(10f);
            Assert.True(train == null);
            Assert.Single(Named("tren01(Clone)"));
            // A fresh start of level 8, where turning down after 1 s must end in a fail.
            StartSaved();
            Play(8);
            Player.Wait(1f);
            Player.Key(KeyCode.DownArrow);
            Player.Wait(2f);
            Assert.True(Gm.FailGame);
        }

        [Fact]
        public void MinimapMarkersFollowPlayerAndPolice()
        {
            StartSaved();
            Play(3);
            var player = Find<RectTransform>("PlayerMarker");
            var police = Named("PoliceMarker(Clone)")[0].GetComponent<RectTransform>();
            Vector2 p0 = player.anchoredPosition, q0 = police.anchoredPosition;
            Player.Wait(0.5f);
            // Minimap markers for the car and the police move up, growing y, as both drive.
            // Exactly one checkpoint marker lies above the player marker.
            Assert.True(player.anchoredPosition.y > p0.y);
            Assert.True(police.anchoredPosition.y > q0.y);
            Assert.Single(Named("CheckPointMarker(Clone)"), m => m.GetComponent<RectTransform>().anchoredPosition.y > player.anchoredPosition.y);
        }

        [Fact]
        public void EndScreensRetryNextLevelAndMenu()
        {
            StartSaved();
            Play(1);
            // FinishGame(false) shows the fail screen. Retry restarts the level with the timer
            // back at 3.
            Gm.FinishGame(false);
            Player.Tap("ButtonRetry");
            Player.Wait(1.1f);
            Assert.False(Gm.GameOver);
            Assert.Equal("3", TextOf("TextTimer"));
            // Four seconds end the countdown, and a right turn plus 3 s wins level 1, so Next
            // Level loads level 2.
            Player.Wait(4f);
            Player.Key(KeyCode.RightArrow);
            Player.Wait(3f);
            Player.Tap("ButtonNextLevel");
            Player.Wait(1.1f);
            Assert.Equal(2, Gm.currentLevel);
            Assert.NotNull(GameObject.Find("TextTimer"));
            Gm.FinishGame(false);
            // Failing again and choosing Menu brings back the menu camera and all ten level
            // buttons.
            Player.Tap("ButtonMenu");
            Player.Wait(2.1f);
            Assert.True(Gm.MenuCamera.enabled);
            Assert.Equal(10, Named("LevelButton(Clone)").Length);
        }

        [Fact]
        public void SelectCarBuysWithCoinsOrShowsCantBuyAndSavesTheChoice()
        {
            // 25 coins buy the second car at 20, leaving 5. Its price text becomes SELECT, the
            // collider takes that car's size, and car_blue is parented under the car.
            StartSaved(coins: 25);
            Player.Tap("ButtonSelectCar");
            Player.Wait(0.6f);
            Player.Tap("ButtonNextCar");
            Player.Wait(0.6f);
            Assert.Equal("20", TextOf("TextCarPrice"));
            Player.Tap("ButtonBuy");
            Player.Wait(0.6f);
            Assert.Equal(5, Gm.CountCoins);
            Assert.Equal("SELECT", TextOf("TextCarPrice"));
            Assert.Equal(new Vector3(1.3f, 1.5f, 2.8f), Car.GetComponent<BoxCollider>().size);
            Assert.Single(Named("car_blue(Clone)"), c => c.transform.parent == Car.transform);
            Player.Tap("ButtonNextCar");
            Player.Wait(0.6f);
            // The next car costs more than the 5 left, so Buy opens PanelCantBuy and the coins
            // stay at 5.
            Player.Tap("ButtonBuy");
            Assert.NotNull(GameObject.Find("PanelCantBuy"));
            Assert.Equal(5, Gm.CountCoins);
            Player.Tap("ButtonBack");
            Player.Wait(1f);
            PlayerPrefs.Folder = PlayerPrefs.Folder;
            // The saved choice is car 1, and the unlocked cars are saved joined by '|', here 0|1.
            Assert.Equal(1, PlayerPrefs.GetInt("carSelected"));
            Assert.Equal("0|1", PlayerPrefs.GetString("unlockCarStr"));
        }

        [Fact]
        public void ConfigSetsMusicSoundsControlsSideAndClearsProgress()
        {
            StartSaved();
            Player.Tap("ButtonConfig");
            // Each config button acts at once: music stops and starts, sounds go to 0, the control
            // type goes to 1, and Left puts the joystick at negative x.
            Player.Tap("ButtonMusicOff");
            Assert.False(Find<AudioSource>("MusicManager").isPlaying);
            Player.Tap("ButtonMusicOn");
            Assert.True(Find<AudioSource>("MusicManager").isPlaying);
            Player.Tap("ButtonSoundsOff");
            Assert.Equal(0, Gm.soundsState);
            Player.Tap("ButtonJoystick");
            Assert.Equal(1, Gm.controlType);
            Player.Tap("ButtonLeft");
            Assert.True(Gm.JoyRect.anchoredPosition.x < 0);
            Assert.Null(GameObject.Find("ClearPopup"));
            // Clear then Yes wipes progress and closes the popup. Back at the menu only level 1 is
            // open, and the saved orientation and maxUnlockLevel are both 1.
            Player.Tap("ButtonClear");
            Player.Tap("ButtonClearYes");
            Assert.Null(GameObject.Find("ClearPopup"));
            Player.Tap("ButtonBack");
            Player.Wait(1f);
            Assert.True(Gm.MenuCamera.enabled);
            Assert.Equal(new[] { 1, -3 }, Engine.All<LevelButton>().Where(b => b.name == "LevelButton(Clone)").Select(b => b.level).Distinct());
            PlayerPrefs.Folder = PlayerPrefs.Folder;
            Assert.Equal(1, PlayerPrefs.GetInt("orientation"));
            Assert.Equal(1, PlayerPrefs.GetInt("maxUnlockLevel"));
        }

        [Fact]
        public void CarCameraFollowsTheCarAndSelectCarCameraFacesTheStage()
        {
            StartSaved();
            Player.Tap("ButtonSelectCar");
            Player.Wait(Player.FrameTime);
            Assert.True(Gm.SelectCarCamera.enabled);
            Transform stageCam = Gm.SelectCarCamera.transform;
            Vector3 toStage = (GameObject.Find("CarStage").transform.position - stageCam.position).normalized;
            // The select-car camera's forward must match the unit direction to CarStage within
            // 0.01, so it looks straight at the stage.
            Assert.True((stageCam.rotation * Vector3.forward - toStage).magnitude < 0.01f);
            Player.Tap("ButtonBack");
            Play(1);
            Player.Wait(0.5f);
            Transform cam = Gm.CarCamera.transform;
            // In play the car camera sits 12 up and 10 behind the car, within 0.3, and looks
            // straight at it.
            Assert.True((cam.position - Car.transform.position - new Vector3(0, 12, -10)).magnitude < 0.3f);
            Vector3 toCar = (Car.transform.position - cam.position).normalized;
            Assert.True((cam.rotation * Vector3.forward - toCar).magnitude < 0.01f);
        }
    }
}

using System.Collections.Generic;
using EngineHost;
using UnityEngine;
using Xunit;
using ZENVEFEN;

namespace Game.Tests
{
	/// <summary>
	/// Racing: from the garage's race menu button to a track, two players joining with their
	/// buttons, the countdown, the race held on the buttons and the places and times; then the
	/// rules it rests on (laps and places, spin-out, the timer).
	/// </summary>
	public class RacingTests : GameTest
	{
		static void GoToTrack(int laps, bool withDangerZone)
		{
			RacingScaffold.LoadGarage(laps, withDangerZone);
			RacingScaffold.OpenRaceMenu();
			RacingScaffold.ChooseTrack(1);
		}

		static List<RacingEvent> RecordRacingEvents()
		{
			List<RacingEvent> events = new List<RacingEvent>();
			RaceManager.instance.onRacingEvent += events.Add;
			return events;
		}

		[Fact]
		public void TwoPlayersRaceToTheirPlacesAndTimes()
		{
			RacingScaffold.LoadGarage(1, false);

			RacingScaffold.OpenRaceMenu();
			Assert.Equal(GameState.RaceTrackMenu, GameStateManager.Instance.GetCurrentState());
			Assert.Equal("RallyTheme", SoundManager.Instance.GetComponent<AudioSource>().clip.name);

			RacingScaffold.ChooseTrack(1);
			Assert.Equal(GameState.RaceTrack1, GameStateManager.Instance.GetCurrentState());
			List<RacingEvent> events = RecordRacingEvents();

			RacingScaffold.Join(1, 2);
			Assert.Equal(2, RaceManager.instance.GetNrofPlayers());
			RacingScaffold.StartRace();
			Assert.Equal(new[] { RacingEvent.CountDownStarted, RacingEvent.RaceStarted }, events);

			// Player 1 holds the pedal from the start, player 2 a second later.
			Host.SetTouches(RacingScaffold.Pedal(0, 1, TouchPhase.Began));
			Host.Run(1f);
			Host.SetTouches(RacingScaffold.Pedal(0, 1, TouchPhase.Stationary), RacingScaffold.Pedal(1, 2, TouchPhase.Began));
			Host.Step();
			Host.SetTouches(RacingScaffold.Pedal(0, 1, TouchPhase.Stationary), RacingScaffold.Pedal(1, 2, TouchPhase.Stationary));
			Host.Run(10f);
			Host.SetTouches();

			Assert.Contains(RacingEvent.RaceCompleted, events);
			GameObject first = RacingScaffold.Prize(1);
			GameObject second = RacingScaffold.Prize(2);
			Assert.True(first.transform.position.x < 0, "player 1 (left) is first");
			Assert.True(second.transform.position.x > 0, "player 2 (right) is second");
			List<TextMesh> times = RacingScaffold.GoalTimes();
			Assert.Equal(2, times.Count);
			Assert.Equal("05:1", times[0].text);
			Assert.Equal("06:1", times[1].text);

			// Home: the cars go back to the pool and the race is gone.
			Tap(GameObject.Find("RaceController/GUI/HomeButton"));
			Host.Run(RacingScaffold.STATE_SWITCH_SECONDS);
			Assert.Equal(GameState.RaceTrackMenu, GameStateManager.Instance.GetCurrentState());
			Assert.Null(RaceManager.instance);
			Car car = CustomCarPool.Instance.GetCar(1);
			Assert.Equal("CustomCarPool", car.transform.parent.name);
			Assert.Null(car.GetComponent<RaceCarController>());
		}

		[Fact]
		public void ASecondRaceMenuGoesAndLeavesTheFirstRegistered()
		{
			RacingScaffold.LoadGarage(1, false);
			RacingScaffold.OpenRaceMenu();
			RaceTrackMenu menu = RaceTrackMenu.instance;

			new GameObject("RaceTrackMenu").AddComponent<RaceTrackMenu>();
			Host.Step();

			Assert.Same(menu, RaceTrackMenu.instance);
		}

		[Fact]
		public void PlacesGoByArrivalAfterTheLastLapAndTheRaceResetsWithTheSamePlayers()
		{
			GoToTrack(2, false);
			RacingScaffold.Join(1, 2);
			RacingScaffold.StartRace();

			// Player 2 holds the pedal from the start, player 1 a second later.
			Host.SetTouches(RacingScaffold.Pedal(1, 2, TouchPhase.Began));
			Host.Run(1f);
			Host.SetTouches(RacingScaffold.Pedal(1, 2, TouchPhase.Stationary), RacingScaffold.Pedal(0, 1, TouchPhase.Began));
			Host.Step();
			Host.SetTouches(RacingScaffold.Pedal(1, 2, TouchPhase.Stationary), RacingScaffold.Pedal(0, 1, TouchPhase.Stationary));

			// Both have done a lap of two: nobody has a place yet.
			Host.Run(6f);
			Assert.Null(RacingScaffold.Prize(1));

			Host.Run(6f);
			Host.SetTouches();
			Assert.True(RacingScaffold.Prize(1).transform.position.x > 0, "player 2 (right) is first");
			Assert.True(RacingScaffold.Prize(2).transform.position.x < 0, "player 1 (left) is second");
			Assert.Null(RacingScaffold.Prize(3));

			// After the prizes have gone, both players are in the next race.
			Host.Run(8f);
			Assert.Null(RacingScaffold.Prize(1));
			Assert.Equal(2, RaceManager.instance.GetNrofPlayers());
		}

		/// <summary>
		/// A second tap on a joined player's button takes the player out: from between others the
		/// race goes on with the rest; the last one out hides the start button.
		/// </summary>
		[Fact]
		public void SecondTapLeavesTheRace()
		{
			GoToTrack(1, false);
			List<RacingEvent> events = RecordRacingEvents();
			RacingScaffold.Join(1, 2, 3);

			Tap(RacingScaffold.PlayerButton(2));
			Assert.Equal(2, RaceManager.instance.GetNrofPlayers());
			Car car2 = CustomCarPool.Instance.GetCar(2);
			Assert.Equal("CarPosition", car2.transform.parent.name);

			RacingScaffold.StartRace();
			Host.SetTouches(RacingScaffold.Pedal(0, 1, TouchPhase.Began), RacingScaffold.Pedal(1, 3, TouchPhase.Began));
			Host.Step();
			Host.SetTouches(RacingScaffold.Pedal(0, 1, TouchPhase.Stationary), RacingScaffold.Pedal(1, 3, TouchPhase.Stationary));
			Host.Run(10f);
			Host.SetTouches();
			Assert.Contains(RacingEvent.RaceCompleted, events);
			Assert.NotNull(RacingScaffold.Prize(2));
			Assert.Null(RacingScaffold.Prize(3));

			// Back for the next race, players 1 and 3 leave: the start button shrinks away.
			Host.Run(8f);
			GameObject startButton = GameObject.Find("RaceController/GUI/StartRaceButton");
			Assert.Equal(Vector3.one, startButton.transform.localScale);
			Tap(RacingScaffold.PlayerButton(1));
			Tap(RacingScaffold.PlayerButton(3));
			Host.Run(RacingScaffold.START_BUTTON_SECONDS);
			Assert.Equal(0, RaceManager.instance.GetNrofPlayers());
			Assert.Equal(Vector3.zero, startButton.transform.localScale);
		}

		/// <summary>
		/// One player holds the pedal for longer than a lap takes at full speed: the car spins out
		/// (and never gets round) only when offroad is on and the track has a danger zone.
		/// </summary>
		[Theory]
		[InlineData(true, true, false)]
		[InlineData(false, true, true)]
		[InlineData(true, false, true)]
		public void CarSpinsOutInADangerZoneOnlyWithOffroadOn(bool offroad, bool withDangerZone, bool finishes)
		{
			PlayerPrefs.SetString(GameController.OFFROAD_PLAYER_PREFS_KEY, offroad.ToString());
			GoToTrack(1, withDangerZone);
			RacingScaffold.Join(1);
			RacingScaffold.StartRace();

			Host.SetTouches(RacingScaffold.Pedal(0, 1, TouchPhase.Began));
			Host.Step();
			Host.SetTouches(RacingScaffold.Pedal(0, 1, TouchPhase.Stationary));
			Host.Run(8f);

			Assert.Equal(finishes, RacingScaffold.Prize(1) != null);
		}

		[Fact]
		public void TimerShowsSecondsAndTenthsAndStopsAt99Point9()
		{
			GoToTrack(1, false);
			RacingScaffold.Join(1);
			RacingScaffold.StartRace();
			Timer timer = GameObject.Find("RaceController/GUI/Timer").GetComponent<Timer>();
			TextMesh seconds = GameObject.Find("RaceController/GUI/Timer/Numbers/SecondsText").GetComponent<TextMesh>();
			TextMesh tenths = GameObject.Find("RaceController/GUI/Timer/Numbers/DecisecondsText").GetComponent<TextMesh>();

			Host.Run(5.35f - timer.GetCurrentTime());
			Assert.Equal("05:3", timer.GetCurrentTimeString());
			Assert.Equal("05", seconds.text);
			Assert.Equal("3", tenths.text);

			Host.Run(7f);
			Assert.Equal("12:3", timer.GetCurrentTimeString());
			Assert.Equal("12", seconds.text);

			Host.Run(100f);
			Assert.Equal(99.9f, timer.GetCurrentTime());
			Assert.Equal("99:9", timer.GetCurrentTimeString());
			Assert.Equal("99", seconds.text);
			Assert.Equal("9", tenths.text);
		}
	}
}

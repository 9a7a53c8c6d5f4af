using System;
using System.Collections.Generic;
using System.Linq;
using Mimenia.SDK;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The Player's replay recorder: a session's mouse input is recorded after the load and played back over the same save.
	/// </summary>
	[Collection("Engine")]
	public class ReplayTests : IDisposable
	{
		public ReplayTests()
		{
			Engine.Reset();
			GameStart.NewDevice();
		}

		public void Dispose()
		{
			Engine.Reset();
		}

		/// <summary>
		/// What the game reads of the mouse (through the SDK's Input) on each press and release, with a number drawn then.
		/// </summary>
		private class InputProbe : MonoBehaviour
		{
			public readonly List<string> Seen = new List<string>();

			private void Update()
			{
				if (Mimenia.SDK.Input.GetMouseButtonDown(0) || Mimenia.SDK.Input.GetMouseButtonUp(0))
					Seen.Add(Mimenia.SDK.Input.GetMouseButtonState(0) + " " + Mimenia.SDK.Input.mousePosition + " " + global::Random.Range(0, 1000) + " " + Time.deltaTime);
			}
		}

		private static void Mouse(float _x, float _y, bool _pressed, float _frameTime)
		{
			UnityEngine.Input.SetMousePosition(new Vector3(_x, _y, 0f));
			UnityEngine.Input.SetMouseButton(0, _pressed);
			Engine.Step(_frameTime);
		}

		[Fact]
		public void TheSaveKeepsItsSizeFromStartToStart()
		{
			GameStart.Scene().Save();
			// Each start records a replay, which the quit's save keeps with the two before it.
			List<int> sizes = new List<int>();
			for (int start = 0; start < 6; start++)
			{
				GameStart.Restart();
				Engine.Quit();
				sizes.Add(PlayerPrefs.GetString("data_0").Length);
			}
			Assert.InRange(sizes[5], sizes[3] * 0.95, sizes[3] * 1.05);

			// The oldest kept replay still plays back on the town that it started from.
			ReplayManager replays = GameStart.Restart().GetComponent<ReplayManager>();
			Assert.Equal(3, replays.Replays.Count);
			replays.Play(replays.Replays[2]);
			Assert.True(replays.IsPlaying);
			GameStart.RunUntil(() => !replays.IsPlaying);
		}

		[Fact]
		public void APlayedBackRecordingGivesTheRecordedInputAndRandomNumbers()
		{
			Player first = GameStart.Scene();
			first.Save();

			// The next start, with the recorder on the scene's Player; the numbers drawn from the load on are kept.
			List<float> drawn = new List<float>();
			Action<float, string> keep = (_value, _trace) => drawn.Add(_value);
			Action<Player, bool> fromLoad = (_player, _first) => global::Random.OnNext += keep;
			Player.OnBeforeLoad += fromLoad;
			Player player = GameStart.Restart();
			Player.OnBeforeLoad -= fromLoad;
			ReplayManager replays = player.GetComponent<ReplayManager>();
			Assert.True(replays.IsRecording);
			InputProbe probe = new GameObject("Probe").AddComponent<InputProbe>();

			// A drag, then a tap elsewhere.
			Mouse(0f, 0f, false, 0.02f);
			Mouse(120f, 80f, true, 0.03f);
			Assert.Equal(Mimenia.SDK.Input.MouseState.NotPressed, Mimenia.SDK.Input.GetMouseButtonState(1));
			Mouse(150f, 95f, true, 0.02f);
			Mouse(200f, 140f, true, 0.04f);
			Mouse(200f, 140f, false, 0.02f);
			Mouse(200f, 140f, false, 0.02f);
			Mouse(40f, 60f, true, 0.05f);
			Mouse(40f, 60f, false, 0.02f);
			Mouse(40f, 60f, false, 0.02f);
			Mouse(40f, 60f, false, 0.02f);
			global::Random.OnNext -= keep;
			Replay replay = replays.StopRecording();
			List<string> recorded = new List<string>(probe.Seen);
			Assert.Equal(4, recorded.Count);
			Assert.StartsWith("Down (120.0, 80.0, 0.0)", recorded[0]);
			Assert.StartsWith("Up (200.0, 140.0, 0.0)", recorded[1]);

			// Played back while the live mouse stays still: the game reads the same input, steps and numbers.
			probe.Seen.Clear();
			replays.Play(replay);
			GameStart.RunUntil(() => !replays.IsPlaying);
			Assert.Equal(recorded, probe.Seen);
			Assert.Equal(drawn, replays.randomValues[0].Select(_info => _info.Value));
			Assert.False(Mimenia.SDK.Input.ManualInputMode);

			// The replayed town is not saved over the player's own, until that is loaded again.
			string saved = PlayerPrefs.GetString("data_0");
			Engine.Step(0.2f);
			player.Save();
			Assert.Equal(saved, PlayerPrefs.GetString("data_0"));
			player.Load((string)null);
			GameStart.RunUntil(() => replays.IsRecording);
			Engine.Step(0.2f);
			player.Save();
			Assert.NotEqual(saved, PlayerPrefs.GetString("data_0"));
		}
	}
}

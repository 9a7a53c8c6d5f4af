using System;
using Mimenia.SDK;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The start program's scene, as a new player meets it.
	/// </summary>
	[Collection("Engine")]
	public class StartTests : IDisposable
	{
		public StartTests()
		{
			Engine.Reset();
			GameStart.NewDevice();
		}

		public void Dispose()
		{
			Engine.Reset();
		}

		[Fact]
		public void TheSceneLoadsANewPlayer()
		{
			var player = GameStart.Scene();
			Assert.Equal(1, player.level);
		}
	}
}

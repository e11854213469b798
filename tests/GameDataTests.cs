using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameDataTests
{
	public GameDataTests()
	{
		Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory().FullName);
		Engine.Reset();
	}

	static GameData Start()
	{
		Engine.Reset();
		new GameObject("GameData", typeof(GameData));
		Engine.Frame();
		return GameData.instance;
	}

	[Fact]
	public void SavedUserDataIsReadBackAtTheNextStart()
	{
		var first = Start();
		first.UserData.Cash = 12500;
		first.UserData.OpenBalls = "0,2";
		first.SaveUserData();

		var next = Start();
		Assert.NotSame(first, next);
		Assert.Equal(12500, next.UserData.Cash);
		Assert.Equal("0,2", next.UserData.OpenBalls);
	}
}

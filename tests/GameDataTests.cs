using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameDataTests
{
	public GameDataTests()
	{
		Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory().FullName);
	}

	[Fact]
	public void SavedUserDataIsReadBackAtTheNextStart()
	{
		Host.Start();
		var first = GameData.instance;
		first.UserData.Cash = 12500;
		first.UserData.OpenBalls = "0,2";
		first.SaveUserData();

		Host.Start();
		Assert.NotSame(first, GameData.instance);
		Assert.Equal(12500, GameData.instance.UserData.Cash);
		Assert.Equal("0,2", GameData.instance.UserData.OpenBalls);
	}
}

using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class BootAndMenuTests
{
	[Fact]
	public void TwoPlayersJoinAndStartReachesTheFirstFloor()
	{
		GameHarness.StartGame(2);

		Assert.Equal(2, System.Linq.Enumerable.Count(PlayerConnectionManager.instance.playerConnections, c => c != null));
		Assert.True(GameSession.instance.currentBoard.generated);
		Assert.Equal(0, GameSession.instance.turnCreature.playerIndex);
		Assert.Empty(GameHarness.Errors());
	}
}

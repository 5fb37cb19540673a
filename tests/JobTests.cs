// One test a job of shared/JOBS.md, run through the example as a user runs it.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void FirstStartPlaysTheIntroThenOpensTheTitleWithTheMenuMusic()
	{
		Game.Start(false);
		Game.Run("wait 1");
		// the bike rezzes in while the camera rides the intro track
		Assert.NotNull(Object.FindObjectOfType(typeof(BikeResFX)));
		Assert.Equal("CameraIntro", GameObject.Find("CameraRoot").transform.parent.name);
		Assert.False(Game.Shows("Btn_Play"));
		Game.Run("wait 5", "show");
		Assert.Null(Object.FindObjectOfType(typeof(BikeResFX)));
		Assert.Null(GameObject.Find("CameraRoot").transform.parent);
		foreach (string button in new[] { "Btn_Play", "Btn_Quality", "Btn_Fullscreen", "Btn_EnterCode", "Btn_MoreTronGames" })
			Assert.True(Game.Shows(button), button);
		Assert.True(Game.Shows("Full screen"));
		Assert.Contains("  sound  MenuMusic1", Game.Output);
		// the common bundle's music is registered under its own names
		Assert.True(ResourceMgr.Inst.Find<AssetResource>("MusicUrbanEasy").IsLoaded);
		Assert.Empty(Engine.Errors);
	}
}

public class TitleTests
{
	[Fact]
	public void FullscreenTogglesWithItsLabelAndMoreGamesTracksAndOpensTheUrl()
	{
		Game.Start(false);
		Game.Run("wait 6", "click Btn_Fullscreen");
		Assert.True(Screen.fullScreen);
		Assert.Equal(1024, Screen.width);
		Assert.Equal(768, Screen.height);
		Assert.True(Game.Shows("Windowed"));
		Game.Run("click Btn_Fullscreen");
		Assert.False(Screen.fullScreen);
		Assert.True(Game.Shows("Full screen"));
		Game.Run("click Btn_MoreTronGames");
		Assert.Contains("portal: track(RequestMoreGames)", Game.Output);
		Assert.Contains("[url] https://games.example.org/more-games", Game.Output);
	}
}

public class GameDataTests
{
	[Fact]
	public void PublishDataGivesOneStreamedPlayerPerPieceAndLCGameItsTracksAndUnlockGraph()
	{
		LCPublishData data = Scenes.PublishData(false);
		// regenerating replaces the generated players instead of adding more
		data.RegenerateProducts();
		List<PublishData.Player> generated = data.streamedPlayers.FindAll(p => p.isGenerated);
		Assert.Equal(new[] { "Left.unity3d", "Right.unity3d", "Straight.unity3d" }, generated.Select(p => p.path).OrderBy(p => p));
		Assert.True(generated.TrueForAll(p => p.levels.Count == 1 && p.levels[0].isAdditive));

		LCGame game = Game.Managers().GetComponent<LCGame>();
		Assert.Equal(new[] { "UrbanMed", "UrbanEasySurvival" }, game.FindTrack("UrbanEasy").unlocks);
		Assert.Equal("UrbanEasySurvival", game.FindTrack("UrbanEasy").survivalSibling);
		Assert.Equal("UrbanMedSurvival", game.FindSurvivalTrack(2).id);
		Assert.Equal(3, game.FindSurvivalTrack(1).lazyMods.Count);
		Assert.Equal(3, ((LCGame.ArenaTrack)game.FindTrack("Arena")).lapCount);
		Assert.Equal("ArenaSurvival", game.FindTrack("Arena").survivalSibling);
		Assert.False(game.FindTrack("UrbanSecret").isUnlocked);
		Assert.Null(game.FindTrack("Nowhere"));
		Assert.Equal(VoxelAABB.Side.West, game.FindMod("Left").data.exitSide);
	}
}

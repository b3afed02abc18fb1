/*
 * Checks that launch shows the main menu, and that entering town starts play with the player at
 * the town entry, holding the first race's base max HP, with the in-game HUD shown.
 */
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void StartShowsMenuThenSingleplayerEntersTown()
    {
        Assert.Contains("Hud/Menu/MainPanel", Host.Screen());

        EnterTown();

        Assert.True(Game.Playing);
        Assert.Equal(Game.town.entry.position, Game.player.transform.position);
        Assert.Equal(Game.hud.characterCreate.RaceAssetAtIndex(0).baseHP, Game.player.Stats.MaxHP);
        Assert.Contains("Hud/InGame/Status/HP", Host.Screen());
        Assert.False(Game.hud.playerList.gameObject.activeSelf);   // online only
        Assert.Empty(Engine.Errors);
    }
}

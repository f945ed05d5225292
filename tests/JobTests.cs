// One test for each job of ../shared/JOBS.md, through the example's scenes and the buttons' methods.
using System.Linq;
using UnityEngine;
using Xunit;
using static Board;

/// <summary>
/// Each test builds its scene through Board: Play starts a seeded game, Empty clears crates and
/// boosters and places the player, Put drops a prefab on a cell, and Press works buttons and then
/// runs time.
/// </summary>
public class JobTests
{
    [Fact]
    public void PlayFromMenuLoadsTheGameScene()
    {
        Example.Start();
        // Time is stopped first, so the later check for a scale of 1 shows that pressing play
        // restores it.
        Time.timeScale = 0;
        Assert.True(Example.Press("play"));
        Engine.Frame();
        Assert.Equal(1, Time.timeScale);
        Assert.True(Game != null && Game.gameObject.activeInHierarchy);
        Assert.DoesNotContain(Engine.Objects, o => o.GetComponent<MenuGame>() != null);
    }

    [Fact]
    public void GameStartSpawnsCratesOnCountedCellsThenThePlayerOnTop()
    {
        Play(seed: 4);
        // Seed 4 fixes the start layout, and the extra second lets the start spawn finish while
        // Play holds the cranes off.
        Engine.Run(1);
        Assert.Equal(0, Game.score);
        Assert.InRange(Items().Length, 20, 39);
        foreach (var cell in Example.Cells)
        {
            // A crate belongs to a cell's column when it is within 1 of the cell centre on both x
            // and z; cells sit 2 apart, so each crate matches at most one cell.
            var column = Items().Count(o => Mathf.Abs(o.transform.position.x - cell.transform.position.x) < 1 &&
                                           Mathf.Abs(o.transform.position.z - cell.transform.position.z) < 1);
            Assert.Equal(column, cell.countBox);
            Assert.InRange(cell.countBox, 0, 5);
        }

        var under = Example.Cells.Cast<Cell>().Single(c => Mathf.Abs(c.transform.position.x - Player.transform.position.x) < 1 &&
                                                           Mathf.Abs(c.transform.position.z - Player.transform.position.z) < 1);
        Assert.True(under.countBox < 5);
        // Each crate is 2 high and the player's feet sit 0.05 below the surface, so on 3 crates
        // the player stands at 3 * 2 - 0.05 = 5.95.
        AssertAt(Player.gameObject, under.transform.position.x, under.countBox * 2 - 0.05f, under.transform.position.z);
    }

    [Fact]
    public void ScoreTextShowsTheScore()
    {
        Play();
        Game.score = 12;
        Engine.Frame();
        Assert.Equal("Score: 12", Game.scoreText.text);
    }

    [Fact]
    public void CraneDropsACrateOnACellAndGoes()
    {
        Empty(0, -8, cranes: true);
        GameObject crane = null;
        while (crane == null)
        {
            Engine.Frame();
            crane = Engine.Objects.FirstOrDefault(o => o.GetComponent<Crane>() != null);
        }

        Assert.Equal(4.99f, Game.timeSpawnCrane, 3);
        while (crane != null) Engine.Frame();
        // Crates below height 12 are taken as dropped, and exactly one is expected; because Empty
        // set every count to 0, it must be counted in its own cell and nowhere else.
        var dropped = Items().Where(o => o.transform.position.y < 12).ToArray();
        Assert.Single(dropped);
        Assert.Equal(1, Count(dropped[0].transform.position.x, dropped[0].transform.position.z));
        Assert.Equal(1, Example.Cells.Cast<Cell>().Sum(c => c.countBox));
    }

    [Fact]
    public void WalkMovesOneCell()
    {
        Empty(4, -4);
        Press(1.5f, "left");
        AssertAt(Player.gameObject, 2, -0.05f, -4);
        Assert.Equal(-1, Player.transform.forward.x, 3);
        // Left and up pressed in the same frame still end one cell further left with the same
        // facing, so the up press neither moves nor turns the player.
        Press(1.5f, "left", "up");
        AssertAt(Player.gameObject, 0, -0.05f, -4);
        Assert.Equal(-1, Player.transform.forward.x, 3);
    }

    [Fact]
    public void PushMovesALoneCrateAndItsCount()
    {
        Empty(4, -4);
        var crate = Put("Red", 2, -4);
        // Count maps (x, z) to cell [x / 2, (z + 8) / 2], so this push moves one count from cell
        // [1, 2] to cell [0, 2].
        Press(1.5f, "left");
        AssertAt(crate, 0, 1, -4);
        AssertAt(Player.gameObject, 2, -0.05f, -4);
        Assert.Equal(0, Count(2, -4));
        Assert.Equal(1, Count(0, -4));
    }

    [Fact]
    public void JumpRisesTwoAndFallsBack()
    {
        Empty(4, -4);
        Assert.True(Example.Press("jump"));
        float top = 0;
        // The peak height over 100 frames is kept, and -0.05 + 2 = 1.95 means the jump rises one
        // crate height.
        for (int i = 0; i < 100; i++, Engine.Frame()) top = System.Math.Max(top, Player.transform.position.y);
        Assert.Equal(1.95f, top, 2);
        AssertAt(Player.gameObject, 4, -0.05f, -4);
    }

    [Fact]
    public void HopClimbsOntoAOneCrateStep()
    {
        Empty(4, -4);
        Put("Red", 2, -4);
        Press(2.5f, "hop", "left");
        AssertAt(Player.gameObject, 2, 1.95f, -4);
    }

    [Fact]
    public void PushThatMakesARowOfThreeScoresNineAndClearsIt()
    {
        Empty(8, -4);
        Put("Red", 0, -4);
        Put("Red", 2, -4);
        var above = Put("Blue", 2, -4, 1);
        Put("Red", 6, -4);
        // Pushing the red at 6 to 4 lines up reds at 0, 2 and 4, which scores 9; the blue on the
        // middle red then drops to level 0, at y = 1, and leaves a count of 1 in its cell.
        Press(1.1f, "left");
        Assert.Equal(9, Game.score);
        Assert.Contains(Engine.Objects, o => o.GetComponent<DestroyBoxAnimation>() != null);
        Engine.Run(1.5f);
        Assert.DoesNotContain(Engine.Objects, o => o.GetComponent<DestroyBoxAnimation>() != null);
        Assert.Equal(new[] { above }, Items());
        AssertAt(above, 2, 1, -4);
        Assert.Equal(1, Count(2, -4));
        Assert.Equal(0, Count(0, -4) + Count(4, -4));
    }

    [Fact]
    public void CrateOnTheHeadEndsTheGame()
    {
        Empty(4, -4, cranes: true);
        Game.score = 3;
        // Level 5 puts the crate at y = 11, and because it is not settled it falls on the player
        // during the 3 seconds.
        Put("Red", 4, -4, 5, settle: false);
        Engine.Run(3);
        Assert.True(Example.DeadPanel.activeSelf);
        Assert.False(Example.GamePanel.activeSelf);
        Assert.Equal("Score: 3", Game.deadScore.text);
        Assert.False(Example.Camera.GetComponent<AudioSource>().enabled);
        Assert.DoesNotContain(Engine.Objects, o => o.name == "Head");
        // After death a move press returns false, and no crane spawns for 400 frames even though
        // cranes are on.
        Assert.False(Example.Press("left"));
        for (int i = 0; i < 400; i++, Engine.Frame())
            Assert.DoesNotContain(Engine.Objects, o => o.GetComponent<Crane>() != null);
    }

    [Fact]
    public void WalkingIntoABoosterTakesIt()
    {
        Empty(6, -4);
        var booster = Put("Booster", 4, -4).GetComponent<Buster>();
        Assert.Equal(1, Count(4, -4));
        Press(1.5f, "left");
        Assert.Equal(booster.gameObject, Player.buster);
        Assert.Equal(0, Count(4, -4));
        Assert.Equal(booster.busterName, Game.iconBuster.GetComponent<UnityEngine.UI.Image>().sprite.name);
        Assert.True(Game.busterButton.activeSelf);
    }

    [Fact]
    public void HammerBreaksTheCrateInFront()
    {
        // The player faces -x after TakeBooster, so the hammer breaks the crate at (2, -4) for 1
        // point and the blue above it falls to y = 1.
        TakeBooster("Hammer");
        Put("Red", 2, -4);
        var above = Put("Blue", 2, -4, 1);
        Press(1.5f, "booster");
        Assert.Equal(1, Game.score);
        AssertAt(above, 2, 1, -4);
        Assert.Equal(1, Count(2, -4));
        Assert.True(Player.buster == null);
        Assert.Null(Game.iconBuster.GetComponent<UnityEngine.UI.Image>().sprite);
        Assert.False(Game.busterButton.activeSelf);
    }

    [Fact]
    public void EnergyDoublesTheJumpForTenSeconds()
    {
        TakeBooster("Energy");
        // Right after use the icon is hidden, and the jump peak of 3.95 is twice the 2-high rise
        // of an ordinary jump.
        Press(0.6f, "booster");
        Assert.False(Game.iconBuster.activeSelf);
        Assert.True(Example.Press("jump"));
        float top = 0;
        for (int i = 0; i < 200; i++, Engine.Frame()) top = System.Math.Max(top, Player.transform.position.y);
        Assert.Equal(3.95f, top, 2);
        Engine.Run(6);
        Assert.False(Player.superJump);
        Assert.True(Game.iconBuster.activeSelf);
        Assert.Null(Game.iconBuster.GetComponent<UnityEngine.UI.Image>().sprite);
    }

    [Fact]
    public void WeightPushesACrateWithTheCrateOnIt()
    {
        TakeBooster("Weight");
        var bottom = Put("Red", 2, -4);
        var top = Put("Blue", 2, -4, 1);
        // The booster is used before the move, so the left press pushes the red and the blue on it
        // together.
        Press(0.1f, "booster");
        Press(2, "left");
        AssertAt(bottom, 0, 1, -4);
        AssertAt(top, 0, 3, -4);
        Assert.Equal(0, Count(2, -4));
        Assert.Equal(2, Count(0, -4));
    }

    [Fact]
    public void SilverBombClearsTheBoxAroundThePlayer()
    {
        TakeBooster("Silver");
        Put("Red", 2, -4);
        Put("Blue", 6, -4);
        Put("Green", 4, -2);
        var far = Put("Yellow", 8, -4);
        // The crates at (2, -4), (6, -4) and (4, -2) are cleared for 3 points, while the yellow at
        // (8, -4) stays.
        Press(1.5f, "booster");
        Assert.Equal(3, Game.score);
        Assert.Equal(new[] { far }, Items());
    }

    [Fact]
    public void ColourBoosterClearsEveryCrateOfItsColour()
    {
        TakeBooster("Red");
        Put("Red", 0, -8);
        Put("Red", 10, 2);
        var blue = Put("Blue", 2, -4);
        Press(1.5f, "booster");
        Assert.Equal(2, Game.score);
        Assert.Equal(new[] { blue }, Items());
    }

    [Fact]
    public void PauseStopsPlayAndResumeGoesOn()
    {
        Empty(4, -4);
        // A crate at level 3 starts at y = 7; pause stops time, so it is still there after a
        // second, and a move press is refused.
        var crate = Put("Red", 8, -8, 3, settle: false);
        Press(1, "pause");
        Assert.Equal(0, Time.timeScale);
        Assert.True(Example.PausePanel.activeSelf);
        AssertAt(crate, 8, 7, -8);
        Assert.False(Example.Press("left"));
        // Resume and left in one frame restart play, so the crate falls to y = 1 and the player
        // walks from x = 4 to 2.
        Press(1.5f, "resume", "left");
        Assert.True(Example.GamePanel.activeSelf);
        AssertAt(crate, 8, 1, -8);
        AssertAt(Player.gameObject, 2, -0.05f, -4);
    }

    [Fact]
    public void RestartBeginsANewGame()
    {
        Play();
        var old = Game;
        old.score = 7;
        Press(0.1f, "pause", "restart");
        // Unity's equality reports a destroyed object as null, so old == null shows the old
        // controller is gone and a fresh one with score 0 has taken over.
        Assert.True(old == null);
        Assert.Equal(0, Game.score);
        Assert.Equal(1, Time.timeScale);
    }
}

// The rules and branches that the jobs rest on.
using System.Linq;
using UnityEngine;
using Xunit;
using static Board;

public class RuleTests
{
    [Fact]
    public void WallStopsAWalkAndWalkingOffAStackFalls()
    {
        // At x = 0 a left press does not move the player; then, standing on a crate at (2, -4),
        // the player walks right off it onto (4, -4) and falls to the floor.
        Empty(0, -4);
        Press(1.5f, "left");
        AssertAt(Player.gameObject, 0, -0.05f, -4);
        Put("Red", 2, -4);
        Player.transform.position = new Vector3(2, 1.95f, -4);
        Engine.Run(0.3f);
        Press(2, "right");
        AssertAt(Player.gameObject, 4, -0.05f, -4);
    }

    [Fact]
    public void BlockedCratesAndThePlayerStay()
    {
        Empty(4, -6);
        // Each neighbour of (4, -6) is blocked: a Heavy to the left, a stack of two above, a crate
        // backed by another to the right, and a crate below, so no press may move anything.
        var crates = new[]
        {
            Put("Heavy", 2, -6), Put("Red", 4, -4), Put("Blue", 4, -4, 1), Put("Green", 6, -6), Put("Yellow", 8, -6),
            Put("Red", 4, -8)
        };
        var places = crates.Select(c => c.transform.position).ToArray();
        foreach (string direction in new[] { "left", "up", "right", "down" })
        {
            Press(1.5f, direction);
            AssertAt(Player.gameObject, 4, -0.05f, -6);
        }

        for (int i = 0; i < crates.Length; i++) AssertAt(crates[i], places[i].x, places[i].y, places[i].z);
        Assert.Equal(1, Count(2, -6));
        Assert.Equal(2, Count(4, -4));
    }

    [Fact]
    public void GroupOfTwoStays()
    {
        Empty(6, -4);
        Put("Red", 0, -4);
        Put("Red", 4, -4);
        // Pushing the red from 4 to 2 makes only two reds in a row, so nothing scores.
        Press(2, "left");
        Assert.Equal(0, Game.score);
        Assert.Equal(2, Items().Length);
    }

    [Fact]
    public void CratesThatFallAreMatchedInTurn()
    {
        Empty(6, -6);
        Put("Red", 2, -4);
        Put("Red", 2, -2);
        Put("Blue", 2, -4, 1);
        Put("Blue", 0, -4);
        Put("Blue", 4, -4);
        Put("Red", 4, -6);
        // Pushing the red at (4, -6) to (2, -6) lines up three reds along x = 2 for 9 points; the
        // blue on (2, -4) then falls into the blue row at z = -4 for 9 more, 18 in all.
        Press(4, "left");
        Assert.Equal(18, Game.score);
        Assert.Empty(Items());
        Assert.Equal(0, Example.Cells.Cast<Cell>().Sum(c => c.countBox));
    }

    [Fact]
    public void HopJumpsForwardOrPushesTheUpperCrateOfTwo()
    {
        Empty(4, -4);
        // With nothing ahead, a hop moves one cell; against two crates it pushes the upper one to
        // (6, -4) and lands on the lower one.
        Press(2, "hop", "left");
        AssertAt(Player.gameObject, 2, -0.05f, -4);
        Put("Red", 4, -4);
        var upper = Put("Blue", 4, -4, 1);
        Press(3, "hop", "right");
        AssertAt(upper, 6, 1, -4);
        AssertAt(Player.gameObject, 4, 1.95f, -4);
        Assert.Equal(1, Count(4, -4));
        Assert.Equal(1, Count(6, -4));
    }

    [Fact]
    public void CrateOnAJumpingHeadBreaksForFive()
    {
        Empty(4, -4);
        Assert.True(Example.Press("jump"));
        // The crate dropped from level 3 meets the jumping player, breaks for 5 points, and the
        // game goes on.
        Put("Red", 4, -4, 3);
        Engine.Run(2);
        Assert.Equal(5, Game.score);
        Assert.Empty(Items());
        Assert.True(Example.GamePanel.activeSelf);
    }

    [Fact]
    public void BoosterIsTakenByStandingOnItOrByItsFallOnTheHead()
    {
        Empty(4, -4);
        var under = Put("Booster", 2, -4);
        under.GetComponent<Buster>().busterName = "Hammer";
        // Standing on a booster takes it and drops the player to the floor; a booster falling from
        // level 4 onto the head is also taken without ending the game.
        Player.transform.position = new Vector3(2, 1.95f, -4);
        Engine.Run(1);
        Assert.Equal(under, Player.buster);
        AssertAt(Player.gameObject, 2, -0.05f, -4);
        Press(1.5f, "booster");
        Assert.True(Player.buster == null);
        var falling = Put("Booster", 2, -4, 4, settle: false);
        Engine.Run(2);
        Assert.Equal(falling, Player.buster);
        Assert.True(Example.GamePanel.activeSelf);
        Assert.Equal(0, Count(2, -4));
    }

    [Fact]
    public void WeightPushesTwoCratesInARow()
    {
        TakeBooster("Weight");
        var near = Put("Red", 4, -2);
        var far = Put("Blue", 4, 0);
        Press(0.1f, "booster");
        // Up moves along +z, pushing both crates one cell each.
        Press(2, "up");
        AssertAt(near, 4, 1, 0);
        AssertAt(far, 4, 1, 2);
        Assert.Equal(0, Count(4, -2));
        Assert.Equal(1, Count(4, 0));
        Assert.Equal(1, Count(4, 2));
    }

    [Fact]
    public void HiddenBoosterButtonIsNotPressed()
    {
        Play();
        // Without a booster the button is hidden, and a press on it returns false.
        Assert.False(Example.Press("booster"));
        Assert.False(Game.busterButton.activeSelf);
    }
}

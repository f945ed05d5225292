// Sets up the example's "game" scene for a test: the same prefabs, placed on chosen cells.
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Board
{
    public static PlayerController Player => Example.Player;
    public static GameController Game => Example.Game;

    /// <summary>Plays from the menu with a fixed seed and runs until the start spawn is done.</summary>
    public static void Play(int seed = 1, bool cranes = false)
    {
        Random.InitState(seed);
        Example.Start();
        Example.Press("play");
        Engine.Frame();
        if (!cranes) Game.timeSpawnCrane = 1000;
        Engine.Run(1);
    }

    /// <summary>Plays, then takes every crate and booster away and stands the player on the floor at (x, z).</summary>
    public static void Empty(float x, float z, bool cranes = false)
    {
        Play(1, cranes);
        foreach (var item in Items()) Object.Destroy(item);
        Engine.Frame();
        foreach (var cell in Example.Cells) cell.countBox = 0;
        Player.transform.position = new Vector3(x, -0.05f, z);
        Engine.Run(0.3f);
    }

    public static GameObject[] Items() =>
        Engine.Objects.Where(o => o.CompareTag("Box") || o.CompareTag("Buster")).ToArray();

    /// <summary>A copy of a prefab ("Red", "Heavy", "Booster", ...) on cell (x, z), at that stack level.</summary>
    public static GameObject Put(string prefab, float x, float z, int level = 0, bool settle = true)
    {
        var original = prefab == "Heavy" ? Example.Heavy : prefab == "Booster" ? Example.Booster : Example.Crates[prefab];
        var item = Object.Instantiate(original, new Vector3(x, 2 * level + 1, z), Quaternion.identity);
        if (item.GetComponent<Box>()) item.GetComponent<Box>().boxInGame = true;
        if (settle) Engine.Run(0.5f);
        return item;
    }

    public static int Count(float x, float z) => Example.Cells[(int)x / 2, ((int)z + 8) / 2].countBox;

    /// <summary>Presses the buttons in one frame and runs the game for that many seconds.</summary>
    public static void Press(float seconds, params string[] words)
    {
        foreach (string word in words) Assert.True(Example.Press(word), word);
        Engine.Run(seconds);
    }

    /// <summary>Puts a booster on (4, -4), walks the player from (6, -4) into it and names it.</summary>
    public static Buster TakeBooster(string name)
    {
        Empty(6, -4);
        var booster = Put("Booster", 4, -4).GetComponent<Buster>();
        Press(1.5f, "left");
        Assert.Equal(booster.gameObject, Player.buster);
        booster.busterName = name;
        return booster;
    }

    public static void AssertAt(GameObject item, float x, float y, float z)
    {
        Vector3 p = item.transform.position;
        Assert.True(Mathf.Abs(p.x - x) < 0.05f && Mathf.Abs(p.y - y) < 0.05f && Mathf.Abs(p.z - z) < 0.05f,
            $"{item.name} at {p}, not ({x}, {y}, {z})");
    }
}

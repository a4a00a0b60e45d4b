// Stand-ins for the game's own classes (DSPGAME.exe), which can't be had here: only the members that
// DrawPlanet.cs calls, with plain behaviour. The planet's foundation is a grid of one tile per screen
// pixel, index = row * width + column in GUI coordinates.
using System.Runtime.CompilerServices;
using UnityEngine;

public static class GameMain
{
    public static Player mainPlayer;
    public static PlanetData localPlanet;
}

public class Player
{
    public PlayerController controller;
    public int sandCount;
}

public class PlayerController
{
    public PlayerAction_Build actionBuild;
}

public class PlayerAction_Build
{
    public BuildTool_Reform reformTool;
}

public class PlanetData
{
    public PlanetFactory factory;
}

public class PlanetFactory
{
    public PlatformSystem platformSystem;
    private readonly bool[] levelled;

    public PlanetFactory(PlatformSystem platformSystem)
    {
        this.platformSystem = platformSystem;
        levelled = new bool[platformSystem.reformData.Length];
    }

    // The sand that levelling the given cells costs: one for each cell on the planet not yet levelled.
    public int ComputeFlattenTerrainReform(Vector3[] points, Vector3 center, float radius, int pointsCount, float fade0, float fade1)
    {
        int cost = 0;
        for (int i = 0; i < pointsCount; i++)
        {
            int index = platformSystem.IndexAt((int)points[i].x, (int)points[i].y);
            if (index >= 0 && !levelled[index]) cost++;
        }
        return cost;
    }

    // Levels the reformSize x reformSize square centred on center.
    public void FlattenTerrainReform(Vector3 center, float radius, int reformSize, bool veinBuried, float fade0)
    {
        for (int row = 0; row < reformSize; row++)
            for (int column = 0; column < reformSize; column++)
            {
                int index = platformSystem.IndexAt((int)center.x - reformSize / 2 + column, (int)center.y - reformSize / 2 + row);
                if (index >= 0) levelled[index] = true;
            }
    }
}

public class PlatformSystem
{
    public readonly int width, height;
    public byte[] reformData;
    private readonly int[] colors;
    public Color[] reformCustomColors = new Color[16];

    public PlatformSystem(int width, int height)
    {
        this.width = width;
        this.height = height;
        reformData = new byte[width * height];
        colors = new int[width * height];
    }

    // The tile under (column, row), or -1 off the planet.
    public int IndexAt(int column, int row) => column >= 0 && column < width && row >= 0 && row < height ? row * width + column : -1;

    public void SetReformType(int index, int type) => reformData[index] = (byte)type;
    public void SetReformColor(int index, int color) => colors[index] = color;
    public int GetReformColor(int index) => colors[index];

    // The game uploads the custom colours to the planet's colour texture; nothing is drawn here.
    public void RefreshColorsTexture() { }
}

public class BuildTool_Reform
{
    public bool active;
    public PlanetFactory factory;
    public Player player;
    public int brushSize = 3;
    public int brushType = 1;
    public int brushColor;
    public int[] cursorIndices = new int[100];
    public Vector3[] cursorPoints = new Vector3[100];
    public int cursorPointCount;
    public Vector3 reformCenterPoint;
    public bool buryVeins;

    // Fills the brushSize x brushSize square centred under the mouse, row by row, into the cursor arrays.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UpdateRaycast()
    {
        int x = (int)Input.mousePosition.x, y = Screen.height - (int)Input.mousePosition.y;
        reformCenterPoint = new Vector3(x, y, 0);
        cursorPointCount = brushSize * brushSize;
        for (int i = 0; i < cursorPointCount; i++)
        {
            int column = x - brushSize / 2 + i % brushSize, row = y - brushSize / 2 + i / brushSize;
            cursorPoints[i] = new Vector3(column, row, 0);
            cursorIndices[i] = factory.platformSystem.IndexAt(column, row);
        }
    }

    // The game's own painting of the cursor cells with the tool's type and colour, charging the levelling's sand.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ReformAction()
    {
        int cost = factory.ComputeFlattenTerrainReform(cursorPoints, reformCenterPoint, brushSize, cursorPointCount, 3f, 1f);
        if (player.sandCount < cost) return;
        player.sandCount -= cost;
        factory.FlattenTerrainReform(reformCenterPoint, brushSize, brushSize, buryVeins, 3f);
        for (int i = 0; i < cursorPointCount; i++)
        {
            if (cursorIndices[i] < 0) continue;
            factory.platformSystem.SetReformType(cursorIndices[i], brushType);
            factory.platformSystem.SetReformColor(cursorIndices[i], brushColor);
        }
    }
}

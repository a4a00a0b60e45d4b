using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using HarmonyLib;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The real plug-in, with its Harmony patches, in the stand-in host, each test on a new game in a new folder.
public class DrawPlanetTests : IDisposable
{
    /// <summary>
    /// One frame holding Left Alt and 2; each such frame toggles the window, so two in a row close
    /// it and a third opens it again.
    /// </summary>
    const string Open = "key LeftAlt Alpha2";
    readonly string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()) + "/";
    readonly string folder;
    readonly Host host;

    public DrawPlanetTests()
    {
        folder = root + "DysonSphereBluePrints/";
        Directory.CreateDirectory(root);
        // This must come before new Host, because the host takes the current directory as the
        // game's folder, so the plug-in's stamp folder ends up under root.
        Directory.SetCurrentDirectory(root);
        // A new game process: the plug-in's patches and static fields as before it was loaded.
        new Harmony(DrawPlanet.DrawPlanet.GUID).UnpatchAll(DrawPlanet.DrawPlanet.GUID);
        // The plug-in's class stays loaded between tests, so rerunning its type initializer puts
        // its static fields back to their first values.
        typeof(DrawPlanet.DrawPlanet).TypeInitializer.Invoke(null, null);
        host = new Host(typeof(DrawPlanet.DrawPlanet).Assembly.Location);
    }

    /// <summary>
    /// Removes the game folder and every stamp the test wrote.
    /// </summary>
    public void Dispose() => Directory.Delete(root, true);

    string Play(params string[] lines) => string.Concat(lines.Select(host.Play));

    // Clicks the middle of the control drawn last frame whose text ends with label.
    string Click(string label)
    {
        // A screen line reads "kind x y width height text". Labels are skipped because they can't
        // be clicked, and a leading space is needed so that "heart" doesn't match "heart.v2"; the
        // first match wins.
        string[] control = Play("screen").Split('\n').First(line => !line.StartsWith("label") && line.EndsWith(" " + label)).Split(' ');
        // Clicks the centre: for "button 20 250 150 50 暂停画画" this is click 95 275, in GUI
        // coordinates with y going down.
        return Play($"click {int.Parse(control[1]) + int.Parse(control[3]) / 2} {int.Parse(control[2]) + int.Parse(control[4]) / 2}");
    }

    // Writes a stamp of the given side and cells; colour i is (i * 50, 500, 1000 - i * 50) thousandths.
    string Stamp(string file, int side, params int[] cells)
    {
        Directory.CreateDirectory(folder);
        // The file holds the side, then 16 colours of three numbers each, then the cells row by
        // row; nothing checks that there are side × side cells.
        string text = side + ";" + Colours() + string.Concat(cells.Select(cell => cell + ";"));
        File.WriteAllText(folder + file, text + "\n");
        return text;
    }

    static string Colours() => string.Concat(Enumerable.Range(0, 16).Select(i => $"{i * 50};500;{1000 - i * 50};"));

    /// <summary>
    /// The palette the plug-in should load from Colours(): thousandths divided by 1000, so colour 1
    /// prints as 0.05,0.5,0.95.
    /// </summary>
    static string Palette() => string.Join(" ", Enumerable.Range(0, 16).Select(i => new UnityEngine.Color(i * 50 / 1000f, 0.5f, (1000 - i * 50) / 1000f))) + "\n";

    [Fact]
    public void AltTwoOpensTheWindowListingEveryStampAndClosesIt()
    {
        // The first open prints nothing and creates the stamp folder.
        Assert.Equal("", Play(Open));
        Assert.True(Directory.Exists(folder));
        Stamp("heart.v1.baseimg", 2, 0, 0, 0, 0);
        Stamp("moon.baseimg", 2, 0, 0, 0, 0);
        File.WriteAllText(folder + "notes.txt", "");
        Assert.DoesNotContain("window", Play(Open, "screen"));
        string screen = Play(Open, "screen");
        Assert.Contains("window 10 200 600 400 地基图章", screen);
        // heart.v1.baseimg is listed as heart; notes.txt is left out because it isn't a stamp.
        Assert.Contains(" 150 40 heart\n", screen);
        Assert.Contains(" 150 40 moon\n", screen);
        Assert.DoesNotContain("notes", screen);
    }

    [Fact]
    public void DraggingTheTopStripMovesTheWindowAndAnEdgeResizesIt()
    {
        // A drag that starts inside the window's body leaves the window where it is.
        Assert.Contains("window 10 200 600 400", Play(Open, "drag 300 400 350 450", "screen"));
        // A drag from y 205, just below the top at 200, moves the window by (50, 50).
        Assert.Contains("window 60 250 600 400", Play("drag 100 205 150 255", "screen"));
        // The right edge is at 60 + 600 = 660, so dragging it 40 to the right widens the window to
        // 640.
        Assert.Contains("window 60 250 640 400", Play("drag 660 400 700 400", "screen"));
    }

    [Fact]
    public void ClickingAStampAppliesItsColoursShowsItsSwatchesAndSwitchesDrawing()
    {
        Stamp("heart.baseimg", 2, 0, 0, 0, 0);
        Play(Open);
        Click("heart");
        Assert.Equal(Palette(), Play("palette"));
        string screen = Play("screen");
        Assert.Contains("label 20 220 100 30 heart", screen);
        Assert.Contains("button 20 250 150 50 暂停画画", screen);
        // Swatches are 20 wide, eight to a row from (170, 300), so colour 15 sits in column 7 of
        // row 1, at (310, 320).
        Assert.Contains("button 170 300 20 20 colour 0,0.5,1", screen);
        Assert.Contains("button 310 320 20 20 colour 0.75,0.5,0.25", screen);
        // Clicking the selected stamp again deselects it, which removes its swatches.
        Click("heart");
        screen = Play("screen");
        Assert.Contains("label 20 220 100 30 当前无图", screen);
        Assert.DoesNotContain("colour", screen);
        Click("启动画画");
        Assert.Contains("暂停画画", Play("screen"));
        // Another stamp whose name starts the same is selected, not taken for the one selected.
        Stamp("heart.v2.baseimg", 2, 0, 0, 0, 0);
        string first = Play(Open, Open, "click 50 310", "screen").Split('\n')[1];
        string second = Play("click 50 350", "screen").Split('\n')[1];
        Assert.StartsWith("label 20 220 100 30 heart", second);
        Assert.NotEqual(first, second);
    }

    [Fact]
    public void AClickWhileDrawingStampsThePatternInFileOrderInsteadOfTheGamesReform()
    {
        Stamp("heart.baseimg", 3, 1, 2, 3, 4, 5, 6, 7, 8, 9);
        Play(Open);
        Click("heart");
        Assert.Equal("", Play("tool on", "sand 9", "click 500 100", "click 0 0"));
        // The 3 × 3 pattern is centred on the click, covering columns 499 to 501 and rows 99 to
        // 101, with its first cell at the top left.
        Assert.Equal("1 2 3\n4 5 6\n7 8 9\n", Play("tiles 499 99 3 3"));
        // Of the cells around the top left corner, those off the planet are skipped.
        Assert.Equal("5 6\n8 9\n", Play("tiles 0 0 2 2"));
        // Not drawing, the game's own reform paints with the tool's colour.
        Play("tool off");
        Click("heart");
        Play("tool on", "click 500 100");
        // With no stamp selected, the tool's 3-wide brush paints colour 0 over the stamped 1 to 9.
        Assert.Equal("0 0 0\n0 0 0\n0 0 0\n", Play("tiles 499 99 3 3"));
    }

    [Fact]
    public void AStampUpTo50NeedsTheSandToLevelItAndALargerOneNone()
    {
        Stamp("small.baseimg", 3, new int[9]);
        Play(Open);
        Click("small");
        // Nine unlevelled cells cost 9 sand, so 8 is one short and nothing is painted.
        Play("tool on", "sand 8", "click 500 100");
        Assert.Equal(". . .\n", Play("tiles 499 100 3 1"));
        Stamp("small.baseimg", 51, new int[51 * 51]);
        Play("tool off");
        // Two clicks deselect and then reselect the stamp, so the rewritten file is read again.
        Click("small");
        Click("small");
        Play("tool on", "sand 0", "click 500 100");
        // With side 51 the pattern spans 500 − 25 = 475 to 525, so column 474 stays blank even
        // with no sand.
        Assert.Equal(". 0 0\n", Play("tiles 474 100 3 1"));
    }

    [Fact]
    public void CopyingWritesTheCellsUnderTheClickAsANewStamp()
    {
        Stamp("heart.baseimg", 3, 1, 2, 3, 4, 5, 6, 7, 8, 9);
        Play(Open);
        Click("heart");
        Play("tool on", "sand 9", "click 0 0", "tool off");
        // Turning copying on also stops drawing, so the button goes back to 启动画画.
        Click("复制地基 off");
        Assert.Contains("启动画画", Play("screen"));
        // The copy size box shows 10 at first; clicking it focuses it, so the next type sets the
        // size to 3.
        Click("10");
        Play("type 3");
        Click("新地基");
        // A 3 × 3 copy centred on (0, 0) takes rows and columns −1 to 1, so its first row and
        // column are off the planet.
        Play("type copy", "tool on", "click 0 0", "tool off");
        // Cells off the planet are copied as 0, and the game's own reform did not paint.
        Assert.Equal("3;" + Colours() + "0;0;0;0;5;6;0;8;9;\n", File.ReadAllText(folder + "copy.baseimg"));
        Assert.Equal("5 6\n8 9\n", Play("tiles 0 0 2 2"));
        Click("启动画画");
        Assert.Contains("复制地基 off", Play("screen"));
    }

    [Fact]
    public void TheCopySizeKeepsDigitsReadsEmptyAsZeroAndStopsAt160()
    {
        Play(Open);
        Click("10");
        // The box stays focused across frames because its focus is keyed by its position.
        Assert.Contains("textarea 320 220 50 30 12\n", Play("type 1a2", "screen"));
        Assert.Contains("textarea 320 220 50 30 0\n", Play("type x", "screen"));
        Assert.Contains("textarea 320 220 50 30 160\n", Play("type 999", "screen"));
    }

    [Fact]
    public void SavingWritesThePlanetsColoursWithThePatternAndReadsThemBack()
    {
        Stamp("heart.baseimg", 2, 1, 2, 3, 4);
        Play(Open);
        Click("heart");
        GameMain.localPlanet.factory.platformSystem.reformCustomColors[0] = new UnityEngine.Color(0.9f, 0.8f, 0.7f);
        Click("保存颜色配置");
        // 0.9 is saved as 900, since colours are written in thousandths; the other 15 colours and
        // the cells are kept.
        Assert.Equal("2;900;800;700;" + Colours().Substring("0;500;1000;".Length) + "1;2;3;4;\n", File.ReadAllText(folder + "heart.baseimg"));
        Assert.Contains("button 170 300 20 20 colour 0.9,0.8,0.7", Play("screen"));
    }

    [Fact]
    public void ResettingClearsEveryTile()
    {
        Play(Open, "tool on", "sand 9", "click 500 100", "tool off");
        Assert.Equal("0 0 0\n", Play("tiles 499 100 3 1"));
        // Reset sets every tile's type back to 0, which the tiles print shows as '.'.
        Click("重置全部地基");
        Assert.Equal(". . .\n", Play("tiles 499 100 3 1"));
    }

    [Fact]
    public void TheStartCommandOpensTheStampFolderInExplorerAfterMakingIt()
    {
        string bin = AppDomain.CurrentDomain.BaseDirectory + "/";
        var start = new ProcessStartInfo("mono", $"\"{bin}Host.exe\" \"{bin}DrawPlanet.dll\"")
        {
            WorkingDirectory = root, UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true,
        };
        // The stubs folder goes first on PATH, so the command the plug-in starts is looked up
        // there; the test expects its output line "explorer: " followed by the folder.
        start.EnvironmentVariables["PATH"] = Path.GetFullPath(bin + "../../../../stubs") + ":" + start.EnvironmentVariables["PATH"];
        using (var game = Process.Start(start))
        {
            game.StandardInput.WriteLine(Open);
            game.StandardInput.WriteLine("screen");
            // Waiting for the window line makes sure the opening frame has already created the
            // folder before it is deleted.
            while (!game.StandardOutput.ReadLine().StartsWith("window")) { }
            Directory.Delete(folder);
            game.StandardInput.WriteLine("click 500 270");
            // Closing standard input ends the host's read loop, so ReadToEnd returns.
            game.StandardInput.Close();
            Assert.Contains("explorer: " + folder.TrimEnd('/') + "\n", game.StandardOutput.ReadToEnd());
        }
        Assert.True(Directory.Exists(folder));
    }

    [Fact]
    public void AStampBaseImgTransMadeFromAPictureLoadsAndStamps()
    {
        string stamp = BaseImgTransTests.Convert(BaseImgTransTests.Picture(2, 2, Color.FromArgb(198, 213, 210), Color.FromArgb(215, 0, 0), Color.FromArgb(215, 88, 0), Color.FromArgb(200, 50, 100)));
        Directory.CreateDirectory(folder);
        File.WriteAllText(folder + "picture.baseimg", stamp);
        Play(Open);
        Click("picture");
        Assert.StartsWith("0.25,0.25,0.125 0.34,0.31,0.3 ", Play("palette"));
        // A side of 2 puts the pattern's top left at the click less 1, at (500, 100), and four
        // cells need 4 sand.
        Assert.Equal("0 2\n3 19\n", Play("tool on", "sand 4", "click 501 101", "tiles 500 100 2 2"));
    }
}

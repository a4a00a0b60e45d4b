using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using WindowsFormsApp2;
using Xunit;

public class BaseImgTransTests
{
    public const string FixedColours = "250;250;125;340;310;300;250;750;125;820;636;457;250;250;375;750;250;375;250;750;375;750;750;375;"
        + "250;250;625;750;250;625;250;250;625;750;750;625;250;250;875;750;250;875;250;750;875;1000;1000;1000;";

    // Converts the picture through the form, answering its file dialog as a user would: the stamp written, or null.
    public static string Convert(Bitmap picture)
    {
        string name = Path.GetRandomFileName(), file = Path.Combine(Path.GetTempPath(), name + ".png");
        string stamp = AppDomain.CurrentDomain.BaseDirectory + name + ".baseimg";
        picture.Save(file, ImageFormat.Png);
        using (var form = new BaseImgTrans())
        using (var timer = new Timer { Interval = 100 })
        {
            form.Show();
            // Mono's dialog opens in the folder it last used, which a plug-in test may have deleted, and then stops on a
            // message box at "Open": so it is first sent to the test's folder, then given the picture.
            var answers = new Queue<string>(new[] { AppDomain.CurrentDomain.BaseDirectory, file });
            timer.Tick += (sender, e) =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != form);
                if (dialog == null) return;
                if (answers.Count == 1) timer.Stop();
                dialog.Controls.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = answers.Dequeue();
                dialog.Controls.OfType<Button>().First(b => b.Text == "Open").PerformClick();
            };
            timer.Start();
            form.Controls.OfType<Button>().Single(b => b.Text == "选择图片").PerformClick();
        }
        File.Delete(file);
        if (!File.Exists(stamp)) return null;
        string text = File.ReadAllText(stamp);
        File.Delete(stamp);
        return text;
    }

    public static Bitmap Picture(int width, int height, params Color[] columnByColumn)
    {
        var picture = new Bitmap(width, height);
        for (int i = 0; i < columnByColumn.Length; i++)
            picture.SetPixel(i / height, i % height, columnByColumn[i]);
        return picture;
    }

    [Fact]
    public void APictureBecomesItsSideTheFixedColoursAndIndicesColumnByColumn()
    {
        // An exact preset colour, one 29 off it (matched), one 30 off (not matched), and an unmatched colour.
        string stamp = Convert(Picture(2, 2, Color.FromArgb(198, 213, 210), Color.FromArgb(215, 29, 0), Color.FromArgb(215, 30, 0), Color.FromArgb(200, 50, 100)));
        Assert.Equal("2;" + FixedColours + "0;2;17;19;", stamp.TrimEnd());
    }

    [Fact]
    public void AWidePictureIsCroppedToItsShorterSide()
    {
        string[] fields = Convert(Picture(3, 2)).TrimEnd().TrimEnd(';').Split(';');
        Assert.Equal("2", fields[0]);
        Assert.Equal(1 + 48 + 2 * 2, fields.Length);
    }

    [Theory]
    [InlineData(1, 1)]
    [InlineData(161, 161)]
    public void ASideOutsideTwoTo160WritesNoStamp(int width, int height)
    {
        Assert.Null(Convert(Picture(width, height)));
    }
}

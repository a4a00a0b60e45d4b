/*
 * Turns a picture chosen by the user into a text file of semicolon-terminated numbers. The click
 * handler crops to the top-left square whose side is the shorter image dimension. It writes that
 * side and a fixed sixteen-colour table, then gives every pixel a palette index. Each pixel is
 * first tested in order against sixteen reference colours through approximateColor, and a pixel
 * that matches none gets an index of 16 or more built from coarse channel bands. The single line
 * is saved next to the executable under the picture's name with a .baseimg extension.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Drawing.Imaging;

namespace WindowsFormsApp2
{
    public partial class BaseImgTrans : Form
    {
        public BaseImgTrans()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Nothing happens unless the dialog returns OK, and a file that Image.FromFile cannot load
        /// throws out of the handler.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            DialogResult result = dialog.ShowDialog();
            if (result == DialogResult.OK)
            {
                using Image img = Image.FromFile(dialog.FileName);
                using Bitmap bmp = new Bitmap(img);

                // Only the top-left square with this side is read, so a 300×200 picture yields a
                // 200×200 pattern.
                int size = Math.Min(bmp.Width, bmp.Height);
                string line = "";
                // The first header field is the cropped size, the side of the pattern that follows.
                line += size.ToString()+ ";";

                // Sixteen fixed colours follow the size, R;G;B in thousandths. They do not depend
                // on the picture.
                line += 250.ToString() + ";" + 250.ToString() + ";" + 125.ToString() + ";";
                line += 340.ToString() + ";" + 310.ToString() + ";" + 300.ToString() + ";";
                line += 250.ToString() + ";" + 750.ToString() + ";" + 125.ToString() + ";";
                line += 820.ToString() + ";" + 636.ToString() + ";" + 457.ToString() + ";";
                line += 250.ToString() + ";" + 250.ToString() + ";" + 375.ToString() + ";";
                line += 750.ToString() + ";" + 250.ToString() + ";" + 375.ToString() + ";";
                line += 250.ToString() + ";" + 750.ToString() + ";" + 375.ToString() + ";";
                line += 750.ToString() + ";" + 750.ToString() + ";" + 375.ToString() + ";";
                line += 250.ToString() + ";" + 250.ToString() + ";" + 625.ToString() + ";";
                line += 750.ToString() + ";" + 250.ToString() + ";" + 625.ToString() + ";";
                line += 250.ToString() + ";" + 250.ToString() + ";" + 625.ToString() + ";";
                line += 750.ToString() + ";" + 750.ToString() + ";" + 625.ToString() + ";";
                line += 250.ToString() + ";" + 250.ToString() + ";" + 875.ToString() + ";";
                line += 750.ToString() + ";" + 250.ToString() + ";" + 875.ToString() + ";";
                line += 250.ToString() + ";" + 750.ToString() + ";" + 875.ToString() + ";";
                line += 1000.ToString() + ";" + 1000.ToString() + ";" + 1000.ToString() + ";";

                // This check comes after the header is built, so a picture whose shorter side is
                // outside 2 to 160 pixels writes no file at all.
                if (size < 2 || size > 160)
                    return;

                // x is the outer loop, so indices are written column by column: every row of
                // column 0, then every row of column 1, and so on.
                for (int x=0;x< size; x++)
                {
                    for(int y=0;y< size; y++)
                    {
                        // The value -1 marks a pixel not yet matched; the chain below keeps the
                        // first reference colour that is close, so the order of the chain decides
                        // overlaps.
                        int color = -1;
                        int r = bmp.GetPixel(x, y).R;
                        int g = bmp.GetPixel(x, y).G;
                        int b = bmp.GetPixel(x, y).B;
                        // Alpha is dropped here, so transparent pixels are matched by their RGB
                        // values only.
                        Color pixelColor = Color.FromArgb(r, g, b);

                        if (approximateColor(pixelColor, Color.FromArgb(198, 213, 210)))
                            color = 0;
                        else if (approximateColor(pixelColor, Color.FromArgb(165, 177, 174)))
                            color = 1;
                        else if (approximateColor(pixelColor, Color.FromArgb(215,0,0)))
                            color = 2;
                        else if (approximateColor(pixelColor, Color.FromArgb(215, 88, 0)))
                            color = 3;
                        else if (approximateColor(pixelColor, Color.FromArgb(192, 216, 0)))
                            color = 4;
                        else if (approximateColor(pixelColor, Color.FromArgb(55, 215, 0)))
                            color = 5;
                        else if (approximateColor(pixelColor, Color.FromArgb(0, 214, 0)))
                            color = 6;
                        else if (approximateColor(pixelColor, Color.FromArgb(0, 210, 77)))
                            color = 7;
                        else if (approximateColor(pixelColor, Color.FromArgb(126, 137, 131)))
                            color = 8;
                        else if (approximateColor(pixelColor, Color.FromArgb(93, 102, 101)))
                            color = 9;
                        else if (approximateColor(pixelColor, Color.FromArgb(0, 213, 208)))
                            color = 10;
                        else if (approximateColor(pixelColor, Color.FromArgb(55, 93, 225)))
                            color = 11;
                        else if (approximateColor(pixelColor, Color.FromArgb(71, 0, 233)))
                            color = 12;
                        else if (approximateColor(pixelColor, Color.FromArgb(101, 8, 227)))
                            color = 13;
                        else if (approximateColor(pixelColor, Color.FromArgb(217, 0, 218)))
                            color = 14;
                        else if (approximateColor(pixelColor, Color.FromArgb(212, 0, 88)))
                            color = 15;

                        if(color==-1)
                        {
                            // Red and green above 127 give a value of 1 to 4, and the blue band
                            // then multiplies it by 1 to 4, so color lands between 16 and 31. For
                            // r=200, g=50, b=150, baseIndex is 2, times 3 gives 6, so color is 21.
                            int baseIndex = 1;
                            if (r > 127)
                                baseIndex++;
                            if (g > 127)
                                baseIndex += 2;

                            if (b <= 63)
                                baseIndex *= 1;
                            else if (b <= 127)
                                baseIndex *= 2;
                            else if (b <= 191)
                                baseIndex *= 3;
                            else baseIndex *= 4;
                            color = 15 + baseIndex;
                        }
                        // Every field, the last one included, ends with a semicolon.
                        line += color.ToString()+";";
                    }
                }
                string fileName = Path.GetFileNameWithoutExtension(dialog.FileName);
                // A file of the same name in the application directory is replaced.
                string path = AppDomain.CurrentDomain.BaseDirectory+fileName+".baseimg";
                StreamWriter sw = new StreamWriter(path);
                sw.WriteLine(line);
                sw.Close();
            }
        }

        /// <summary>
        /// Returns true when each of the red, green and blue differences is below 30, and alpha is
        /// ignored. For example, (210,220,200) against (198,213,210) differs by 12, 7 and 10, so it
        /// matches.
        /// </summary>
        private bool approximateColor(Color color1, Color color2)
        {
            int r1 = color1.R;
            int g1 = color1.G;
            int b1 = color1.B;

            int r2 = color2.R;
            int g2 = color2.G;
            int b2 = color2.B;
            return Math.Abs(r1 - r2) < 30 && Math.Abs(g1 - g2) < 30 && Math.Abs(b1 - b2) < 30;
        }

        /// <summary>
        /// Bound to the form's Load event, this handler does nothing.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {

        }
    }
}

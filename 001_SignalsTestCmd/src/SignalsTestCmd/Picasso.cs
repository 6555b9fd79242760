/*
 * Renders a list of reports as a PNG price chart, then prints a coarse text copy to the console.
 * The image is 15 pixels wide per minute between the first and last close times plus one extra
 * slot, and 100 rows per price unit above min. For each report after the first it draws a
 * close-to-close line, a black bar scaled by body over range, and a pixel run between high and
 * low. White grid lines every 15 pixels come last. The file path is kept in lastPath.
 */
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Drawing;
using SixLabors.ImageSharp.Drawing.Processing;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Advanced;
using SixLabors.ImageSharp.Processing;
using SixLabors.Fonts;
using Point = SixLabors.ImageSharp.Point;
using SixLabors.Fonts.Unicode;
using static System.Net.Mime.MediaTypeNames;
using System.Reflection.Emit;
using SignalsTest;

public class Picasso
{
    public static void DrawChart(List<TAReport> reports, decimal max, decimal min)
    {
        // For example, reports spanning 60 minutes with max - min of 2.5 give a 1125 by 250 image.
        // max and min must bound every High and Low, because rows derived from them are written to
        // by index.
        Image<Rgba32> graph = new(((int)(reports[^1].CloseTime - reports[0].CloseTime).TotalMinutes + 15) * 15, Math.Max(1, (int)((max - min) * 100)));
        var backgroundColor = new Rgba32(3, 6, 23);
        var black = new Rgba32(0, 0, 0);
        var red = new Rgba32(255, 0, 0);
        var green = new Rgba32(0, 255, 0);
        var white = new Rgba32(255, 255, 255);
        var lightPurple = new Rgba32(208, 210, 247);

        int lastVolumeX = -1;
        for(int i = 1; i < reports.Count; i++)
        {
            var rep = reports[i];

            var o = rep.Open;
            var c = rep.Close;
            var h = rep.High;
            var l = rep.Low;
            var increment_ = c - o;

            bool singlePixel = increment_ == 0;
            increment_ *= 100;

            // For a candle whose open equals its close, increment_ ends up 1 here.
            if (singlePixel) increment_ = increment_ == 0 ? (rep.Low < rep.CloseTime.Second && rep.CloseTime.Second < rep.CloseTime.Second ? -1 : 1) : increment_;

            // For a flat candle the step becomes 2. Otherwise the step is the body in hundredths
            // divided by its clamped size; e.g. a body of 0.5 gives 50 / 15 = 3, and -0.05 gives
            // -1, which Math.Max lifts to 1.
            int increment = Math.Max(singlePixel ? 2 : 1, (int)(increment_ / Math.Clamp(Math.Abs(increment_), 1, 15)));

            // For example, a close 30 minutes after the first gives (30 + 14) * 15 = 660.
            int curX = ((int)(rep.CloseTime - reports[0].CloseTime).TotalMinutes + 14) * 15;
            //rows from the top, as for the close line: from the high's row (pxLow) down to the low's (pxHigh)
            int pxLow = graph.Height - (int)((rep.High - min) * 100);
            int pxHigh = graph.Height - (int)((rep.Low - min) * 100);
            // The first segment is light purple, the last red and one pixel shorter, and the rest
            // white. Each segment runs from the previous close's row to this one's.
            graph.Mutate(t => t.DrawLine((i == 1 ? lightPurple : (i == reports.Count - 1 ? red : white)), 1, new PointF[]
            {
                new PointF((curX - 15) - (lastVolumeX == -1 ? 0 : (i == reports.Count - 1 ? 1 : 0)), (float)((graph.Height - (reports[i - 1].Close - min) * 100))),
                new PointF(curX - (i == reports.Count - 1 ? 1 : 0), (float)( graph.Height - (rep.Close - min) * 100))
            }));
            //calculate volume 
            void DrawVolume()
            {
                // Counts the 15-pixel slots since the previous bar; e.g. a gap of 45 pixels gives
                // 3 and two extra full-height black lines. On the first call lastVolumeX is -1.
                if (Math.Abs(lastVolumeX - curX) / 15 > 1)
                {
                    int count = (curX - lastVolumeX) / 15;
                    while (count > 1)
                    {
                        graph.Mutate(t => t.DrawLine(black, 1, new PointF[]
                        {
                            new PointF(curX - 14, 0),
                            new PointF(curX - 14,  graph.Height )
                        }));
                        count--;
                    }
                }

                graph.Mutate(t => t.DrawLine(black, 1, new PointF[]
                {
                    new PointF(curX - 14, 0),
                    new PointF(curX - 14, (float)(rep.High == rep.Low ? 0 : graph.Height * ((rep.Close - rep.Open) / (rep.High - rep.Low))))
                }));
                lastVolumeX = curX;
            }
            DrawVolume();
            // Columns right of the image's middle are light purple, the rest white.
            Rgba32 color = curX > graph.Width / 2 ? lightPurple : white;
            // Walks down the column from the high's row toward the low's row in steps of
            // increment.
            for(int line = pxLow; (increment > 0 ? line < pxHigh : line > pxHigh); line += increment)
            {
                //the point where the bottom of the line intercepts the next pixel
                float topCap = MathF.Abs(pxHigh % 1);
                //the point where the top of the line intercepts the next pixel
                float botCap = MathF.Abs(pxLow % 1);

                //the amount of light the pixel the line is at will have on it
                float lightMult = 1.0f;

                if(line == pxHigh)
                    lightMult = 1.0f - (topCap);
                if(line == pxLow)
                    lightMult = 1 - (botCap); if (singlePixel) lightMult = 1.0f;
                if (line == pxHigh)
                {
                    if (line != pxLow && singlePixel == false)
                    {
                        graph[curX, line] = new Rgba32((int)(white.R), (int)(white.G), (int)(white.B));
                    }
                    else
                    {
                        if(graph[curX, line] == new Rgba32(0, 0, 0, 0))
                            graph[curX, line] = new Rgba32((int)(color.R), (int)(color.G), (int)(color.B));
                        else
                            graph[curX, line] = graph[curX, line + increment];
                    }
                }
                else if(line == pxLow)
                {
                    // The high's pixel is painted only while it is still fully transparent, so
                    // earlier drawing at that point is kept.
                    if(graph[curX, line] == new Rgba32(0, 0, 0, 0))
                        graph[curX, line] = new Rgba32((int)(color.R), (int)(color.G), (int)(color.B));
                }
                else
                {
                    // Copies the pixel one step above, so the color set at the high runs down the
                    // column.
                    graph[curX, line] = graph[curX, line - increment];
                }
            }
            // In integer division 15 / 2 is 7, so a width of 1125 puts this column at 555, with a
            // background-colored separator drawn 7 pixels right of it.
            if(curX == graph.Width / 2 - 15 / 2)
            {
                graph.Mutate(t => t.DrawLine(backgroundColor, 1, new PointF[]
                {
                    new PointF(curX + 7, 0),
                    new PointF(curX + 7, graph.Height)
                }));
            }
        }
        // Grid lines go at each multiple of 15 from the image width down to 30.
        int count = graph.Width / 15;
        while (count > 1)
        {
            graph.Mutate(t => t.DrawLine(white, 1, new PointF[]
            {
                new PointF(count * 15, 0),
                new PointF(count * 15, graph.Height)
            }));
            count--;
        }
        
        lastPath = $"Charts/chart_{reports[0].pair}_{reports[0].interval}.png";
        // Any older chart at the same path is deleted before saving.
        if(File.Exists(lastPath)) File.Delete(lastPath);
        graph.SaveAsPng(lastPath);

        System.Console.Clear();
        // Drains pending key presses. The redirection check comes first because
        // Console.KeyAvailable throws when input is redirected.
        while (!Console.IsInputRedirected && Console.KeyAvailable)
            Console.ReadKey(true);

        // Prints every fourth row: dark pixels become spaces, then red above 100 gives R, green
        // above 100 gives G, and anything else O. Since red is tested first, white prints as R.
        for (int y = 0; y < graph.Height; y += 4)
        {
            try
            {
                string lin = String.Concat(graph.GetPixelRowSpan(y).ToArray().Select(t => t.R < 60 && t.G < 60 && t.B < 60 ? ' ' : t.R > 100 ? 'R' : t.G > 100 ? 'G' : 'O').ToArray());
                Console.WriteLine(lin);
            }
            catch(Exception ex)
            {
                // A row that fails to read or convert prints '=' in its place.
                Console.WriteLine('=');
            }
            
        }
    }
    /// <summary>
    /// Set by DrawChart to the path of the most recently saved chart.
    /// </summary>
    internal static string lastPath;
}

/*
 * Renders a list of TAReport entries as a candlestick PNG. Each report becomes a body line from
 * Open to Close, a thinner High-Low wick and a volume bar, plus a blue mark when TGOR is set.
 * SMA7, SMA25 and ST are then overlaid as polylines built by GetPath, which reads each value by
 * name through the report's JSON form. All drawing uses y growing upward from the bottom, and a
 * single vertical flip at the end turns it the right way up. The file is saved as filename.png,
 * and its path is kept in the static lastPath.
 */
using BinanceExchange.API.Models;
using Newtonsoft.Json;
using SignalsTest;
using SixLabors.Fonts;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Drawing;
using SixLabors.ImageSharp.Drawing.Processing;
using SixLabors.ImageSharp.Formats.Png;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Processing;
using System;
using System.Collections.Generic;
using System.Text.Json;

    public class Picasso
    {
        /// <summary>
        /// Prices map to 60% of the height, shifted up by 30%, and volume bars fill the lowest 20%.
        /// Example: min 100 and max 200 give heightMultiplier 1080/100*0.6 = 6.48, so a close of
        /// 150 lands at 50*6.48+324 = 648 px.
        /// </summary>
        public static void DrawChart(List<TAReport> reports, decimal max, decimal min, decimal volMax, string filename = "test")
        {
            decimal range = max - min;
            float height = 1080, width = 1920;

            // Each candle gets an equal slice of the 1920 px width, and every shape of candle i
            // sits at x = i*stepWidth.
            float stepWidth = width / reports.Count;

            float heightMultiplier = (height / (float)range) * 0.6f;


            float topNumberPaddingTop = 0.3f * height;
            float volumePaddingTop = 0.2f * height;
            
            // The canvas is 100 px wider than the candle area, which leaves a right margin for the
            // last candle's stroke.
            using (Image image = new Image<Rgba32>((int)(width) + 100, (int)height))
            {
                for (int i = 0; i < reports.Count; i++)
                {

                    //OPEN CLOSE
                    PointF[] points = new PointF[2];
                    float toppoint = (float)(reports[i].candle.Open - min) * heightMultiplier;
                    float bottompoint = (float)(reports[i].candle.Close - min) * heightMultiplier;

                    points[0] = new PointF(i * stepWidth, toppoint + topNumberPaddingTop);
                    points[1] = new PointF(i * stepWidth, bottompoint + topNumberPaddingTop);


                    //HIGH LOW
                    PointF[] rangePoints = new PointF[2];
                    float highPoint = (float)(reports[i].candle.High - min) * heightMultiplier;
                    float lowPoint = (float)(reports[i].candle.Low - min) * heightMultiplier;

                    rangePoints[0] = new PointF(i * stepWidth, highPoint + topNumberPaddingTop);
                    rangePoints[1] = new PointF(i * stepWidth, lowPoint + topNumberPaddingTop);

                    //VOLUMES
                    PointF[] volumePoints = new PointF[2];
                    volumePoints[0] = new PointF(i * stepWidth, 0);
                    // Bars start at y 0, which the final flip puts at the bottom. Height is the
                    // volume's share of volMax times 20% of the image.
                    volumePoints[1] = new PointF(i * stepWidth, (float)reports[i].candle.Volume / (float)volMax * volumePaddingTop);


                    // Color Check, GREEN IF UP AND RED IF DOWN
                    var candleColor = reports[i].candle.Close > reports[i].candle.Open ? Color.Green : Color.Red;


                    // CANDLES
                    image.Mutate(ctx =>
                        ctx.DrawLine(candleColor, 10, points).DrawLine(candleColor, 3, rangePoints)
                        
                        .DrawLine(candleColor, 10, volumePoints)
                    );

                    // The marker runs from the candle's Low to 15 px below it once flipped, so it
                    // sits under the wick.
                    if (reports[i].TGOR)
                    {
                        PointF[] tgorPoints = new PointF[2];
                        tgorPoints[0] = new PointF(i * stepWidth, lowPoint + topNumberPaddingTop);
                        tgorPoints[1] = new PointF(i * stepWidth, lowPoint - 15 + topNumberPaddingTop);
                        image.Mutate(ctx =>
                        ctx.DrawLine(Color.Blue, 15, tgorPoints)
                    );
                    }


                }

                // The overlay lines share the candles' x step, scale and 30% offset, so they line
                // up with the bodies.
                var sma7Path = GetPath(reports, "SMA7", stepWidth, heightMultiplier, (float)min, topNumberPaddingTop);
                var sma25Path = GetPath(reports, "SMA25", stepWidth, heightMultiplier, (float)min, topNumberPaddingTop);

                var stPath = GetPath(reports, "ST", stepWidth, heightMultiplier, (float)min, topNumberPaddingTop);

                float fontSize = 64; // en pixels
                string fontFamily = "Noto Sans Mono";

                // A missing font throws, so the chart is only drawn where Noto Sans Mono is
                // installed.
                if (!SystemFonts.TryGet(fontFamily, out var fontFam))
                    throw new Exception("Couldn't find font " + fontFamily);

                var Font = fontFam.CreateFont(fontSize);

                // The flip comes after every line so the upward coordinates come out right. The
                // title is drawn after the flip so it is not mirrored and stays at the top left.
                image.Mutate(ctx =>
                    ctx.Draw(Color.Yellow, 2, sma7Path).Draw(Color.Purple, 2, sma25Path)
                    .Draw(Color.Green, 3, stPath).Flip(FlipMode.Vertical)
                        .DrawText(filename, Font, new Color(Rgba32.ParseHex("#000000FF")), new PointF(10, 10))
                );
                
                // The assignment stores the saved file name in lastPath while saving.
                image.Save(lastPath = filename + ".png");



            }

        }

        /// <summary>
        /// Adds one segment per report, from the previous value to the current one. For i = 0 the
        /// previous point is x = -widthMultiplier with value 0, so the first segment rises from
        /// off-canvas at the height of price 0. Values are read back through float.Parse on their
        /// string form.
        /// </summary>
        static IPath GetPath(List<TAReport> reports, string propName, float widthMultiplier, float heightMultiplier, float min, float offset = 0)
        {
            PathBuilder pathBuilder = new PathBuilder();
            pathBuilder.SetOrigin(new PointF(0, 0));

            for (int i = 0; i < reports.Count; i++)
            {
                float currentPoint = float.Parse(GetPropByName(reports[i], propName).ToString() ?? "0");
                float prevPoint = (i > 0 ? float.Parse(GetPropByName(reports[i - 1], propName).ToString() ?? "0") : 0);

                float prevYPoint = (prevPoint - min) * heightMultiplier;
                float currentYPoint = (currentPoint - min) * heightMultiplier;

                PointF prevPointPointF = new PointF((i - 1) * widthMultiplier, prevYPoint + offset);
                PointF currentPointPointF = new PointF(i * widthMultiplier, currentYPoint + offset);

                pathBuilder.AddLine(prevPointPointF, currentPointPointF);

            }

            return pathBuilder.Build();
        }
        /// <summary>
        /// Round-trips the report through its JSON and a string dictionary. A name absent from the
        /// JSON throws KeyNotFoundException.
        /// </summary>
        static object GetPropByName(TAReport report, string propName)
        {
            var json = report.toJson();
            var dict = JsonConvert.DeserializeObject<Dictionary<string, string>>(json) ?? new Dictionary<string, string>();


            return dict[propName];
        }
        internal static string lastPath;
    }

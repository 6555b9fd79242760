// Stand-in for SixLabors.ImageSharp.Drawing, which is not to be used here: a plain renderer on the real
// SixLabors.ImageSharp that paints lines and paths into the image at their thickness. Text is not painted.
using SixLabors.Fonts;
using SixLabors.ImageSharp.Drawing;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Processing;
using SixLabors.ImageSharp.Processing.Processors;

namespace SixLabors.ImageSharp.Drawing
{
    public interface IPath
    {
        IReadOnlyList<PointF[]> Lines { get; }
    }

    public class PathBuilder
    {
        readonly List<PointF[]> lines = new();
        PointF origin;

        public PathBuilder SetOrigin(PointF origin)
        {
            this.origin = origin;
            return this;
        }

        public PathBuilder AddLine(PointF start, PointF end)
        {
            lines.Add(new[] { start + origin, end + origin });
            return this;
        }

        public IPath Build() => new BuiltPath(lines.ToArray());

        record BuiltPath(IReadOnlyList<PointF[]> Lines) : IPath;
    }
}

namespace SixLabors.ImageSharp.Drawing.Processing
{
    public static class DrawingExtensions
    {
        public static IImageProcessingContext DrawLine(this IImageProcessingContext context, Rgba32 color, float thickness, params PointF[] points) =>
            context.DrawLine(new Color(color), thickness, points);

        public static IImageProcessingContext DrawLine(this IImageProcessingContext context, Color color, float thickness, params PointF[] points) =>
            context.ApplyProcessor(new LinesProcessor(color, thickness, new[] { points }));

        public static IImageProcessingContext Draw(this IImageProcessingContext context, Color color, float thickness, IPath path) =>
            context.ApplyProcessor(new LinesProcessor(color, thickness, path.Lines));

        /// <summary>
        /// Returns the context without painting anything, whereas the library's DrawText renders
        /// the text in the given font and colour.
        /// </summary>
        public static IImageProcessingContext DrawText(this IImageProcessingContext context, string text, Font font, Color color, PointF location) => context;
    }

    //Paints a square of the line's thickness at every pixel step along each line, clipped to the image.
    record LinesProcessor(Color Color, float Thickness, IReadOnlyList<PointF[]> Lines) : IImageProcessor
    {
        public IImageProcessor<TPixel> CreatePixelSpecificProcessor<TPixel>(Configuration configuration, Image<TPixel> source, Rectangle sourceRectangle)
            where TPixel : unmanaged, IPixel<TPixel> => new Painter<TPixel>(this, source);

        class Painter<TPixel>(LinesProcessor lines, Image<TPixel> image) : IImageProcessor<TPixel> where TPixel : unmanaged, IPixel<TPixel>
        {
            public void Execute()
            {
                var pixel = lines.Color.ToPixel<TPixel>();
                int size = Math.Max(1, (int)MathF.Round(lines.Thickness));
                foreach (var line in lines.Lines)
                    for (int p = 1; p < line.Length; p++)
                    {
                        PointF a = line[p - 1], b = line[p];
                        int steps = (int)MathF.Ceiling(Math.Max(Math.Abs(b.X - a.X), Math.Abs(b.Y - a.Y)));
                        for (int step = 0; step <= steps; step++)
                        {
                            float t = steps == 0 ? 0 : (float)step / steps;
                            int left = (int)MathF.Floor(a.X + (b.X - a.X) * t - (size - 1) / 2f);
                            int top = (int)MathF.Floor(a.Y + (b.Y - a.Y) * t - (size - 1) / 2f);
                            // Each covered pixel is overwritten with the colour, with no
                            // antialiasing or alpha blending, whereas the library by default
                            // antialiases strokes and blends them into the image.
                            for (int y = Math.Max(0, top); y < Math.Min(image.Height, top + size); y++)
                                for (int x = Math.Max(0, left); x < Math.Min(image.Width, left + size); x++)
                                    image[x, y] = pixel;
                        }
                    }
            }

            public void Dispose() { }
        }
    }
}

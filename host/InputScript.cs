using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace WelmeVex.Host
{
    /// <summary>
    /// A scripted player: one line per action, "&lt;seconds&gt; &lt;action&gt; [args]", e.g. "5.0 down",
    /// "7 move 400 300", "8 key S", "12 click Retry", "20 focus false", "30 screen 1080 1920",
    /// "4 touch 0 500 400", "4.2 touch 0 up". Blank lines and lines starting with # are skipped.
    /// </summary>
    public static class InputScript
    {
        public class Line
        {
            public float Time;
            public string Action;
            public string[] Args;
            public string Text;

            public float Number(int index) => float.Parse(Args[index], CultureInfo.InvariantCulture);
        }

        public static List<Line> Parse(IEnumerable<string> lines)
        {
            var script = new List<Line>();
            foreach (var raw in lines)
            {
                string text = raw.Trim();
                if (text.Length == 0 || text.StartsWith("#")) continue;
                var parts = text.Split((char[])null, System.StringSplitOptions.RemoveEmptyEntries);
                script.Add(new Line { Time = float.Parse(parts[0], CultureInfo.InvariantCulture), Action = parts[1].ToLowerInvariant(), Args = parts.Skip(2).ToArray(), Text = string.Join(" ", parts.Skip(1)) });
            }
            return script.OrderBy(line => line.Time).ToList();
        }
    }
}

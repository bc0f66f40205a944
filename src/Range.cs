using System.Globalization;

namespace Shell.NET
{
    ///<summary>
    /// an inclusive, 1-based range of characters or fields
    ///</summary>
    public class Range
    {
        int m_lower;
        int m_upper;

        Range(int lower, int upper)
        {
            m_lower = lower;
            m_upper = upper;
        }

        ///<summary>first position</summary>
        public int Lower { get { return m_lower; } }

        ///<summary>last position; int.MaxValue is the end of the line</summary>
        public int Upper { get { return m_upper; } }

        ///<summary>
        /// parses a list such as "3,2-4,5-,-2"; null when the list is empty
        ///</summary>
        public static Range[] Parse(string list)
        {
            if (list.Length == 0)
                return null;

            string[] items = list.Split(',');
            Range[] ranges = new Range[items.Length];
            for (int i = 0; i < items.Length; i++) {
                int dash = items[i].IndexOf('-');
                string lower = dash < 0 ? items[i] : items[i].Substring(0, dash);
                string upper = dash < 0 ? items[i] : items[i].Substring(dash + 1);
                if (lower.Length == 0 && upper.Length == 0)
                    throw new System.FormatException("bad range: " + items[i]);
                ranges[i] = new Range(
                    lower.Length == 0 ? 1 : int.Parse(lower, NumberStyles.None),
                    upper.Length == 0 ? int.MaxValue : int.Parse(upper, NumberStyles.None));
            }
            return ranges;
        }
    }
}

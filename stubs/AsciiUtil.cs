// Stand-in for the maker's helper library (LR.*), which can't be had.
namespace LR.Text
{
    ///<summary>
    /// text helpers
    ///</summary>
    public static class AsciiUtil
    {
        ///<summary>the string's one character, else defaultChar</summary>
        public static char ParseCharFromString(string s, char defaultChar)
        {
            return s.Length == 1 ? s[0] : defaultChar;
        }
    }
}

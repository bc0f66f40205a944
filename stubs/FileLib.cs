// Stand-in for the maker's helper library (LR.*), which can't be had.
using System.IO;
using System.Text;

namespace LR.IO
{
    ///<summary>
    /// file helpers
    ///</summary>
    public static class FileLib
    {
        ///<summary>a reader that takes the encoding from a byte-order mark, else UTF-8</summary>
        public static TextReader OpenTextFileForRead(string path)
        {
            return new StreamReader(path, Encoding.UTF8, true);
        }
    }
}

using System;

namespace Utility
{
    public class Common
    {
        /// <summary>
        /// The parts of the text between separators, leaving out empty ones.
        /// </summary>
        public static String[] SplitString(String text, Char separator)
        {
            return text.Split(new Char[] { separator }, StringSplitOptions.RemoveEmptyEntries);
        }
    }
}

/*
 * Splits the text from a TextReader into strings at a single delimiter character, reading lazily
 * as the caller enumerates. Characters collect in a list until the delimiter, which is dropped,
 * and then the segment is yielded and the list is reset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace ReportBuilder.System.IO
{
    static class ExtensionsForTextReader
    {
            public static IEnumerable<string> ReadLines(this TextReader reader, char delimiter)
            {
                List<char> collector = new List<char>();
                // Peek returns -1 at end of input, which ends the loop.
                while (reader.Peek() >= 0)
                {
                    var C = Convert.ToChar(reader.Read());
                    // With ',' as the delimiter, "a,,b," yields "a", "", "b".
                    if (C == delimiter)
                    {
                        yield return new String(collector.ToArray());
                        collector.Clear();
                        continue;
                    }
                    collector.Add(C);
                }
                // The last segment has no delimiter after it; input that ends in one yields no empty string.
                if (collector.Count > 0)
                    yield return new String(collector.ToArray());
            }
     }
}

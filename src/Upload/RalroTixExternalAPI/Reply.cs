/*
 * Parses a service reply: the root element must name the expected function, then the first
 * error_message or wanted tag found below it decides the result. An error_message is thrown with
 * its text, the tag is parsed as an int, and any other shape throws Error with no message.
 */
using System;
using System.IO;
using System.Xml;

namespace Upload.RalroTixExternalAPI
{
    internal static class Reply
    {
        // Reads the answer <function><tag>N</tag></function> and returns N; an error_message is thrown as Error.
        public static int ReadInt(Stream stream, string function, string tag)
        {
            using (XmlTextReader reader = new XmlTextReader(stream))
            {
                // Skips the declaration, whitespace and comments up to the root; on an empty
                // stream Read stops and Name stays empty, so the check below throws.
                while (reader.Read() && (reader.NodeType != XmlNodeType.Element))
                {
                }
                if (reader.Name != function)
                {
                    throw new Error();
                }
                // Nested elements count too, and whichever wanted element comes first in the
                // document wins.
                while (reader.Read())
                {
                    if (reader.NodeType != XmlNodeType.Element)
                    {
                        continue;
                    }
                    if (reader.Name == "error_message")
                    {
                        throw new Error(reader.ReadString());
                    }
                    if (reader.Name == tag)
                    {
                        // For example, <aid>7</aid> gives 7; non-numeric text makes int.Parse
                        // throw FormatException, not Error.
                        return int.Parse(reader.ReadString());
                    }
                }
                throw new Error();
            }
        }
    }
}

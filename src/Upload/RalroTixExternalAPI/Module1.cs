using System;
using System.IO;
using System.Xml;

namespace Upload.RalroTixExternalAPI
{
    internal static class Module1
    {
        // Reads the answer <function><tag>N</tag></function> and returns N; an error_message is thrown as Error.
        public static int ka(Stream stream, string function, string tag)
        {
            using (XmlTextReader m_reader = new XmlTextReader(stream))
            {
                while (m_reader.Read() && (m_reader.NodeType != XmlNodeType.Element))
                {
                }
                if (m_reader.Name != function)
                {
                    throw new Error();
                }
                while (m_reader.Read())
                {
                    if (m_reader.NodeType != XmlNodeType.Element)
                    {
                        continue;
                    }
                    if (m_reader.Name == "error_message")
                    {
                        throw new Error(m_reader.ReadString());
                    }
                    if (m_reader.Name == tag)
                    {
                        return int.Parse(m_reader.ReadString());
                    }
                }
                throw new Error();
            }
        }
    }
}

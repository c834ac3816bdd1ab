/*
 * Reads an XML file into a list of T under a root element of the given name, reusing one
 * XmlSerializer per element type and root name. Arguments and the file's existence are checked
 * first. Any failure while reading or deserializing is logged and rethrown as a FormatException
 * naming the path and root.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using NLog;

namespace Ixvotor.Core.Common
{
    public static class XmlHelper
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private static ConcurrentDictionary<string, XmlSerializer> _xmlSerializerObjs = new ConcurrentDictionary<string, XmlSerializer>();

        public static List<T> ReadXmlToList<T>(string xmlPath, string rootName) where T : class
        {
            if (string.IsNullOrEmpty(xmlPath) || string.IsNullOrEmpty(rootName))
                throw new ArgumentNullException($"{nameof(xmlPath)} & {nameof(rootName)} cannot be null or empty!");
            if (!File.Exists(xmlPath))
                throw new FileNotFoundException("Cannot find xml file.", xmlPath);

            XmlSerializer xmlSerializer;

            // The same T read under different root names gets separate serializers.
            string key = typeof(T).FullName + "_" + rootName;
            if (!_xmlSerializerObjs.TryGetValue(key, out xmlSerializer))
            {
                xmlSerializer = new XmlSerializer(typeof(List<T>), new XmlRootAttribute(rootName));
                // Two threads missing at once may both build one; TryAdd keeps the first, and the
                // other serves only its own call.
                _xmlSerializerObjs.TryAdd(key, xmlSerializer);
            }

            try
            {
                using (StreamReader reader = new StreamReader(xmlPath))
                {
                    // The as cast yields null if the result is not a List<T>.
                    List<T> list = xmlSerializer.Deserialize(reader) as List<T>;
                    reader.Close();
                    return list;
                }
            }
            catch (Exception ex)
            {
                string message = $"{nameof(xmlPath)}:{xmlPath} , {nameof(rootName)}={rootName}";
                logger.Error(ex, message);
                // Only the message travels with the FormatException; the underlying exception is
                // in the log.
                throw new FormatException(message);
            }
        }
    }
}

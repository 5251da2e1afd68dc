/*
 * Converts objects to and from XML strings with DataContractSerializer. A sequence is written as
 * one wrapper element holding each item serialized as T. ToEnumerable reads such a wrapper back,
 * yielding items while their element name matches the given tag.
 */
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using BELRIDOR.FoundationLibrary;
using System.Collections;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Serialization;
using Microsoft.Win32;
using System.Security;
using Ionic.Zip;
using System.Windows.Media.TextFormatting;
using System.Windows.Interop;

using System.Windows.Media.Effects;

namespace BELRIDOR.FoundationLibrary
{
    public abstract class Serializer
    {
        public static string ToXmlSource<T>(IEnumerable graph)
        {
            var rootName = typeof(T).Name;
            return ToXmlSource<T>(graph, rootName);
        }


        public static string ToXmlSource<T>(IEnumerable graph, string rootName)
        {
            var machine = new DataContractSerializer(typeof(T));
            var sb = new StringBuilder(1024);
            // The writer must be disposed before sb.ToString(), because closing it flushes
            // buffered output into the builder.
            using (var xml = XmlWriter.Create(sb))
            {
                xml.WriteStartElement(rootName);
                foreach (var item in graph)
                {
                    machine.WriteObject(xml, item);
                }
                xml.WriteEndElement();
            }
            return sb.ToString();
        }

        /// <summary>
        /// C# overload resolution prefers the IEnumerable overloads for collection arguments, so
        /// this one is reached for non-enumerable graphs or when the argument's static type is
        /// object.
        /// </summary>
        public static string ToXmlSource<T>(object graph)
        {
            var machine = new DataContractSerializer(typeof(T));
            var sb = new StringBuilder(1024);
            using (var xml = XmlWriter.Create(sb))
            {
                machine.WriteObject(xml, graph);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Runs lazily as an iterator: the string is parsed only when the result is enumerated, and
        /// again on each enumeration. ReadStartElement skips the wrapper, and ReadEndElement throws
        /// if an element with another name is left inside it.
        /// </summary>
        public static IEnumerable<T> ToEnumerable<T>(string src, string tag)
        {
            var s = new DataContractSerializer(typeof(T));
            using (var xr = XmlReader.Create(new StringReader(src)))
            {
                xr.ReadStartElement();
                while (xr.IsStartElement(tag))
                {
                    var op = (T)s.ReadObject(xr);
                    yield return op;
                }
                xr.ReadEndElement();
            }
        }
    }
}

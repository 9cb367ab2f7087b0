// Stand-in for WMI (System.Management), which Mono does not implement on Linux. It answers
// "SELECT * FROM <class>" with the objects of that class from an XML file that describes the
// machine, named by the environment variable WMI_DATA (stubs/SampleMachine/wmi.xml is one):
// <Machine><Object Class="..."><Property Name="..." Type="string|ulong|uint|ushort[]|byte[]">
// Values keep WMI's types; arrays are written separated by blanks, byte[] in hex.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Xml;

namespace System.Management
{
    public class ManagementObject
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        internal ManagementObject(XmlElement element)
        {
            foreach (XmlElement property in element.SelectNodes("Property"))
                properties[property.GetAttribute("Name")] = Parse(property.GetAttribute("Type"), property.InnerText);
        }

        public object this[string propertyName]
        {
            get { return GetPropertyValue(propertyName); }
        }

        public object GetPropertyValue(string propertyName)
        {
            object value;
            if (!properties.TryGetValue(propertyName, out value))
                throw new ManagementException("Not found");
            return value;
        }

        private static object Parse(string type, string text)
        {
            string[] parts = text.Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            switch (type)
            {
                case "ulong": return ulong.Parse(text, CultureInfo.InvariantCulture);
                case "uint": return uint.Parse(text, CultureInfo.InvariantCulture);
                case "ushort[]": return Array.ConvertAll(parts, p => ushort.Parse(p, CultureInfo.InvariantCulture));
                case "byte[]": return Array.ConvertAll(parts, p => byte.Parse(p, NumberStyles.HexNumber));
                default: return text;
            }
        }
    }

    public class ManagementException : Exception
    {
        public ManagementException(string message) : base(message) { }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementObject> objects;

        internal ManagementObjectCollection(List<ManagementObject> objects)
        {
            this.objects = objects;
        }

        public ManagementObjectEnumerator GetEnumerator()
        {
            return new ManagementObjectEnumerator(objects.GetEnumerator());
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public class ManagementObjectEnumerator : IEnumerator
        {
            private List<ManagementObject>.Enumerator inner;

            internal ManagementObjectEnumerator(List<ManagementObject>.Enumerator inner)
            {
                this.inner = inner;
            }

            public ManagementObject Current
            {
                get { return inner.Current; }
            }

            object IEnumerator.Current
            {
                get { return Current; }
            }

            public bool MoveNext()
            {
                return inner.MoveNext();
            }

            public void Reset()
            {
                throw new NotSupportedException();
            }
        }
    }

    public class ManagementObjectSearcher
    {
        private readonly string query;

        public ManagementObjectSearcher(string queryString)
        {
            query = queryString;
        }

        /// <summary>
        /// The scope is ignored in this stub, unlike System.Management, which runs the query in the
        /// named WMI namespace.
        /// </summary>
        public ManagementObjectSearcher(string scope, string queryString)
        {
            query = queryString;
        }

        public ManagementObjectCollection Get()
        {
            // Only "SELECT * FROM <class>" is accepted in this stub, and anything else throws;
            // real WMI also answers WQL with a property list or a WHERE clause.
            Match match = Regex.Match(query, @"^\s*SELECT\s+\*\s+FROM\s+(\w+)\s*$", RegexOptions.IgnoreCase);
            if (!match.Success)
                throw new ManagementException("Invalid query");
            List<ManagementObject> objects = new List<ManagementObject>();
            string file = Environment.GetEnvironmentVariable("WMI_DATA");
            if (!String.IsNullOrEmpty(file))
            {
                XmlDocument machine = new XmlDocument();
                machine.Load(file);
                foreach (XmlElement element in machine.DocumentElement.SelectNodes("Object"))
                {
                    if (String.Equals(element.GetAttribute("Class"), match.Groups[1].Value, StringComparison.OrdinalIgnoreCase))
                        objects.Add(new ManagementObject(element));
                }
            }
            return new ManagementObjectCollection(objects);
        }
    }
}

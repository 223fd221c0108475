// Stand-in for WMI, the Windows host's management service, which Mono's System.Management does
// not reach. Only what Rentaro calls: it answers WQL from a repository file of instances
// (wmi.xml in the application's base folder, or the file that WMI_DATA names).
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace System.Management
{
    public class ManagementException : Exception
    {
        public ManagementException(string message) : base(message)
        {
        }
    }

    public class ManagementScope
    {
        public ManagementScope()
        {
        }

        /// <summary>
        /// The path is dropped in this stub, while System.Management keeps it as the scope's Path.
        /// </summary>
        public ManagementScope(string path)
        {
        }
    }

    public class ObjectQuery
    {
        public ObjectQuery(string queryString)
        {
            QueryString = queryString;
        }

        public string QueryString { get; }
    }

    public class SelectQuery : ObjectQuery
    {
        /// <summary>Takes a whole query, or a bare class name that selects all of its instances.</summary>
        public SelectQuery(string queryOrClassName)
            : base(queryOrClassName.Trim().Contains(" ") ? queryOrClassName : "SELECT * FROM " + queryOrClassName.Trim())
        {
        }
    }

    public class PropertyData
    {
        internal PropertyData(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }
        public object Value { get; }
    }

    public class ManagementObject
    {
        internal ManagementObject(string className, List<PropertyData> properties)
        {
            ClassName = className;
            Properties = properties;
        }

        internal string ClassName { get; }

        /// <summary>In case-insensitive alphabetical order, as WMI gives them.</summary>
        public List<PropertyData> Properties { get; }

        public object this[string propertyName] => GetPropertyValue(propertyName);

        /// <summary>
        /// An unknown property gives null in this stub, unlike System.Management, which throws a
        /// ManagementException.
        /// </summary>
        public object GetPropertyValue(string propertyName)
        {
            return Properties.FirstOrDefault(p => string.Equals(p.Name, propertyName, StringComparison.OrdinalIgnoreCase))?.Value;
        }
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly List<ManagementObject> objects;

        internal ManagementObjectCollection(List<ManagementObject> objects)
        {
            this.objects = objects;
        }

        public int Count => objects.Count;

        public IEnumerator GetEnumerator() => objects.GetEnumerator();

        public void Dispose()
        {
        }
    }

    public class ManagementClass
    {
        private readonly string className;

        public ManagementClass(string path)
        {
            className = path.Substring(path.LastIndexOf(':') + 1);
        }

        public ManagementObjectCollection GetInstances()
        {
            return new ManagementObjectSearcher(new SelectQuery(className)).Get();
        }
    }

    public class ManagementObjectSearcher : IDisposable
    {
        private readonly string query;

        public ManagementObjectSearcher(string queryString)
        {
            query = queryString;
        }

        /// <summary>The namespaces Rentaro names share one class list, since their class names don't collide.</summary>
        public ManagementObjectSearcher(string scope, string queryString) : this(queryString)
        {
        }

        public ManagementObjectSearcher(ObjectQuery query) : this(query.QueryString)
        {
        }

        public ManagementObjectSearcher(ManagementScope scope, ObjectQuery query) : this(query.QueryString)
        {
        }

        /// <summary>
        /// Each call reloads the repository file and answers from it, instead of querying the WMI
        /// service. A missing file gives an empty collection rather than an error.
        /// </summary>
        public ManagementObjectCollection Get()
        {
            return new ManagementObjectCollection(Wql.Run(query, Repository.Load()));
        }

        public void Dispose()
        {
        }
    }

    public static class ManagementDateTimeConverter
    {
        /// <summary>Reads a DMTF date, yyyymmddHHMMSS.mmmmmmsUUU (UUU the offset from UTC in minutes), as local time.</summary>
        public static DateTime ToDateTime(string dmtfDate)
        {
            Match m = Regex.Match(dmtfDate ?? "", @"^(\d{4})(\d{2})(\d{2})(\d{2})(\d{2})(\d{2})\.(\d{6})([+-])(\d{3})$");
            if (!m.Success)
            {
                throw new ArgumentOutOfRangeException(nameof(dmtfDate));
            }
            int[] n = Enumerable.Range(1, 7).Select(i => int.Parse(m.Groups[i].Value, CultureInfo.InvariantCulture)).ToArray();
            TimeSpan offset = TimeSpan.FromMinutes(int.Parse(m.Groups[9].Value, CultureInfo.InvariantCulture) * (m.Groups[8].Value == "-" ? -1 : 1));
            return new DateTimeOffset(n[0], n[1], n[2], n[3], n[4], n[5], offset).AddTicks(n[6] * 10L).LocalDateTime;
        }
    }

    /// <summary>
    /// The repository: &lt;wmi&gt; holding &lt;instance class="..."&gt; elements, each with
    /// &lt;property name="..."&gt;value&lt;/property&gt;; a property of &lt;item&gt; elements is a string array,
    /// one with type="byte" a byte.
    /// </summary>
    internal static class Repository
    {
        public static List<ManagementObject> Load()
        {
            string path = Environment.GetEnvironmentVariable("WMI_DATA");
            if (string.IsNullOrEmpty(path))
            {
                path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "wmi.xml");
            }
            if (!File.Exists(path))
            {
                return new List<ManagementObject>();
            }
            return XDocument.Load(path).Root.Elements("instance").Select(i => new ManagementObject(
                (string)i.Attribute("class"),
                i.Elements("property").Select(p => new PropertyData((string)p.Attribute("name"),
                    p.Elements("item").Any() ? (object)p.Elements("item").Select(x => x.Value).ToArray()
                    : (string)p.Attribute("type") == "byte" ? byte.Parse(p.Value, CultureInfo.InvariantCulture) : (object)p.Value))
                    .OrderBy(p => p.Name, StringComparer.OrdinalIgnoreCase).ToList())).ToList();
        }
    }

    /// <summary>
    /// Evaluates the WQL Rentaro sends: SELECT * or a column list FROM a class, WHERE with =, LIKE,
    /// AND, OR and parentheses; and ASSOCIATORS OF {Class.Key='value'} WHERE AssocClass = Name.
    /// </summary>
    internal class Wql
    {
        private readonly List<string> tokens;
        private int position;

        private Wql(string query)
        {
            tokens = Tokenize(query);
        }

        /// <summary>
        /// Only the grammar in the summary is parsed. WQL operators that WMI accepts, such as
        /// &lt;&gt;, &lt;, &gt;, IS NULL or ISA, throw "Invalid query" here.
        /// </summary>
        public static List<ManagementObject> Run(string query, List<ManagementObject> repository)
        {
            Wql wql = new Wql(query);
            if (wql.Accept("ASSOCIATORS"))
            {
                return Associators(query, repository);
            }
            wql.Expect("SELECT");
            List<string> columns = new List<string>();
            if (!wql.Accept("*"))
            {
                do
                {
                    columns.Add(wql.Next());
                }
                while (wql.Accept(","));
            }
            wql.Expect("FROM");
            string className = wql.Next();
            Func<ManagementObject, bool> where = o => true;
            if (wql.Accept("WHERE"))
            {
                where = wql.Or();
            }
            if (wql.position != wql.tokens.Count)
            {
                throw new ManagementException("Invalid query");
            }
            // The FROM class is matched by exact name only, so asking for a base class returns
            // nothing here, whereas WMI also returns instances of its subclasses.
            return repository.Where(o => SameName(o.ClassName, className) && where(o))
                .Select(o => Project(o, columns)).ToList();
        }

        private static ManagementObject Project(ManagementObject o, List<string> columns)
        {
            if (columns.Count == 0)
            {
                return o;
            }
            return new ManagementObject(o.ClassName, columns.Select(c => o.Properties.FirstOrDefault(p => SameName(p.Name, c)) ?? new PropertyData(c, null))
                .OrderBy(p => p.Name, StringComparer.OrdinalIgnoreCase).ToList());
        }

        private static List<ManagementObject> Associators(string query, List<ManagementObject> repository)
        {
            Match m = Regex.Match(query, @"^\s*ASSOCIATORS\s+OF\s*\{\s*(\w+)\.(\w+)\s*=\s*'((?:[^'\\]|\\.)*)'\s*\}\s*WHERE\s+AssocClass\s*=\s*(\w+)\s*$", RegexOptions.IgnoreCase);
            if (!m.Success)
            {
                throw new ManagementException("Invalid query");
            }
            string source = Reference(m.Groups[1].Value, m.Groups[2].Value, Regex.Replace(m.Groups[3].Value, @"\\(.)", "$1"));
            List<ManagementObject> found = new List<ManagementObject>();
            foreach (ManagementObject association in repository.Where(o => SameName(o.ClassName, m.Groups[4].Value)))
            {
                List<string> ends = association.Properties.Select(p => p.Value as string).Where(v => v != null).ToList();
                if (ends.Any(e => SameName(e, source)))
                {
                    foreach (string other in ends.Where(e => !SameName(e, source)))
                    {
                        found.AddRange(repository.Where(o => o.Properties.Any(p => SameName(Reference(o.ClassName, p.Name, p.Value as string), other))));
                    }
                }
            }
            return found;
        }

        private static string Reference(string className, string key, string value) => className + "." + key + "='" + value + "'";

        private static bool SameName(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

        private Func<ManagementObject, bool> Or()
        {
            Func<ManagementObject, bool> left = And();
            while (Accept("OR"))
            {
                Func<ManagementObject, bool> l = left, r = And();
                left = o => l(o) || r(o);
            }
            return left;
        }

        private Func<ManagementObject, bool> And()
        {
            Func<ManagementObject, bool> left = Term();
            while (Accept("AND"))
            {
                Func<ManagementObject, bool> l = left, r = Term();
                left = o => l(o) && r(o);
            }
            return left;
        }

        private Func<ManagementObject, bool> Term()
        {
            if (Accept("("))
            {
                Func<ManagementObject, bool> inner = Or();
                Expect(")");
                return inner;
            }
            string property = Next();
            bool like = Accept("LIKE");
            if (!like)
            {
                Expect("=");
            }
            string literal = Next();
            if (!literal.StartsWith("'"))
            {
                throw new ManagementException("Invalid query");
            }
            string value = literal.Substring(1);
            if (like)
            {
                Regex pattern = new Regex("^" + Regex.Escape(value).Replace("%", ".*").Replace("_", ".") + "$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                // LIKE patterns support only % and _; WMI's WQL also accepts bracketed character
                // ranges, which this stub matches literally.
                return o => o[property] != null && pattern.IsMatch(o[property].ToString());
            }
            return o => o[property] != null && SameName(o[property].ToString(), value);
        }

        private string Next()
        {
            if (position >= tokens.Count)
            {
                throw new ManagementException("Invalid query");
            }
            return tokens[position++];
        }

        private bool Accept(string token)
        {
            if (position < tokens.Count && SameName(tokens[position], token))
            {
                position++;
                return true;
            }
            return false;
        }

        private void Expect(string token)
        {
            if (!Accept(token))
            {
                throw new ManagementException("Invalid query");
            }
        }

        /// <summary>A string literal becomes one token: a quote followed by its unescaped text.</summary>
        private static List<string> Tokenize(string query)
        {
            List<string> result = new List<string>();
            for (int i = 0; i < query.Length;)
            {
                char c = query[i];
                if (char.IsWhiteSpace(c))
                {
                    i++;
                }
                else if (c == '\'' || c == '"')
                {
                    StringBuilder literal = new StringBuilder("'");
                    for (i++; i < query.Length && query[i] != c; i++)
                    {
                        literal.Append(query[i] == '\\' && i + 1 < query.Length ? query[++i] : query[i]);
                    }
                    if (i++ >= query.Length)
                    {
                        throw new ManagementException("Invalid query");
                    }
                    result.Add(literal.ToString());
                }
                else if ("(),*={}".IndexOf(c) >= 0)
                {
                    result.Add(c.ToString());
                    i++;
                }
                else
                {
                    int start = i;
                    while (i < query.Length && !char.IsWhiteSpace(query[i]) && "(),*={}'\"".IndexOf(query[i]) < 0)
                    {
                        i++;
                    }
                    result.Add(query.Substring(start, i - start));
                }
            }
            return result;
        }
    }
}

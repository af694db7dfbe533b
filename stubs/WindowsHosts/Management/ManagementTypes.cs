// Stand-in for WMI (System.Management), which Mono does not implement: the classes, members and
// queries that JallaTia calls. Win32_* classes are answered from this machine (WmiProvider); the
// SCCM client's root\ccm classes from the file that stands for its state (SccmClientState).
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace System.Management
{
    public class ManagementException : SystemException
    {
        public ManagementException(string message) : base(message)
        {
        }
    }

    public enum ManagementStatus
    {
        NoError = 0,
        NotFound = -2147217406,
        InvalidClass = -2147217392,
        CallCanceled = -2147217358
    }

    public class ManagementPath
    {
        public ManagementPath(string path)
        {
            Path = path;
        }

        public string Path { get; set; }
    }

    public class ManagementScope
    {
        public ManagementScope(string path)
        {
            Path = new ManagementPath(path);
        }

        public ManagementPath Path { get; set; }
    }

    public class ObjectQuery
    {
        public ObjectQuery(string queryString)
        {
            QueryString = queryString;
        }

        public string QueryString { get; protected set; }
    }

    public class WqlObjectQuery : ObjectQuery
    {
        public WqlObjectQuery(string queryString) : base(queryString)
        {
        }
    }

    public class SelectQuery : WqlObjectQuery
    {
        public SelectQuery(string className) : this(className, null)
        {
        }

        public SelectQuery(string className, string condition)
            : base("SELECT * FROM " + className + (string.IsNullOrEmpty(condition) ? "" : " WHERE " + condition))
        {
        }
    }

    public class ObjectGetOptions
    {
    }

    public class InvokeMethodOptions
    {
    }

    public class EnumerationOptions
    {
        public TimeSpan Timeout { get; set; } = TimeSpan.MaxValue;

        public bool ReturnImmediately { get; set; } = true;
    }

    public class PropertyData
    {
        internal PropertyData(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }

        public object Value { get; private set; }
    }

    public class PropertyDataCollection : IEnumerable
    {
        private readonly ManagementBaseObject m_owner;

        internal PropertyDataCollection(ManagementBaseObject owner)
        {
            m_owner = owner;
        }

        public PropertyData this[string propertyName]
        {
            get
            {
                if (!m_owner.Values.ContainsKey(propertyName))
                {
                    throw new ManagementException("Not found: " + propertyName);
                }
                return new PropertyData(propertyName, m_owner.Values[propertyName]);
            }
        }

        public IEnumerator GetEnumerator()
        {
            return m_owner.Values.Select(v => new PropertyData(v.Key, v.Value)).GetEnumerator();
        }
    }

    public class ManagementBaseObject
    {
        internal ManagementBaseObject(string className, IDictionary<string, object> values)
        {
            ClassName = className;
            Values = new Dictionary<string, object>(values, StringComparer.OrdinalIgnoreCase);
        }

        internal string ClassName { get; private set; }

        internal Dictionary<string, object> Values { get; private set; }

        public PropertyDataCollection Properties
        {
            get { return new PropertyDataCollection(this); }
        }

        public object this[string propertyName]
        {
            get { return Properties[propertyName].Value; }
            set { Values[propertyName] = value; }
        }
    }

    public class ManagementObject : ManagementBaseObject
    {
        internal ManagementObject(string className, IDictionary<string, object> values) : base(className, values)
        {
        }

        /// <summary>Runs an instance method; its out parameters are written into args.</summary>
        public object InvokeMethod(string methodName, object[] args)
        {
            return WmiProvider.InvokeInstanceMethod(this, methodName, args);
        }
    }

    public class ManagementClass : ManagementObject
    {
        private readonly string m_namespace;

        public ManagementClass(string path, string className, ObjectGetOptions options)
            : base(className, new Dictionary<string, object>())
        {
            m_namespace = path;
        }

        public ManagementBaseObject GetMethodParameters(string methodName)
        {
            return new ManagementBaseObject("__PARAMETERS", new Dictionary<string, object>());
        }

        /// <summary>Runs a static method asynchronously and reports it through the observer.</summary>
        public void InvokeMethod(ManagementOperationObserver watcher, string methodName,
            ManagementBaseObject inParameters, InvokeMethodOptions options)
        {
            var status = WmiProvider.InvokeClassMethod(m_namespace, ClassName, methodName, inParameters);
            ThreadPool.QueueUserWorkItem(_ =>
            {
                // The provider answers a moment later, as WMI's asynchronous calls do.
                Thread.Sleep(200);
                watcher.RaiseCompleted(status);
            });
        }
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly List<ManagementBaseObject> m_objects;

        internal ManagementObjectCollection(List<ManagementBaseObject> objects)
        {
            m_objects = objects;
        }

        public int Count
        {
            get { return m_objects.Count; }
        }

        public ManagementObjectEnumerator GetEnumerator()
        {
            return new ManagementObjectEnumerator(m_objects.GetEnumerator());
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Dispose()
        {
        }

        /// <summary>Enumerates the results as ManagementBaseObject, as foreach over the collection sees them.</summary>
        public class ManagementObjectEnumerator : IEnumerator
        {
            private readonly IEnumerator<ManagementBaseObject> m_inner;

            internal ManagementObjectEnumerator(IEnumerator<ManagementBaseObject> inner)
            {
                m_inner = inner;
            }

            public ManagementBaseObject Current
            {
                get { return m_inner.Current; }
            }

            object IEnumerator.Current
            {
                get { return Current; }
            }

            public bool MoveNext()
            {
                return m_inner.MoveNext();
            }

            public void Reset()
            {
                m_inner.Reset();
            }
        }
    }

    public class ManagementObjectSearcher : IDisposable
    {
        private readonly ManagementScope m_scope;
        private readonly ObjectQuery m_query;

        public ManagementObjectSearcher(string queryString)
            : this(new ManagementScope(@"root\cimv2"), new ObjectQuery(queryString))
        {
        }

        public ManagementObjectSearcher(ManagementScope scope, ObjectQuery query)
        {
            m_scope = scope;
            m_query = query;
        }

        public EnumerationOptions Options { get; set; } = new EnumerationOptions();

        public ManagementObjectCollection Get()
        {
            return new ManagementObjectCollection(WmiProvider.Query(m_scope.Path.Path, m_query.QueryString));
        }

        /// <summary>Returns at once; each object arrives through ObjectReady, then Completed.</summary>
        public void Get(ManagementOperationObserver watcher)
        {
            ThreadPool.QueueUserWorkItem(_ =>
            {
                List<ManagementBaseObject> objects;
                try
                {
                    objects = WmiProvider.Query(m_scope.Path.Path, m_query.QueryString);
                }
                catch (ManagementException)
                {
                    watcher.RaiseCompleted(ManagementStatus.InvalidClass);
                    return;
                }
                foreach (var found in objects)
                {
                    if (watcher.Cancelled)
                    {
                        break;
                    }
                    watcher.RaiseObjectReady(found);
                }
                watcher.RaiseCompleted(watcher.Cancelled ? ManagementStatus.CallCanceled : ManagementStatus.NoError);
            });
        }

        public void Dispose()
        {
        }
    }

    public class ObjectReadyEventArgs : EventArgs
    {
        internal ObjectReadyEventArgs(ManagementBaseObject newObject)
        {
            NewObject = newObject;
        }

        public ManagementBaseObject NewObject { get; private set; }
    }

    public class CompletedEventArgs : EventArgs
    {
        internal CompletedEventArgs(ManagementStatus status)
        {
            Status = status;
        }

        public ManagementStatus Status { get; private set; }

        public ManagementBaseObject StatusObject
        {
            get { return null; }
        }
    }

    public delegate void ObjectReadyEventHandler(object sender, ObjectReadyEventArgs e);

    public delegate void CompletedEventHandler(object sender, CompletedEventArgs e);

    public class ManagementOperationObserver
    {
        private int m_completed;

        public event ObjectReadyEventHandler ObjectReady;

        public event CompletedEventHandler Completed;

        internal bool Cancelled { get; private set; }

        public void Cancel()
        {
            Cancelled = true;
        }

        internal void RaiseObjectReady(ManagementBaseObject found)
        {
            ObjectReady?.Invoke(this, new ObjectReadyEventArgs(found));
        }

        internal void RaiseCompleted(ManagementStatus status)
        {
            if (Interlocked.Exchange(ref m_completed, 1) == 0)
            {
                Completed?.Invoke(this, new CompletedEventArgs(status));
            }
        }
    }
}

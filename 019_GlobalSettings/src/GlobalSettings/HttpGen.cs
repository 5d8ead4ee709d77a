/*
 * Builds HttpWebRequest objects through a lazily created singleton, with one proxy setting for all
 * requests and a separate cookie jar for each managed thread. Init stores the GlobalInfo whose
 * m_proxy, m_username and m_password InitProxy applies to each request, so Init must run before
 * any request is created. GetResponse adds the response's cookies to the calling thread's jar, so
 * later requests from that thread send them again. Creating the singleton and reading or changing
 * the per-thread dictionary both lock on the HttpGen type object.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Configuration;
using System.Reflection;
using NLog;

namespace GlobalSettings
{
    public class HttpGen : ValriNo.IHttpGen
    {
        public GlobalInfo GlobalInfo { get; private set; }

        private static HttpGen m_instance = null;
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Maps a ManagedThreadId to that thread's cookie jar; ClearCookie replaces an entry but
        /// nothing here drops one.
        /// </summary>
        private Dictionary<int, CookieContainer> _cookieContainer = new Dictionary<int, CookieContainer>();

        private HttpGen()
        {
            // Raises the process-wide limit on concurrent connections per host to 100.
            ServicePointManager.DefaultConnectionLimit = 100;
        }

        /// <summary>
        /// Uses reflection to set the private useUnsafeHeaderParsing flag on the framework's
        /// internal settings section. Returns false and changes nothing if the assembly, the type,
        /// the Section instance or the field cannot be found.
        /// </summary>
        public static bool ToggleAllowUnsafeHeaderParsing(bool enable)
        {
            Assembly assembly = Assembly.GetAssembly(typeof(SettingsSection));
            if (assembly != null)
            {
                Type type = assembly.GetType("System.Net.Configuration.SettingsSectionInternal");
                if (type != null)
                {
                    object instanceValue = type.InvokeMember("Section", BindingFlags.Static | BindingFlags.GetProperty | BindingFlags.NonPublic, null, null, new object[] { });
                    if (instanceValue != null)
                    {
                        FieldInfo field = type.GetField("useUnsafeHeaderParsing", BindingFlags.NonPublic | BindingFlags.Instance);
                        if (field != null)
                        {
                            field.SetValue(instanceValue, enable);
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        public static HttpGen Instance()
        {
            if (m_instance == null)
            {
                // The second null check inside the lock stops two threads that both saw null from
                // each building an instance and toggling header parsing.
                lock (typeof(HttpGen))
                {
                    if (m_instance == null)
                    {
                        m_instance = new HttpGen();
                        ToggleAllowUnsafeHeaderParsing(true);
                    }
                }
            }
            return m_instance;
        }

        private CookieContainer GetCookieContainerPerThread()
        {
            int id = System.Threading.Thread.CurrentThread.ManagedThreadId;
            lock (typeof(HttpGen))
            {
                // A thread's first call creates its jar, so each thread starts with no cookies.
                if (!_cookieContainer.ContainsKey(id))
                {
                    var cookieContainer = new CookieContainer();
                    _cookieContainer.Add(id, cookieContainer);
                }
                return _cookieContainer[id];
            }
        }

        public CookieContainer Cookie
        {
            get { return GetCookieContainerPerThread(); }
        }

        public void ClearCookie()
        {
            int id = System.Threading.Thread.CurrentThread.ManagedThreadId;
            lock (typeof(HttpGen))
            {
                // Only a thread that already has a jar gets a fresh one; otherwise the next lookup
                // creates one anyway.
                if (_cookieContainer.ContainsKey(id))
                {
                    _cookieContainer.Remove(id);
                    var cookieContainer = new CookieContainer();
                    _cookieContainer.Add(id, cookieContainer);
                }
            }
        }

        public void Init(GlobalInfo info)
        {
            GlobalInfo = info;
        }

        public HttpWebRequest CreateRequest(String url)
        {
            System.Net.HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
            req.CookieContainer = GetCookieContainerPerThread();
            InitProxy(req);
            return req;
        }

        private void InitProxy(HttpWebRequest req)
        {
            // A null or empty m_proxy leaves the request's default proxy. Credentials are attached
            // only when m_username is also set, so a proxy with an empty m_username is used
            // without credentials.
            if (!String.IsNullOrEmpty(GlobalInfo.m_proxy))
            {
                req.Proxy = new WebProxy(GlobalInfo.m_proxy);
                if (!String.IsNullOrEmpty(GlobalInfo.m_username))
                {
                    req.Proxy.Credentials = new NetworkCredential(GlobalInfo.m_username, GlobalInfo.m_password);
                }
            }
        }

        public HttpWebResponse GetResponse(HttpWebRequest req)
        {
            HttpWebResponse resp = null;
            try
            {
                // Any failure, including a WebException for an HTTP error status, is logged and
                // turned into null, so callers must check the result.
                resp = (HttpWebResponse)req.GetResponse();
                GetCookieContainerPerThread().Add(resp.Cookies);
            }
            catch (Exception e)
            {
                Logger.WarnException("HttpGen GetResponce failed", e);
            }
            return resp;
        }

        public bool UseProxy
        {
            get { return !String.IsNullOrEmpty(GlobalInfo.m_proxy); }
        }


        public HttpWebRequest CreateRequest(String url, CookieCollection cookieCollection)
        {
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);

            // Uses a new jar holding only the given cookies instead of the thread's jar, although
            // GetResponse still adds response cookies to the thread's jar.
            req.CookieContainer = new CookieContainer();
            
            req.CookieContainer.Add(cookieCollection);

            InitProxy(req);
            return req;
        }

    }
}

// Stand-in for Nancy's self host and its bootstrapper and container (Nancy.Hosting.Self,
// Nancy.TinyIoc), which are not served here: an HttpListener that hands each GET request to the
// route of a NancyModule found in the loaded assemblies, built through the registered instances.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Nancy.TinyIoc;

namespace Nancy.TinyIoc
{
    public class TinyIoCContainer
    {
        private readonly Dictionary<Type, object> _instances = new Dictionary<Type, object>();

        public void Register<RegisterType>(RegisterType instance) where RegisterType : class
        {
            _instances[typeof(RegisterType)] = instance;
        }

        /// <summary>
        /// Builds the type through its constructor with the most parameters that are all registered.
        /// </summary>
        internal object Construct(Type type)
        {
            var constructor = type.GetConstructors()
                .Where(c => c.GetParameters().All(p => _instances.ContainsKey(p.ParameterType)))
                .OrderByDescending(c => c.GetParameters().Length)
                .First();
            return constructor.Invoke(constructor.GetParameters().Select(p => _instances[p.ParameterType]).ToArray());
        }
    }
}

namespace Nancy
{
    public class DefaultNancyBootstrapper
    {
        internal TinyIoCContainer Container { get; private set; }

        internal void Initialise()
        {
            Container = new TinyIoCContainer();
            ConfigureApplicationContainer(Container);
        }

        protected virtual void ConfigureApplicationContainer(TinyIoCContainer container)
        {
        }
    }
}

namespace Nancy.Hosting.Self
{
    public class NancyHost : IDisposable
    {
        private readonly DefaultNancyBootstrapper _bootstrapper;
        private readonly Uri[] _baseUris;
        private HttpListener _listener;
        private List<Type> _modules;

        public NancyHost(DefaultNancyBootstrapper bootstrapper, params Uri[] baseUris)
        {
            _bootstrapper = bootstrapper;
            _baseUris = baseUris;
        }

        public void Start()
        {
            _bootstrapper.Initialise();
            _modules = AppDomain.CurrentDomain.GetAssemblies().SelectMany(LoadableTypes).Where(IsModule).ToList();

            _listener = new HttpListener();
            foreach (var uri in _baseUris)
            {
                _listener.Prefixes.Add(uri.ToString().TrimEnd('/') + "/");
            }
            _listener.Start();
            Task.Run(() => Listen(_listener));
        }

        private static Type[] LoadableTypes(System.Reflection.Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (System.Reflection.ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null).ToArray();
            }
        }

        private static bool IsModule(Type type)
        {
            try
            {
                return typeof(NancyModule).IsAssignableFrom(type) && !type.IsAbstract;
            }
            catch (TypeLoadException)
            {
                // A type that can't be loaded here is no module.
                return false;
            }
        }

        public void Stop()
        {
            if (_listener != null)
            {
                _listener.Close();
                _listener = null;
            }
        }

        public void Dispose()
        {
            Stop();
        }

        private async Task Listen(HttpListener listener)
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                var _ = Task.Run(() => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            Response response;
            try
            {
                response = Dispatch(context.Request);
            }
            catch (Exception e)
            {
                response = new Responses.JsonResponse(new { message = e.Message }, HttpStatusCode.InternalServerError);
            }
            context.Response.StatusCode = (int)response.StatusCode;
            context.Response.ContentType = response.ContentType;
            context.Response.OutputStream.Write(response.Body, 0, response.Body.Length);
            context.Response.Close();
        }

        private Response Dispatch(HttpListenerRequest request)
        {
            var basePath = _baseUris.Select(u => u.AbsolutePath.TrimEnd('/'))
                .FirstOrDefault(p => request.Url.AbsolutePath.StartsWith(p, StringComparison.OrdinalIgnoreCase)) ?? string.Empty;
            var path = request.Url.AbsolutePath.Substring(basePath.Length);

            if (request.HttpMethod == "GET")
            {
                foreach (var type in _modules)
                {
                    var module = (NancyModule)_bootstrapper.Container.Construct(type);
                    var parameters = new DynamicDictionary();
                    var handler = module.Match(path, parameters);
                    if (handler == null)
                    {
                        continue;
                    }
                    var query = new DynamicDictionary();
                    foreach (string name in request.QueryString.AllKeys.Where(k => k != null))
                    {
                        query[name] = request.QueryString[name];
                    }
                    module.Request = new Request { Query = query };
                    return (Response)handler(parameters);
                }
            }
            return new Response { StatusCode = HttpStatusCode.NotFound, ContentType = "text/plain", Body = new byte[0] };
        }
    }
}

/*
 * Stand-in for System.AddIn.Hosting (not in Mono). AddInStore finds, under the add-in folders, the
 * classes marked [AddIn] that implement an [AddInBase] view, joined to the requested host view by
 * an [AddInAdapter] and a [HostAdapter] from the pipeline folders through an [AddInContract].
 * Activation builds add-in -> add-in-side adapter -> host-side adapter in this process and
 * application domain, also when another process is asked for.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.AddIn.Pipeline;

namespace System.AddIn.Hosting
{
    public enum Platform
    {
        X86
    }

    public enum AddInSecurityLevel
    {
        Host
    }

    public enum AddInSegmentType
    {
        AddIn
    }

    /// <summary>
    /// An external process for add-ins; here its add-ins run in the host's own process.
    /// </summary>
    public class AddInProcess
    {
        /// <summary>
        /// The platform is ignored and no process is started, so add-ins activated with it run in
        /// the host's own process, where System.AddIn would launch a separate one.
        /// </summary>
        public AddInProcess(Platform platform)
        {
        }
    }

    public static class AddInStore
    {
        private static readonly List<string> Folders = new List<string>();

        static AddInStore()
        {
            AppDomain.CurrentDomain.AssemblyResolve += ResolveFromFolders;
        }

        /// <summary>
        /// Scans the folders on every call, while System.AddIn reads a store built by
        /// AddInStore.Update or Rebuild and finds nothing until that has run.
        /// </summary>
        public static Collection<AddInToken> FindAddIns(Type hostViewOfAddIn, string pipelineRootFolderPath, params string[] addInFolderPaths)
        {
            if (hostViewOfAddIn == null)
            {
                throw new ArgumentNullException("hostViewOfAddIn");
            }
            if (string.IsNullOrEmpty(pipelineRootFolderPath))
            {
                throw new ArgumentNullException("pipelineRootFolderPath");
            }

            var tokens = new Collection<AddInToken>();
            LoadFolder(Path.Combine(pipelineRootFolderPath, "Contracts"));
            LoadFolder(Path.Combine(pipelineRootFolderPath, "AddInViews"));
            var addInAdapters = Segments<AddInAdapterAttribute, AddInBaseAttribute>(Path.Combine(pipelineRootFolderPath, "AddInSideAdapters"));
            var hostAdapters = Segments<HostAdapterAttribute, AddInContractAttribute>(Path.Combine(pipelineRootFolderPath, "HostSideAdapters"))
                .Where(adapter => hostViewOfAddIn.IsAssignableFrom(adapter.DeclaringType)).ToList();
            var addIns = (addInFolderPaths ?? new string[0])
                .Where(Directory.Exists)
                .SelectMany(folder => Directory.GetDirectories(folder).OrderBy(name => name, StringComparer.Ordinal))
                .SelectMany(LoadFolder)
                .SelectMany(assembly => assembly.GetExportedTypes())
                .Where(type => type.IsClass && !type.IsAbstract && type.IsDefined(typeof(AddInAttribute), false) && type.GetConstructor(Type.EmptyTypes) != null)
                .ToList();

            foreach (var hostAdapter in hostAdapters)
            {
                var contract = hostAdapter.GetParameters()[0].ParameterType;
                foreach (var addInAdapter in addInAdapters.Where(adapter => contract.IsAssignableFrom(adapter.DeclaringType)))
                {
                    var view = addInAdapter.GetParameters()[0].ParameterType;
                    foreach (var addIn in addIns.Where(view.IsAssignableFrom))
                    {
                        tokens.Add(new AddInToken(addIn, addInAdapter, hostAdapter));
                    }
                }
            }
            return tokens;
        }

        /// <summary>
        /// The public one-parameter constructors of the classes marked TSegment in the folder's
        /// assemblies whose parameter is an interface marked TPrevious (the segment they adapt).
        /// </summary>
        private static List<ConstructorInfo> Segments<TSegment, TPrevious>(string folder) where TSegment : Attribute where TPrevious : Attribute
        {
            return LoadFolder(folder)
                .SelectMany(assembly => assembly.GetExportedTypes())
                .Where(type => type.IsClass && !type.IsAbstract && type.IsDefined(typeof(TSegment), false))
                .SelectMany(type => type.GetConstructors())
                .Where(constructor => constructor.GetParameters().Length == 1 &&
                                      constructor.GetParameters()[0].ParameterType.IsInterface &&
                                      constructor.GetParameters()[0].ParameterType.IsDefined(typeof(TPrevious), false))
                .ToList();
        }

        /// <summary>
        /// Loads the managed assemblies of a folder, taking an assembly of the same name that is
        /// already loaded rather than a second copy.
        /// </summary>
        private static List<Assembly> LoadFolder(string folder)
        {
            var assemblies = new List<Assembly>();
            if (!Directory.Exists(folder))
            {
                return assemblies;
            }
            lock (Folders)
            {
                if (!Folders.Contains(folder))
                {
                    Folders.Add(folder);
                }
            }
            foreach (var file in Directory.GetFiles(folder, "*.dll").OrderBy(name => name, StringComparer.Ordinal))
            {
                try
                {
                    var name = AssemblyName.GetAssemblyName(file);
                    assemblies.Add(Loaded(name.Name) ?? Assembly.LoadFrom(file));
                }
                catch (BadImageFormatException)
                {
                    // A native library beside the add-in.
                }
            }
            return assemblies;
        }

        private static Assembly Loaded(string name)
        {
            return AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(assembly => assembly.GetName().Name == name);
        }

        private static Assembly ResolveFromFolders(object sender, ResolveEventArgs args)
        {
            var name = new AssemblyName(args.Name).Name;
            var loaded = Loaded(name);
            if (loaded != null)
            {
                return loaded;
            }
            string[] folders;
            lock (Folders)
            {
                folders = Folders.ToArray();
            }
            var file = folders.Select(folder => Path.Combine(folder, name + ".dll")).FirstOrDefault(File.Exists);
            return file == null ? null : Assembly.LoadFrom(file);
        }
    }

    public sealed class AddInToken
    {
        private readonly Type _addIn;
        private readonly ConstructorInfo _addInAdapter;
        private readonly ConstructorInfo _hostAdapter;

        internal AddInToken(Type addIn, ConstructorInfo addInAdapter, ConstructorInfo hostAdapter)
        {
            _addIn = addIn;
            _addInAdapter = addInAdapter;
            _hostAdapter = hostAdapter;
            Name = ((AddInAttribute)addIn.GetCustomAttributes(typeof(AddInAttribute), false)[0]).Name;
            // Only the add-in class's own QualificationData attributes are read, under
            // AddInSegmentType.AddIn; the data on the adapters is left out.
            QualificationData = new Dictionary<AddInSegmentType, IDictionary<string, string>>
            {
                {
                    AddInSegmentType.AddIn,
                    addIn.GetCustomAttributes(typeof(QualificationDataAttribute), false)
                         .Cast<QualificationDataAttribute>()
                         .ToDictionary(data => data.Name, data => data.Value)
                }
            };
        }

        public string Name { get; private set; }

        public IDictionary<AddInSegmentType, IDictionary<string, string>> QualificationData { get; private set; }

        /// <summary>
        /// Activation in an external process: the add-in runs in this process.
        /// </summary>
        public T Activate<T>(AddInProcess process, AddInSecurityLevel level)
        {
            if (process == null)
            {
                throw new ArgumentNullException("process");
            }
            // The security level is ignored and the add-in is built in this process, unlike
            // System.AddIn, which runs it in the given process at that level.
            return Activate<T>();
        }

        /// <summary>
        /// Activation in an application domain: the add-in runs in the current one.
        /// </summary>
        public T Activate<T>(AppDomain target)
        {
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }
            // The add-in is built in the current application domain, not in target, so unloading
            // target does not unload it.
            return Activate<T>();
        }

        private T Activate<T>()
        {
            var addIn = Activator.CreateInstance(_addIn);
            var contract = _addInAdapter.Invoke(new[] { addIn });
            var view = _hostAdapter.Invoke(new[] { contract });
            AddInController.Register(view, addIn);
            return (T)view;
        }
    }

    public sealed class AddInController
    {
        private static readonly ConditionalWeakTable<object, AddInController> Controllers = new ConditionalWeakTable<object, AddInController>();

        private readonly object _view;
        private readonly object _addIn;

        private AddInController(object view, object addIn)
        {
            _view = view;
            _addIn = addIn;
        }

        internal static void Register(object view, object addIn)
        {
            Controllers.Add(view, new AddInController(view, addIn));
        }

        public static AddInController GetAddInController(object addInView)
        {
            if (addInView == null)
            {
                throw new ArgumentNullException("addInView");
            }
            AddInController controller;
            if (!Controllers.TryGetValue(addInView, out controller))
            {
                throw new ArgumentException("Not an activated add-in", "addInView");
            }
            return controller;
        }

        /// <summary>
        /// Releases the add-in: the host-side adapter gives back its hold on the contract and the
        /// add-in is disposed.
        /// </summary>
        public void Shutdown()
        {
            // Only the view and the add-in are disposed. No application domain or process is
            // unloaded, as System.AddIn does when it shuts down an add-in that it isolated.
            Controllers.Remove(_view);
            var view = _view as IDisposable;
            if (view != null)
            {
                view.Dispose();
            }
            var addIn = _addIn as IDisposable;
            if (addIn != null)
            {
                addIn.Dispose();
            }
        }
    }
}

/*
 * Wraps File.Exists behind ISystemIOFile so callers can receive a substitute; the Ninject module
 * binds the real implementation.
 */
using System.IO;
using Ninject;
using Ninject.Modules;

namespace Common
{
    public interface ISystemIOFile
    {
        bool Exists(string path);
    }

    public class SystemIOFile : ISystemIOFile
    {
        public bool Exists(string path)
        {
            return File.Exists(path);
        }
    }

    public class SystemIOFileMapping : NinjectModule
    {
        public override void Load()
        {
            // No scope is set, so Ninject creates a new instance per request.
            Bind<ISystemIOFile>().To<SystemIOFile>();
        }
    }
}

/*
 * Loads file-reader and file-writer plug-ins through the System.AddIn pipeline and hands them out
 * by name. At construction it finds both kinds under the add-ins folder. In movie-writer mode it
 * activates only the add-ins marked for process isolation; otherwise it activates only the ones
 * run in this domain. Each activated add-in is initialized with this host and stored by token
 * name. Disposal shuts the loaded add-ins down, and so does a failure part-way through loading.
 */
#region Includes

using System;
using System.Collections.Generic;
using System.AddIn.Hosting;
using System.IO;
using HostViews;
using System.Linq;
using System.Collections.ObjectModel;
using Common; 
#endregion

namespace RetroScanHD
{
    public class Host : IHost, IDisposable
    {
        #region Instance Variables

        private bool _disposed;

        private readonly bool _onlyMovieWriter;

        /// <summary>
        /// Keyed by token name. After disposal it is replaced with an empty dictionary, so later
        /// lookups return null.
        /// </summary>
        private Dictionary<string, IAddIn> _addIns;

        #endregion

        #region Instance Properties

        public string Name
        {
            get
            {
                return "Console";
            }
        }

        public Version Version
        {
            get
            {
                System.Reflection.Assembly assembly = typeof(Program).Assembly;
                return assembly.GetName().Version;
            }
        }

        #endregion Instance Properties

        #region Constructor

        public Host(bool onlyMovieWriter)
        {
            _onlyMovieWriter = onlyMovieWriter;
            _disposed = false;
            _addIns = GetAddIns();
        }

        public Host()
        {
            _onlyMovieWriter = false;
            _disposed = false;
            _addIns = GetAddIns();
        }
        #endregion Constructor

        #region Instance Methods

        public IAddIn GetAddIn(string name)
        {
            // Returns null when no add-ins are loaded or the name is unknown. This early return
            // also comes before ContainsKey could reject a null name.
            if (_addIns.Keys.Count < 1)
            {
                return null;
            }

            if (!_addIns.ContainsKey(name))
            {
                return null;
            }

            return _addIns[name];
        }

        private Dictionary<string, IAddIn> GetAddIns()
        {
            var addIns = new Dictionary<string, IAddIn>();

            string pipelinePath = Path.Combine(GlobalValues.AddInsFolder, "Pipeline");
            string addInPath = Path.Combine(GlobalValues.AddInsFolder, "AddIns");
            // Used only to activate add-ins that ask for process isolation, and every such add-in
            // shares this one x86 process.
            AddInProcess process = new AddInProcess(Platform.X86);


            // A missing add-ins folder is not an error; the host simply runs with no add-ins.
            if (!Directory.Exists(addInPath))
            {
                return addIns;
            }

            // Writer and reader tokens are merged so both kinds go through the same isolation
            // filter and activation.
            Collection<AddInToken> tokens = AddInStore.FindAddIns(typeof(IFileWriterAddIn), pipelinePath, addInPath);
            Collection<AddInToken> readers = AddInStore.FindAddIns(typeof (IFileReaderAddIn), pipelinePath, addInPath);
            foreach (var token in readers)
            {
                tokens.Add(token);
            }
            
            if (tokens.Count == 0)
            {
                return addIns;
            }

            foreach (var token in tokens)
            {
                // A token counts as isolated only when its add-in qualification data has an
                // Isolation key whose value is exactly Process.
                var isIsolated = false;
                // determine if it needs the isolation pipeline
                if (token.QualificationData[AddInSegmentType.AddIn].Keys.Contains("Isolation") &&
                    token.QualificationData[AddInSegmentType.AddIn]["Isolation"] == "Process")
                {
                    isIsolated = true;
                }
                try
                {
                    // Each mode loads just one kind: movie-writer mode takes only isolated tokens
                    // and normal mode only in-domain ones.
                    if (_onlyMovieWriter && !isIsolated)
                    {
                        continue;
                    }

                    if (!_onlyMovieWriter && isIsolated)
                    {
                        continue;
                    }

                    var addin = isIsolated
                        ? token.Activate<IAddIn>(process, AddInSecurityLevel.Host)
                        : token.Activate<IAddIn>(AppDomain.CurrentDomain);

                    // Initialize runs before the add-in is stored, so one that throws is never
                    // added. A duplicate token name makes Add throw, which also lands in the catch
                    // below.
                    addin.Initialize(this);
                    addIns.Add(token.Name, addin);
                }
                catch (Exception e)
                {            
                    // Points the field at the partial dictionary so ReleaseAddIns shuts down
                    // exactly the add-ins activated so far before the wrapped exception is thrown.
                    _addIns = addIns;
                    ReleaseAddIns();
                    throw new InvalidOperationException("Trouble loading plug-in (" + token.Name + ").", e);
                }
            }
            return addIns;
        }

        private void ReleaseAddIns()
        {
            foreach (AddInController control in _addIns.Values.Select(AddInController.GetAddInController))
            {
                control.Shutdown();
            }
        }
        #endregion Instance Methods

        #region Dispose

        /// <summary>
        /// Standard dispose
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                if (_addIns.Keys.Count > 0)
                {
                    ReleaseAddIns();
                    _addIns = new Dictionary<string, IAddIn>();
                }
            }
            _disposed = true;
        }

        /// <summary>
        /// Dispose call
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion Dispose
    }
}

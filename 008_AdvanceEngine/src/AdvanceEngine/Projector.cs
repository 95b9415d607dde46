/*
 * Defines the abstract projector contract and a factory that keeps projectors keyed by screen
 * DeviceName. Projector holds the ID, a lock-free PatternChanged event that subclasses raise
 * through CallPatternChanged, default connection hooks, and gamma persistence to XML. IDs from
 * GetProjectorIDs can go straight to ProjectorFactory.Get, which returns a cached projector or
 * builds a ProjectorSlimDX for the matching screen. Exit disconnects and forgets every cached
 * projector.
 */
using Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace AdvanceEngine {
    /// <summary>
    /// Opaque snapshot returned by saveState and handed back to restoreState; each subclass defines
    /// its contents.
    /// </summary>
    internal abstract class ProjectorState {
    }

    internal abstract class Projector {
        internal delegate void PatternChangedEventHandler(string patternID);

        internal abstract Size size { get; set; }
        internal abstract bool visible { get; set;  }

        internal abstract string deviceName { get;  }
        internal abstract string manufacturerID { get;  }
        internal abstract string resolution { get;  }
        internal abstract int frequency { get;  }
        internal abstract double gamma { get; set; }

        internal abstract void show();
        internal abstract void hide();
        internal abstract void setImage(Image img);
        internal abstract void setPattern(string patternID);
        internal abstract string getPattern();

        internal abstract ProjectorState saveState(bool patternOnly);
        internal abstract void restoreState();
        internal abstract void restoreState(ProjectorState state);
        /// <summary>
        /// Screen DeviceName this projector is bound to; fixed by the constructor and compared by
        /// ProjectorFactory.Get to find cached instances.
        /// </summary>
        internal string projectorID { get; private set; }
        internal abstract List<string> getPatternIDs();

        private Projector.PatternChangedEventHandler m_PatternChanged;
        internal event Projector.PatternChangedEventHandler PatternChanged {
            // Compare-and-swap loop: builds the combined delegate from a snapshot and retries if
            // another thread changed the field in between, so concurrent subscriptions are not
            // lost.
            add {
                Projector.PatternChangedEventHandler vOld = this.m_PatternChanged;
                Projector.PatternChangedEventHandler vFixed;
                do {
                    vFixed = vOld;
                    Projector.PatternChangedEventHandler vNew = (Projector.PatternChangedEventHandler)System.Delegate.Combine(vFixed, value);
                    vOld = System.Threading.Interlocked.CompareExchange<Projector.PatternChangedEventHandler>(ref this.m_PatternChanged, vNew, vFixed);
                } while (vOld != vFixed);
            }
            // Same retry loop as add, using Delegate.Remove.
            remove {
                Projector.PatternChangedEventHandler vOld = this.m_PatternChanged;
                Projector.PatternChangedEventHandler vFixed;
                do {
                    vFixed = vOld;
                    Projector.PatternChangedEventHandler vNew = (Projector.PatternChangedEventHandler)System.Delegate.Remove(vFixed, value);
                    vOld = System.Threading.Interlocked.CompareExchange<Projector.PatternChangedEventHandler>(ref this.m_PatternChanged, vNew, vFixed);
                } while (vOld != vFixed);
            }
        }

        /// <summary>
        /// Raises PatternChanged with the given ID; does nothing when no handler is subscribed.
        /// </summary>
        internal void CallPatternChanged(string patternID) {
            if (this.m_PatternChanged != null) {
                m_PatternChanged(patternID);
            }
        }

        internal Projector(string projID) {
            this.projectorID = projID;
        }


        /// <summary>
        /// Default hooks: Connect and Disconnect report success and IsConnected reports false
        /// unless a subclass overrides them.
        /// </summary>
        internal virtual bool Connect() {
            return true;
        }

        internal virtual bool Disconnect() {
            return true;
        }

        internal virtual bool IsConnected() {
            return false;
        }

        // Precache an array of images
        internal virtual void preCache(Image[] imgList) {
        }

        [Localizable(false)]
        internal virtual bool Save(Xml xmlFactory, XmlNode parent) {
            try {
                xmlFactory.AddElement(parent, "gamma", this.gamma.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            catch(Exception vEx) {
                using(new Report.Quiet()) {
                    return Report.Error(vEx.Message);
                }
            }
            return true;
        }

        /// <summary>
        /// Only a child named gamma is read and other children are ignored; text that fails to
        /// parse leaves the current gamma unchanged.
        /// </summary>
        internal virtual bool Load(XmlNode parent) {
            try {
                foreach(XmlNode vNode in parent.ChildNodes) {
                    switch(vNode.Name) {
                        case "gamma": {
                            double pct = 1;
                            if(Double.TryParse(vNode.InnerText, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out pct)) {
                                this.gamma = pct;
                            }
                        }
                            break;
                    }
                }
            }
            catch(Exception vEx) {
                using(new Report.Quiet()) {
                    return Report.Error(vEx.Message);
                }
            }
            return true;
        }
    }

    static class ProjectorFactory {
        /// <summary>
        /// Projectors created by Get, searched first on later calls; emptied by Exit.
        /// </summary>
        static List<Projector> projectors = new List<Projector>();

        internal static void Exit() {
            // Iterates a copy and disconnects each projector before clearing, so the next Get
            // builds a fresh instance.
            foreach(Projector projector in projectors.ToArray()) {
                projector.Disconnect();
            }
            projectors.Clear();
        }

        /// <summary>
        /// Returns the DeviceName of every non-primary screen; with a single monitor the list is
        /// empty.
        /// </summary>
        internal static List<string> GetProjectorIDs() {
            List<string> vList = new List<string>();
            foreach(Screen screen in Screen.AllScreens) {
                if(screen.Primary == false) {
                    vList.Add(screen.DeviceName);
                }
            }
            return vList;
        }

        /// <summary>
        /// A cached projector with the same ID is returned without touching the screens.
        /// </summary>
        internal static Projector Get(string projectorID) {
            foreach (Projector projector in projectors)
            {
                if (projector.projectorID == projectorID)
                    return projector;
            }

            Projector proj = null;
            // Otherwise the screens are searched and a ProjectorSlimDX built through
            // EngineHandler.InvokeIfRequired; if no screen has that DeviceName, proj stays null
            // and null is returned.
            EngineHandler.InvokeIfRequired(() =>
            {
                foreach (Screen screen in Screen.AllScreens)
                {
                    if (screen.DeviceName == projectorID)
                    {
                        proj = new ProjectorSlimDX(screen.DeviceName);
                        projectors.Add(proj);
                    }
                }
            });
            return proj;
        }
    }
}

/*
 * Runs registered cleanup handlers when the application domain unloads or the process exits. The
 * static constructor creates a single instance, whose private constructor subscribes one delegate
 * to both events. AddHandler pushes handlers onto the Stack base, and SingletonDomainUnload walks
 * that stack. Both methods hold the same static lock, so a registration and the unload pass never
 * overlap.
 */
using System;
using System.Runtime.Serialization;
using System.Security;
using System.Runtime.ConstrainedExecution;
using System.Runtime.CompilerServices;
using System.Collections;
using System.Threading;

namespace CrtImplementationDetails
{
    /// <summary>
    /// The protected constructor taking SerializationInfo lets this exception be rebuilt when it is
    /// deserialized.
    /// </summary>
    [Serializable]
    internal class OpenMPWithMultipleAppdomainsException : Exception
    {
        protected OpenMPWithMultipleAppdomainsException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public OpenMPWithMultipleAppdomainsException()
        {
        }
    }

    internal class ModuleUninitializer : Stack
    {
        [SecuritySafeCritical]
        internal void AddHandler(EventHandler handler)
        {
            // lockTaken records whether Monitor.Enter actually took the lock, so the finally block
            // releases only a lock that is held.
            bool lockTaken = false;
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                RuntimeHelpers.PrepareConstrainedRegions();
                Monitor.Enter(ModuleUninitializer.@lock, ref lockTaken);
                // Prepares the handler ahead of time so it can run inside a constrained region
                // during unload.
                RuntimeHelpers.PrepareDelegate(handler);
                base.Push(handler);
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(ModuleUninitializer.@lock);
                }
            }
        }

        [SecurityCritical]
        static ModuleUninitializer()
        {
            // Runs on first use of the type, so the unload subscription exists before any handler
            // is added.
            ModuleUninitializer._ModuleUninitializer = new ModuleUninitializer();
        }

        [SecuritySafeCritical]
        private ModuleUninitializer()
        {
            EventHandler handler = delegate (object sender, EventArgs args)
            {
                this.SingletonDomainUnload(sender, args);
            };
            AppDomain.CurrentDomain.DomainUnload += handler;
            AppDomain.CurrentDomain.ProcessExit += handler;
        }

        [SecurityCritical]
        [PrePrepareMethod]
        private void SingletonDomainUnload(object source, EventArgs arguments)
        {
            bool lockTaken = false;
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                RuntimeHelpers.PrepareConstrainedRegions();
                Monitor.Enter(ModuleUninitializer.@lock, ref lockTaken);
                // A Stack enumerates from the top, so handlers run newest first: if A and then B
                // were added, B runs, then A. If a handler throws, the remaining handlers are
                // skipped, and the finally blocks still release the lock.
                IEnumerator enumerator = base.GetEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        ((EventHandler)enumerator.Current)(source, arguments);
                    }
                }
                finally
                {
                    IDisposable disposable;
                    if ((disposable = (enumerator as IDisposable)) != null)
                    {
                        disposable.Dispose();
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(ModuleUninitializer.@lock);
                }
            }
        }

        /// <summary>
        /// Static so that AddHandler and the unload pass share one lock across the singleton.
        /// </summary>
        private static object @lock = new object();

        internal static ModuleUninitializer _ModuleUninitializer;
    }
}

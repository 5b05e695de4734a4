/*
 * Provides the Visual Basic My objects Computer, Application, User and WebServices as instances
 * created lazily per context. Each property reads a static ThreadSafeObjectProvider, which checks
 * a ContextValue and creates the object with Activator on first access in that context.
 * MyWebServices is the group class that the MyGroupCollection attribute links to
 * SoapHttpClientProtocol types through its named create and dispose helpers.
 */
namespace KzzOLCOMlib.My;

[global::Microsoft.VisualBasic.HideModuleName()]
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("MyTemplate", "8.0.0.0")]
[global::Microsoft.VisualBasic.CompilerServices.StandardModule()]
internal sealed class MyProject
{
    /// <summary>
    /// There is one provider per object kind, each with its own ContextValue, so the stored
    /// instances never mix.
    /// </summary>
    private static readonly ThreadSafeObjectProvider<MyComputer> m_ComputerObjectProvider = new ThreadSafeObjectProvider<MyComputer>();
    private static readonly ThreadSafeObjectProvider<MyApplication> m_AppObjectProvider = new ThreadSafeObjectProvider<MyApplication>();
    private static readonly ThreadSafeObjectProvider<global::Microsoft.VisualBasic.ApplicationServices.User> m_UserObjectProvider = new ThreadSafeObjectProvider<global::Microsoft.VisualBasic.ApplicationServices.User>();
    private static readonly ThreadSafeObjectProvider<MyWebServices> m_MyWebServicesObjectProvider = new ThreadSafeObjectProvider<MyWebServices>();

    [global::System.ComponentModel.Design.HelpKeyword("My.Computer")]
    internal static MyComputer Computer
    {
        [global::System.Diagnostics.DebuggerHidden()]
        get
        {
            return m_ComputerObjectProvider.GetInstance;
        }
    }

    [global::System.ComponentModel.Design.HelpKeyword("My.Application")]
    internal static MyApplication Application
    {
        [global::System.Diagnostics.DebuggerHidden()]
        get
        {
            return m_AppObjectProvider.GetInstance;
        }
    }

    [global::System.ComponentModel.Design.HelpKeyword("My.User")]
    internal static global::Microsoft.VisualBasic.ApplicationServices.User User
    {
        [global::System.Diagnostics.DebuggerHidden()]
        get
        {
            return m_UserObjectProvider.GetInstance;
        }
    }

    [global::System.ComponentModel.Design.HelpKeyword("My.WebServices")]
    internal static MyWebServices WebServices
    {
        [global::System.Diagnostics.DebuggerHidden()]
        get
        {
            return m_MyWebServicesObjectProvider.GetInstance;
        }
    }

    /// <summary>
    /// The attribute makes the Visual Basic compiler gather types derived from
    /// SoapHttpClientProtocol into this class. It uses Create__Instance__ and Dispose__Instance__
    /// as the accessor helpers, and the empty last argument sets no default-instance alias.
    /// </summary>
    [global::Microsoft.VisualBasic.MyGroupCollection("System.Web.Services.Protocols.SoapHttpClientProtocol", "Create__Instance__", "Dispose__Instance__", "")]
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    internal sealed class MyWebServices
    {
        [global::System.Diagnostics.DebuggerHidden()]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        public override bool Equals(object o)
        {
            // GetObjectValue boxes a copy of a value type before the comparison and returns
            // reference types unchanged.
            return base.Equals(global::System.Runtime.CompilerServices.RuntimeHelpers.GetObjectValue(o));
        }

        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        [global::System.Diagnostics.DebuggerHidden()]
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        [global::System.Diagnostics.DebuggerHidden()]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        internal new global::System.Type GetType()
        {
            return typeof(MyWebServices);
        }

        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        [global::System.Diagnostics.DebuggerHidden()]
        public override string ToString()
        {
            return base.ToString();
        }

        [global::System.Diagnostics.DebuggerHidden()]
        private static T Create__Instance__<T>(T instance) where T : new()
        {
            // The object cast lets the null test compile for any T with new(). A boxed value type
            // is never null, so it is returned as is, while a null reference gets a new instance.
            if ((object)instance == null)
            {
                return global::System.Activator.CreateInstance<T>();
            }
            return instance;
        }

        [global::System.Diagnostics.DebuggerHidden()]
        private void Dispose__Instance__<T>(ref T instance)
        {
            // Resetting to default means the next access passes null to Create__Instance__, which
            // builds a new instance.
            instance = default(T);
        }

        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        [global::System.Diagnostics.DebuggerHidden()]
        public MyWebServices()
        {
        }
    }

    [global::System.Runtime.InteropServices.ComVisible(false)]
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    internal sealed class ThreadSafeObjectProvider<T> where T : new()
    {
        private readonly global::Microsoft.VisualBasic.MyServices.Internal.ContextValue<T> m_Context;

        internal T GetInstance
        {
            [global::System.Diagnostics.DebuggerHidden()]
            get
            {
                // A null read means nothing is stored for this context yet. The created object is
                // stored so later reads in the same context return it.
                T value = m_Context.Value;
                if ((object)value == null)
                {
                    value = global::System.Activator.CreateInstance<T>();
                    m_Context.Value = value;
                }
                return value;
            }
        }

        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        [global::System.Diagnostics.DebuggerHidden()]
        public ThreadSafeObjectProvider()
        {
            // Each provider owns a single ContextValue for its whole lifetime.
            m_Context = new global::Microsoft.VisualBasic.MyServices.Internal.ContextValue<T>();
        }
    }
}

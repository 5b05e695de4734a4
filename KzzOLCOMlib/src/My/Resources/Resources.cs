/*
 * Gives access to the assembly's embedded resources named KzzOLCOMlib.Resources through a
 * ResourceManager created on first use, together with a culture setting. The manager is looked up
 * from the assembly that holds this class. Culture only stores and returns a value, so it has no
 * effect here until lookups that pass it exist.
 */
using KzzOLCOMlib.My.Resources;

namespace KzzOLCOMlib.My.Resources;

/// <summary>
///   A strongly-typed resource class, for looking up localized strings, etc.
/// </summary>
[global::Microsoft.VisualBasic.CompilerServices.StandardModule()]
[global::Microsoft.VisualBasic.HideModuleName()]
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
internal sealed class Resources
{
    private static global::System.Resources.ResourceManager resourceMan;

    /// <summary>
    /// Starts null and changes only through the Culture setter.
    /// </summary>
    private static global::System.Globalization.CultureInfo resourceCulture;

    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static global::System.Resources.ResourceManager ResourceManager
    {
        get
        {
            // The manager is created on the first read and cached in the static field, so later
            // reads reuse it.
            if (object.ReferenceEquals(resourceMan, null))
            {
                global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("KzzOLCOMlib.Resources", typeof(Resources).Assembly);
                resourceMan = temp;
            }
            return resourceMan;
        }
    }

    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static global::System.Globalization.CultureInfo Culture
    {
        get
        {
            return resourceCulture;
        }
        set
        {
            resourceCulture = value;
        }
    }
}

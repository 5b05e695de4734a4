namespace KzzOLCOMlib.My;

/// <summary>
/// The object behind My.Application, made by MyProject's provider.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("MyTemplate", "8.0.0.0")]
[global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
internal class MyApplication : global::Microsoft.VisualBasic.ApplicationServices.ApplicationBase
{
}

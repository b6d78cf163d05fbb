using System.Windows.Forms;
using EnvDTE;
using EnvDTE80;
using MacGen = Microsoft.Samples.VisualStudio.MacroCommandWindow.Commands;

namespace FastFormatter
{
    /// <summary>
    /// Signature for listeners that receive progress reports raised by a formatter.
    /// </summary>
    internal delegate void ProcessStatusChangeHandler(object formatter,
                                                      ProcessStatusEventArgs processStatusEventArgs);
}

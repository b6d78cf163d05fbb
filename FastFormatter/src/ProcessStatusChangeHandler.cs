/*
 * Defines a void callback type taking a sender object, named formatter, and its
 * ProcessStatusEventArgs.
 */
using System.Windows.Forms;
using EnvDTE;
using EnvDTE80;

namespace FastFormatter
{
    internal delegate void ProcessStatusChangeHandler(object formatter,
                                                      ProcessStatusEventArgs processStatusEventArgs);
}

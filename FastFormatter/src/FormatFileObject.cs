namespace FastFormatter
{
    using EnvDTE;

    /// <summary>
    /// One C# file found in a project: its full path and the project item that opens it.
    /// </summary>
    internal class FormatFileObject
    {
        #region Fields
        private string fileName;
        private ProjectItem fileProjectItem;
        #endregion

        #region Constructor
        internal FormatFileObject(string fileName, ProjectItem fileProjectItem)
        {
            this.fileName = fileName;
            this.fileProjectItem = fileProjectItem;
        }
        #endregion

        #region Properties
        internal string FileName
        {
            get { return this.fileName; }
        }

        internal ProjectItem FileProjectItem
        {
            get { return this.fileProjectItem; }
        }
        #endregion
    }
}

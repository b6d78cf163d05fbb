namespace FastFormatter
{
    using EnvDTE;

    /// <summary>
    /// A document window that the formatter closed before a run and reopens after it.
    /// </summary>
    internal class OpenWindow
    {
        #region Fields
        private ProjectItem windowProjectItem;
        private bool isDesigner;
        #endregion

        #region Constructor
        /// <summary>
        /// isDesigner records whether the window showed the designer rather than the code.
        /// </summary>
        internal OpenWindow(ProjectItem windowProjectItem, bool isDesigner)
        {
            this.windowProjectItem = windowProjectItem;
            this.isDesigner = isDesigner;
        }
        #endregion

        #region Properties
        internal ProjectItem WindowProjectItem
        {
            get { return this.windowProjectItem; }
        }

        internal bool IsDesigner
        {
            get { return this.isDesigner; }
        }
        #endregion
    }
}

namespace EVRALIX.Workbench.ErrorChecker
{
    /// <summary>
    /// A problem found in a diagnostic, about one object of it.
    /// </summary>
    public abstract class ProjectError
    {
        protected ProjectError(object errorObject)
        {
            ErrorObject = errorObject;
        }

        /// <summary>
        /// The object the error is about.
        /// </summary>
        public object ErrorObject { get; }

        public abstract ErrorClassification ErrorClassification { get; }

        public abstract ErrorType ErrorType { get; }

        public abstract string Name { get; }

        public abstract string Message { get; }
    }
}

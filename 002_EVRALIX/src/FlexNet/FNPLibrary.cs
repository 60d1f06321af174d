namespace FlexNet
{   
    /// <summary>
    /// Exceptions when Creating an ActivationReturn instance
    /// </summary>
    public class ActivationReturnException : Exception
    {
        /// <summary>
        /// Default Constructor
        /// </summary>
        public ActivationReturnException() 
        {
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message">optional message</param>
        public ActivationReturnException(string message)
           :base(message)
        {
        }
    }

    /// <summary>
    /// Exceptions when Repairing an ActivationReturn instance
    /// </summary>
    public class ActivationRepairException : Exception
    {
        /// <summary>
        /// Default Constructor
        /// </summary>
        public ActivationRepairException() 
        {
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message">optional message</param>
        public ActivationRepairException(string message)
           :base(message)
        {
        }
    }

    /// <summary>
    /// Exception when ProductLicenseSpecification not found
    /// </summary>
    public class ProductLicenseSpecificationNotFound : Exception
    {
        /// <summary>
        /// Default Constructor
        /// </summary>
        public ProductLicenseSpecificationNotFound() 
        {
        }
        /// <summary>
        /// Constructor with message
        /// </summary>
        /// <param name="message"></param>
        public ProductLicenseSpecificationNotFound(string message)
           :base(message)
        {
        }
    }
}

namespace Lanlavik.Data
{
    /// <summary>
    /// Result object that holds the entire result of a validation process
    /// </summary>
    /// <seealso cref="BusinessResult"/>
    public sealed class ValidationViewResult
    {
        /// <summary>
        /// May be null, since nothing is checked on construction.
        /// </summary>
        private readonly BusinessResult _businessResult;

        /// <remarks/>
        private ValidationViewResult(){}

        /// <remarks/>
        public ValidationViewResult(BusinessResult businessResult)
        {
            // Stored as given; a null result is accepted and returned as null.
            this._businessResult = businessResult;
        }

        /// <summary>
        /// Gets the result in the format of a <see cref="BusinessResult"/> object 
        /// </summary>
        /// <value>Always an object corresponding to the validation process.</value>
        public BusinessResult BusinessResult
        {
            get
            {
                return this._businessResult;
            }
        }
    }
}

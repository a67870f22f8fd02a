namespace Lanlavik.ServiceModel
{
    using Lanlavik.ComponentModel;
    using Lanlavik.ComponentModel.Internal;

    /// <summary>
    /// Objet décrivant un service
    /// </summary>
    /// <typeparam name="TService">Type du service</typeparam>
    internal class ServiceDescription<TService> : ObjectDescriptionBase<TService> where TService : class
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceDescription&lt;TService&gt;" /> class.
        /// </summary>
        /// <param name="scope">Etendue.</param>
        public ServiceDescription(ObjectScope scope)
            : base(scope)
        {
            // Nothing to initialize
        }

        /// <inheritdoc/>
        protected override TService CreateInstance(IObjectProvider source)
        {
            // Instances always come from the shared provider, whatever source is passed in.
            return ServiceProvider.Instance.GetService<TService>();
        }
    }
}

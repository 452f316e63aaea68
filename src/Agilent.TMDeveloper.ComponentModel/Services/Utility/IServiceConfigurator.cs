namespace Agilent.TMDeveloper.ComponentModel.Services.Utility
{
    /// <summary>
    /// Provides interface to service configuration methods.
    /// </summary>
    public interface IServiceConfigurator
    {
        /// <summary>
        /// Configure the state of the service from persistent storage.
        /// </summary>
        /// <param name="service">The service instance to configure.</param>
        /// <param name="name">The service name to configure.</param>
        void Configure(object service, string name);

        /// <summary>
        /// Save the state of the service to persistent storage.
        /// </summary>
        /// <param name="service">The service instance to save.</param>
        /// <param name="name">The service to save.</param>
        void Save(object service, string name);
    }
}

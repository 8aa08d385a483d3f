using System;
using System.ServiceModel;

namespace taltaTro.Hurricane.Communication.Wcf
{
    /// <summary>
    /// Represents an class that can manage a service channel for a client.
    /// </summary>
    /// <typeparam name="TContractClientImplemetation">The client implementation.</typeparam>
    /// <typeparam name="TContract">Type of the service contract.</typeparam>
    public class ClientChannelManager<TContractClientImplemetation, TContract> :
        IClientChannelManager<TContractClientImplemetation, TContract>
        where TContractClientImplemetation : ClientBase<TContract>
        where TContract : class
    {
        private TContractClientImplemetation _clientInstance;

        /// <summary>
        /// Gets the client instance.
        /// </summary>
        public TContractClientImplemetation Instance
        {
            get
            {
                // Every read may replace the client, so callers should not cache the instance
                // across calls.
                EnsureConnection();

                return _clientInstance;
            }
        }

        /// <summary>
        /// Default ClientChannelManager constructor.
        /// </summary>
        public ClientChannelManager()
        {
            Initialize();
        }

        protected void Initialize()
        {
            // Requires a public parameterless constructor on the client type, so endpoint settings
            // come from that constructor.
            _clientInstance = Activator.CreateInstance<TContractClientImplemetation>();
        }

        private void EnsureConnection()
        {
            if (_clientInstance == null)
                Initialize();

            if (_clientInstance == null)
                return;

            // Closed, Closing and Faulted channels cannot be reused, so they are replaced;
            // Created, Opening and Opened are kept.
            if (_clientInstance.State == CommunicationState.Closed ||
                _clientInstance.State == CommunicationState.Faulted ||
                _clientInstance.State == CommunicationState.Closing)
            {
                // Abort is used rather than Close because Close throws on a faulted channel.
                _clientInstance.Abort();
                Initialize();
            }
        }

        /// <summary>
        /// Invokes a servie action.
        /// </summary>
        /// <param name="action">The action.</param>
        public void Invoke(Action<TContractClientImplemetation> action)
        {
            action(Instance);
        }

        /// <summary>
        /// Tries to invoke a service action.
        /// </summary>
        /// <param name="action">The action to execute.</param>
        /// <returns>True, if the invocation succeeded, otherwise false</returns>
        public bool TryInvoke(Action<TContractClientImplemetation> action)
        {
            try
            {
                Invoke(action);
                return true;
            }
            catch (Exception)
            {
                // Every exception, including service faults and errors thrown by the action
                // itself, is reduced to false.
                return false;
            }
        }
    }
}

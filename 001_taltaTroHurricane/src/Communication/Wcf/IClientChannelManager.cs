/*
 * Contract for holding a WCF ClientBase client. Instance exposes the client, Invoke runs an action
 * on it, and TryInvoke reports whether that run succeeded as a bool.
 */
using System;
using System.ServiceModel;

namespace taltaTro.Hurricane.Communication.Wcf
{
    public interface IClientChannelManager<
        out TContractClientImplemetation, TContract>
        where TContractClientImplemetation : ClientBase<TContract>
        where TContract : class
    {
        TContractClientImplemetation Instance { get; }

        void Invoke(Action<TContractClientImplemetation> action);

        bool TryInvoke(Action<TContractClientImplemetation> action);
    }
}

// Stand-in for MvvmCross (core): the Messenger plugin, and the main-thread dispatch it uses.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.Base;

namespace MvvmCross.Base
{
    /// <summary>
    /// Runs actions on the thread of a SynchronizationContext (the UI thread when captured there).
    /// Without a context, or when already on it, the action runs at once on the calling thread.
    /// </summary>
    public sealed class MvxSynchronizationContextDispatcher
    {
        public MvxSynchronizationContextDispatcher(SynchronizationContext context)
        {
            Context = context;
        }

        public static MvxSynchronizationContextDispatcher CaptureCurrent()
            => new MvxSynchronizationContextDispatcher(SynchronizationContext.Current);

        public SynchronizationContext Context { get; }

        public bool IsOnContextThread => Context == null || SynchronizationContext.Current == Context;

        public void Run(Action action)
        {
            if (IsOnContextThread) action();
            else Context.Post(_ => action(), null);
        }
    }
}

namespace MvvmCross.Plugin.Messenger
{
    public abstract class MvxMessage
    {
        protected MvxMessage(object sender)
        {
            Sender = sender ?? throw new ArgumentNullException(nameof(sender));
        }

        public object Sender { get; private set; }
    }

    /// <summary>Identifies one subscription; disposing it unsubscribes.</summary>
    public sealed class MvxSubscriptionToken : IDisposable
    {
        private Action _disposeAction;

        public MvxSubscriptionToken(Guid id, Action disposeAction)
        {
            Id = id;
            _disposeAction = disposeAction;
        }

        public Guid Id { get; }

        public void Dispose() => Interlocked.Exchange(ref _disposeAction, null)?.Invoke();
    }

    public interface IMvxMessenger
    {
        /// <summary>Delivers synchronously on the publisher's thread.</summary>
        MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage;
        /// <summary>Delivers on the SynchronizationContext current at subscription (inline when
        /// already on it, or when there was none).</summary>
        MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage;
        /// <summary>Delivers on a thread-pool thread.</summary>
        MvxSubscriptionToken SubscribeOnThreadPoolThread<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage;
        void Unsubscribe<TMessage>(MvxSubscriptionToken subscriptionToken) where TMessage : MvxMessage;
        void Publish<TMessage>(TMessage message) where TMessage : MvxMessage;
    }

    /// <summary>
    /// Subscriptions are held strongly until unsubscribed (or their token disposed). A message
    /// goes to the subscribers of its runtime type, in subscription order.
    /// </summary>
    public class MvxMessengerHub : IMvxMessenger
    {
        private sealed class Subscription
        {
            public Guid Id;
            public Action<object> Deliver;
        }

        private readonly object _gate = new object();
        private readonly Dictionary<Type, List<Subscription>> _subscriptions = new Dictionary<Type, List<Subscription>>();

        public MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage
            => Add(deliveryAction, m => deliveryAction((TMessage)m));

        public MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage
        {
            var dispatcher = MvxSynchronizationContextDispatcher.CaptureCurrent();
            return Add(deliveryAction, m => dispatcher.Run(() => deliveryAction((TMessage)m)));
        }

        public MvxSubscriptionToken SubscribeOnThreadPoolThread<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage
            => Add(deliveryAction, m => Task.Run(() => deliveryAction((TMessage)m)));

        public void Unsubscribe<TMessage>(MvxSubscriptionToken subscriptionToken) where TMessage : MvxMessage
        {
            if (subscriptionToken != null) Remove(typeof(TMessage), subscriptionToken.Id);
        }

        public void Publish<TMessage>(TMessage message) where TMessage : MvxMessage
        {
            if (message == null) throw new ArgumentNullException(nameof(message));
            Subscription[] targets;
            lock (_gate)
            {
                if (!_subscriptions.TryGetValue(message.GetType(), out var list)) return;
                targets = list.ToArray();
            }
            foreach (var target in targets)
            {
                // A subscriber removed by an earlier one during this publish no longer gets it.
                bool stillSubscribed;
                lock (_gate) stillSubscribed = _subscriptions.TryGetValue(message.GetType(), out var list) && list.Contains(target);
                if (stillSubscribed) target.Deliver(message);
            }
        }

        private MvxSubscriptionToken Add<TMessage>(Action<TMessage> deliveryAction, Action<object> deliver) where TMessage : MvxMessage
        {
            if (deliveryAction == null) throw new ArgumentNullException(nameof(deliveryAction));
            var subscription = new Subscription { Id = Guid.NewGuid(), Deliver = deliver };
            lock (_gate)
            {
                if (!_subscriptions.TryGetValue(typeof(TMessage), out var list))
                    _subscriptions[typeof(TMessage)] = list = new List<Subscription>();
                list.Add(subscription);
            }
            return new MvxSubscriptionToken(subscription.Id, () => Remove(typeof(TMessage), subscription.Id));
        }

        private void Remove(Type messageType, Guid id)
        {
            lock (_gate)
            {
                if (_subscriptions.TryGetValue(messageType, out var list))
                    list.RemoveAll(s => s.Id == id);
            }
        }
    }
}

// Stand-in for UniRx's ReactiveProperty: a value whose subscribers are told its current value when
// they subscribe and every new value after that.
using System;
using System.Collections.Generic;

namespace UniRx
{
    public class ReactiveProperty<T>
    {
        readonly List<Action<T>> _observers = new List<Action<T>>();
        T _value;

        public ReactiveProperty() { }

        public ReactiveProperty(T initialValue) { _value = initialValue; }

        public T Value
        {
            get => _value;
            set
            {
                if (EqualityComparer<T>.Default.Equals(_value, value)) return;
                _value = value;
                foreach (Action<T> observer in _observers.ToArray()) observer(value);
            }
        }

        /// <summary>Sets the value and tells the subscribers even when it has not changed.</summary>
        public void SetValueAndForceNotify(T value)
        {
            _value = value;
            foreach (Action<T> observer in _observers.ToArray()) observer(value);
        }

        public IDisposable Subscribe(Action<T> onNext)
        {
            _observers.Add(onNext);
            onNext(_value);
            return new Subscription(() => _observers.Remove(onNext));
        }

        sealed class Subscription : IDisposable
        {
            Action _dispose;
            public Subscription(Action dispose) { _dispose = dispose; }
            public void Dispose()
            {
                _dispose?.Invoke();
                _dispose = null;
            }
        }
    }
}

/*
 * Wraps a named, nullable reference value plus an Enable flag, and reports changes by property
 * name. When the wrapped object implements INotifyPropertyChanged, the wrapper subscribes on
 * assignment and unsubscribes when the object is replaced or reset. Inner changes then surface as
 * a Value change on the wrapper, while inner HasValue or Enable changes keep their own names.
 * Equality compares Value by reference together with Enable.
 */
using System.ComponentModel;

namespace QuadaRo.Domain.OX.Managed
{
    public class SimpleClassProperty<T> : Model where T : class
    {
        public SimpleClassProperty(string name)
        {
            _propName = name;
            // _data starts null, so HasValue is false until Value is set to a non-null object.
            _data = default(T);
        }

        public override string ToString()
        {
            return _propName;
        }

        private string _propName;
        private T _data;
        private bool _enable;


        public static implicit operator T(SimpleClassProperty<T> value)
        {
            // An unset wrapper converts to null.
            if (!value.HasValue) return default(T);
            return value.Value;
        }



        private void OnPropertyChange(object sender, PropertyChangedEventArgs e)
        {
            // The names HasValue and Enable coming from the wrapped object are forwarded
            // unchanged. Any other name, such as one of the wrapped object's own properties, is
            // reported as Value.
            if (e.PropertyName == "HasValue" || e.PropertyName == "Enable" || e.PropertyName == "Enable")
            {
                RaisePropertyChanged(e.PropertyName);
            }
            else
            {
                RaisePropertyChanged("Value");
            }
        }

        public void Reset()
        {
            if (_data is INotifyPropertyChanged)
            {
                (_data as INotifyPropertyChanged).PropertyChanged -= new PropertyChangedEventHandler(OnPropertyChange);
            }
            // Once its handler is detached, the object is dropped and only HasValue is announced,
            // even if it was already false. Value listeners get no notification here.
            _data = default(T);
            RaisePropertyChanged("HasValue");
        }

        public T Value
        {
            set
            {
                // A null current value always enters this branch, so assigning null to an unset
                // property still raises Value.
                if ((_data==null) || (!_data.Equals(value)))
                {
                    // This is true only when null-ness changes, for example when an object is set
                    // on an unset property or null is set on a set one.
                    bool changeHasValue = (HasValue != (value != null));
                    if (_data is INotifyPropertyChanged)
                    {
                        // The replaced value no longer surfaces through OnPropertyChange.
                        (_data as INotifyPropertyChanged).PropertyChanged -= new PropertyChangedEventHandler(OnPropertyChange);
                    }
                    _data = value;
                    // The new object's notifications are routed into OnPropertyChange, so its
                    // internal changes reach this wrapper's listeners.
                    if (_data is INotifyPropertyChanged)
                    {
                        var descendant = _data as INotifyPropertyChanged;
                        descendant.PropertyChanged += new PropertyChangedEventHandler(OnPropertyChange);
                    }
                    RaisePropertyChanged("Value");
                    if (changeHasValue) RaisePropertyChanged("HasValue");                
                }
            }

            get
            {
                return _data;
            }
        }

        public bool Enable
        {
            set
            {
                if (_enable != value)
                {
                    _enable = value;
                    RaisePropertyChanged("Enable");
                }
            }

            get
            {
                return _enable;
            }
        }

        public bool HasValue 
        {
            get { return _data != null; }
        }

        public static bool operator ==(SimpleClassProperty<T> lhs, SimpleClassProperty<T> rhs)
        {
            if (ReferenceEquals(lhs, null))
            {
                if (ReferenceEquals(rhs, null))
                {
                    return true;
                }
                return false;
            }
            return lhs.Equals(rhs);
        }

        public static bool operator !=(SimpleClassProperty<T> lhs, SimpleClassProperty<T> rhs)
        {
            return !(lhs == rhs);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as SimpleClassProperty<T>);
        }

        public override int GetHashCode()
        {
            return (Value != null ? Value.GetHashCode() : 0) ^ Enable.GetHashCode();
        }

        public bool Equals(SimpleClassProperty<T> other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // The exact runtime types must match, so wrappers of different derived types never
            // compare equal.
            if (GetType() != other.GetType())
            {
                return false;
            }

            // Because T is constrained only to class, == here compares references. Two wrappers
            // holding distinct objects with equal contents are therefore not equal.
            return (Value == other.Value) && (Enable == other.Enable);
        }
        
    }
}

/*
 * Holds a named, optional value of a struct type plus an Enable flag, and reports changes by
 * property name. Values are compared through IComparable.CompareTo rather than Equals. This
 * applies both when deciding whether an assignment is a change and when comparing two instances.
 * Reading an unset value yields default(T), so HasValue is what distinguishes unset from a stored
 * default.
 */
namespace QuadaRo.Domain.OX.Managed
{
    public class SimpleValueProperty<T> : Model where T : struct, System.IComparable
    {

        private string _propName;
        private T? _data;
        private bool _enable;

        public SimpleValueProperty (string name)
        {
            _propName = name;
        }

        public override string ToString()
        {
            return _propName;
        }

        public static implicit operator T(SimpleValueProperty<T> value)
        {
            // An unset property converts to default(T), for example 0 for int.
            if (!value.HasValue) return default(T);
            return value.Value;
        }

        public void Reset()
        {
            // Clearing announces HasValue only, so listeners watching Value get no notification.
            _data = null;
            RaisePropertyChanged("HasValue");
        }

        public T Value 
        {
            set
            {
                // Only the first assignment after construction or Reset flips HasValue. On a fresh
                // int property, Value = 0 raises Value then HasValue. Setting Value = 0 again
                // raises nothing, and Value = 3 then raises Value only.
                bool changeHasValue = (!_data.HasValue);
                if ((!_data.HasValue) || _data.Value.CompareTo(value) != 0)
                {
                    _data = value;
                    RaisePropertyChanged("Value");
                }
                if (changeHasValue)
                    RaisePropertyChanged("HasValue");
            }

            get
            {
                return _data ?? default(T);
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
            get 
            { 
                return _data.HasValue; 
            }
        }
        public static bool operator ==(SimpleValueProperty<T> lhs, SimpleValueProperty<T> rhs)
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

        public static bool operator !=(SimpleValueProperty<T> lhs, SimpleValueProperty<T> rhs)
        {
            return !(lhs == rhs);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as SimpleValueProperty<T>);
        }

        public override int GetHashCode()
        {
            // Unset instances hash only by Enable, in line with Equals treating two unset
            // instances with the same Enable as equal.
            return (!_data.HasValue ? 0 : _data.GetHashCode()) ^ Enable.GetHashCode();
        }

        public bool Equals(SimpleValueProperty<T> other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            if (GetType() != other.GetType())
            {
                return false;
            }

            // This check and the next one reject a set instance paired with an unset one before
            // CompareTo runs. As a result, _data.Value below is read only when both sides are set.
            if (!_data.HasValue && other.HasValue)
            {
                return false;
            }

            if (_data.HasValue && !other.HasValue)
            {
                return false;
            }

            // Here both sides are either unset or set. Set values match when CompareTo returns 0;
            // for example, 3 and 3 with equal Enable are equal.
            if ( ( (!_data.HasValue && !other.HasValue) ||
                  _data.Value.CompareTo(other.Value) == 0 ) && 
                (Enable == other.Enable))
            {
                return true;
            }

            return false;
        }

    }
}

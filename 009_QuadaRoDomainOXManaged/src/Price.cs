/*
 * Holds an optional double together with an AutoPrice kind, and reports changes by property name
 * through RaisePropertyChanged inherited from Model. The value starts unset. The first assignment
 * stores it and also announces HasValue, and later assignments announce Value only when the number
 * differs. Equality and hashing combine the set state, the number and the kind. The == and !=
 * operators handle null first and then defer to Equals.
 */
namespace QuadaRo.Domain.OX.Managed
{
    public class Price : Model
    {
        public static implicit operator double(Price value)
        {
            // An unset price converts to 0, so after conversion it looks the same as an explicitly
            // stored 0.
            if (!value.HasValue) return 0;
            return value.Value;
        }

        public override string ToString()
        {
            return "Price";
        }

        public double Value 
        {
            set
            {
                // This is captured before assignment, so only the first set flips HasValue. For
                // example, setting 5 on a fresh price raises Value then HasValue, and setting 5
                // again raises nothing.
                bool changeHasValue = !_value.HasValue;
                if (!_value.HasValue || _value != value)
                {
                    _value = value;
                    RaisePropertyChanged("Value");
                }
                if (changeHasValue)
                    RaisePropertyChanged("HasValue");
            }

            get
            {
                // Reading an unset price yields 0, so check HasValue to tell that apart from a
                // stored 0.
                return _value ?? 0;
            }
        }

        public AutoPrice PriceType
        {
            set
            {
                if (_auto != value)
                {
                    _auto = value;
                    RaisePropertyChanged("PriceType");
                }
            }

            get
            {
                return _auto;
            }
        }

        public bool HasValue 
        {
            get { return _value.HasValue; }
        }

        public static bool operator ==(Price lhs, Price rhs)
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

        public static bool operator !=(Price lhs, Price rhs)
        {
            return !(lhs == rhs);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as Price);
        }

        public override int GetHashCode()
        {
            // An unset value contributes 0, so unset prices of the same kind hash alike, in line
            // with Equals treating them as equal.
            return (!_value.HasValue ? 0 : _value.GetHashCode()) ^ _auto.GetHashCode();
        }

        public bool Equals(Price price)
        {
            if (ReferenceEquals(price, null))
            {
                return false;
            }

            if (ReferenceEquals(this, price))
            {
                return true;
            }

            // The exact runtime types must match, so a subclass instance never equals a plain
            // Price with the same fields.
            if (GetType() != price.GetType())
            {
                return false;
            }
            
            if (_value.HasValue != price.HasValue)
            {
                return false;
            }

            if (_auto != price.PriceType)
            {
                return false;
            }

            // By this point the set states and kinds already agree, so the result rests on the
            // numbers alone. Two set prices of 2.5 with the same kind are equal, and so are two
            // unset prices of the same kind.
            return (((!_value.HasValue && !price.HasValue) || (_value.Value == price.Value)) && 
                   ((!price.HasValue) || (_auto == price.PriceType)));
        }
        private double? _value;
        private AutoPrice _auto;

    }    
}

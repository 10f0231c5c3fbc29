/*
 * Maps enum-based transaction codes to transaction types and back, through two dictionaries that
 * RegisterTransaction keeps in step.
 */
using System;
using System.Collections.Generic;
using aldetor.logging;

namespace aldetor.transactions
{
    public class TransactionV1Registry
    {
        private static readonly Logger log = LogManager.Instance.GetLogger(typeof(TransactionV1Registry), false);

        private Dictionary<int, Type> lookup = new Dictionary<int, Type>();
        private Dictionary<Type, int> reverseLookup = new Dictionary<Type, int>();
        
        public TransactionV1Registry()
        {
            
        }

        public void RegisterTransaction(Enum _code, Type _transaction)
        {
            // Uses the enum's underlying numeric value, so codes from different enums with equal
            // values collide.
            int code = Convert.ToInt32(_code);
            
            if (lookup.ContainsKey(code))
            {
                log.Err("Duplicate Transaction code: " + _code + " " + code);
            }

            if (reverseLookup.ContainsKey(_transaction))
            {
                log.Err("Duplicate Transaction Type: " + _transaction);
            }
            
            // A duplicate is logged first, but Dictionary.Add then throws, so registration still
            // fails on it.
            lookup.Add(code, _transaction);
            reverseLookup.Add(_transaction, code);
        }

        public int GetTypeOfTransaction(TransactionV1 _transaction)
        {
			// Looks up the runtime type, so a subclass of a registered type yields 0 unless it is
			// registered itself.
			return GetTypeOfTransaction(_transaction.GetType());
        }

        public int GetTypeOfTransaction(Type _type)
        {
            if (reverseLookup.ContainsKey(_type))
            {
                return reverseLookup[_type];
            }
            // 0 means the type was never registered.
            return 0;
        }

        public Type GetType(int _code)
        {
            if (lookup.ContainsKey(_code))
            {
                return lookup[_code];
            }
            return null;
        }
    }
}

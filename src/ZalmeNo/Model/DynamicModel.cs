/*
 * Key-value store of untyped values whose Set raises a change event through its own EventManager
 * only when the value really changes. Typed getters convert stored values with Invoker.ConvertTo
 * and fall back to a default when the key is missing or holds null. The constructor also registers
 * OnLogEvent under its own name, so invoking that name on the event manager reaches it.
 */
using System.Collections.Generic;
using ZalmeNo.Tools;

namespace ZalmeNo.Model
{
    public class DynamicModel
    {
        private readonly Dictionary<string, object> _values;

        public DynamicModel(Dictionary<string, object> values)
        {
            // A given dictionary is used directly, not copied, so changes made to it elsewhere are
            // seen here but raise no event.
            _values = values ?? new Dictionary<string, object>();
            EventManager.AddAction<int, object, long, long>(nameof(OnLogEvent), OnLogEvent);
        }

        public EventManager EventManager { get; } = new EventManager();

        public object Get(string key)
        {
            return _values.TryGetValue(key, out object value) ? value : null;
        }

        public object Get(string key, object def)
        {
            return Get(key) ?? def;
        }

        public T Get<T>(string key)
        {
            return Get<T>(key, default);
        }

        public T Get<T>(string key, T def)
        {
            object value = Get(key);
            // Stored values are converted, not cast: a stored long 5 read as int gives 5, while a
            // string that isn't a number throws from Convert.ChangeType.
            return value == null ? def : (T)Invoker.ConvertTo(value, typeof(T));
        }

        /// <summary>
        /// These call Get&lt;T&gt;(key, def) with T inferred from def, so a missing key or null
        /// gives def.
        /// </summary>
        public int GetInt(string key, int def = 0) => Get(key, def);

        public long GetLong(string key, long def = 0) => Get(key, def);

        public bool GetBool(string key, bool def = false) => Get(key, def);

        public string GetString(string key, string def = null) => Get<string>(key, def);

        public List<T> GetList<T>(string key, List<T> def) => Get(key, def);

        public void Set(string key, object value)
        {
            _values.TryGetValue(key, out object old);
            // Object.Equals handles null, so setting null on a missing key does nothing; a boxed
            // int 1 and long 1 are not equal, so that change is stored and raised.
            if (Equals(old, value))
            {
                return;
            }

            _values[key] = value;
            EventManager.Invoke(Constants.OnChanged(key), value);
        }

        public void Refresh(string key)
        {
            // Raises the change event with the current value even when nothing changed, for
            // listeners that need a resend.
            EventManager.Invoke(Constants.OnChanged(key), Get(key));
        }

        // Money events of the places (PlayerPopupController), logged.
        public void OnLogEvent(int place, object status, long stateId, long value)
        {
            Log.Info($"Place {place}: {status} {value}, state {stateId}");
        }
    }
}

/*
 * Gives a value a default plus scoped overrides: each Overridable<T> keeps, per root key, a map
 * from a string key to a value, and while a root key is pushed, Value uses the current string
 * key's entry under the top root. The string key and its stack of enclosing keys are static in
 * OverridableBase and shared by every Overridable; the key-scope methods return a Trapper that
 * restores them on Dispose. A missing entry is seeded on access from the nearest enclosing key or
 * the default, and UpdateOverrides dispatches an OverridableInfo.
 */
using System;
using System.Collections.Generic;
using Quaratia.Linq;

namespace Quaratia.Utils
{
    /// <summary>
    /// Describes one step for UpdateOverrides; its boolean properties test Action, and Reset is
    /// also true for HardReset.
    /// </summary>
    public class OverridableInfo
    {
        public readonly OverridableAction Action;
        public readonly int RootKey;
        public readonly bool Clear;
        public readonly bool Recurse;
        public bool Override
        {
            get { return Action == OverridableAction.Override; }
        }
        public bool Disable
        {
            get { return Action == OverridableAction.Disable; }
        }
        public bool Enable
        {
            get { return Action == OverridableAction.Enable; }
        }
        public bool Reset
        {
            get { return (Action == OverridableAction.Reset || Action == OverridableAction.HardReset); }
        }
        public bool HardReset
        {
            get { return (Action == OverridableAction.HardReset); }
        }

        public OverridableInfo(OverridableAction action, int rootKey, bool clear = false, bool recurse = true)
        {
            Action = action;
            RootKey = rootKey;
            Clear = clear;
            Recurse = recurse;
        }
    }

    //Overridable is built to allow serialized configurations to override default
    //values from a secondary fork that is activated from deserialization
    //NOTE: It is not (currently) configured to support multi-threading, however 
    //It is still useful for single threaded scenarios at scale, such as javascripting
    public class OverridableBase
    {
        /// <summary>
        /// Static, so shared by all Overridable instances of every T; it starts as an empty string.
        /// </summary>
        public static string CurrentKey { get; private set; } = "";
        protected static Stack<string> KeyStack = new Stack<string>();

        private static int _NextRootKey;
        public static int GetNextRootKey()
        {
            // Post-increment hands out 0, 1, 2 and so on across all callers.
            return _NextRootKey++;
        }

        /// <summary>
        /// Replaces both the key and the whole key stack, so lookups inside the scope see no
        /// enclosing keys; Dispose puts both back.
        /// </summary>
        public static IDisposable TrapCurrentKey(string key)
        {
            var oldKey = CurrentKey;
            var oldStack = KeyStack;

            CurrentKey = key;
            KeyStack = new Stack<string>();

            return new Trapper(() =>
            {
                CurrentKey = oldKey;
                KeyStack = oldStack;
            });
        }
        /// <summary>
        /// Sets the key and pops KeyStack entries up to and including the first one equal to key,
        /// or all of them if none matches. With c, b, a from the top and key b, it pops c then b,
        /// leaving a; Dispose pushes b then c back, restoring c, b, a and the old key.
        /// </summary>
        public static IDisposable TrapExitTo(string key)
        {
            var oldKey = CurrentKey;
            CurrentKey = key;
            
            var removedKeys = new Stack<string>();
            while(KeyStack.Any())
            {
                removedKeys.Push(KeyStack.Pop());

                if (removedKeys.Peek() == key)
                    break; //don't remove this key
            }

            return new Trapper(() => 
            {
                CurrentKey = oldKey;

                while (removedKeys.Any())
                    KeyStack.Push(removedKeys.Pop());
            });
        }
        /// <summary>
        /// Saves the current key on the stack and appends key to it: from "a", pushing "b" gives
        /// "ab", and Dispose pops back to "a". It returns null and changes nothing when the top
        /// already equals the current key, as after pushing an empty string; a using statement
        /// accepts that null.
        /// </summary>
        public static IDisposable PushCurrentKey(string key)
        {
            if(KeyStack.Any() && KeyStack.Peek() == CurrentKey)
                return null; //We don't want to dive on the exact same key

            KeyStack.Push(CurrentKey);
            CurrentKey += key;

            return new Trapper(() => 
            {
                CurrentKey = KeyStack.Pop();
            });
        }
    }

    public class Overridable<T> : OverridableBase
    {
        /// <summary>
        /// Used whenever no root key is pushed, and the fallback for keys with no stored value.
        /// </summary>
        private T _DefaultValue;

        public T DefaultValue { get { return _DefaultValue; } }

        /// <summary>
        /// Root key to its map from string key to value.
        /// </summary>
        readonly Dictionary<int, Dictionary<string, T>> _OverrideMaps;
        /// <summary>
        /// Optional copy function set by Override and applied whenever an entry is seeded or reset.
        /// </summary>
        private AxFunc<T, T> _Convert;
        readonly bool AllowSoftReset;

        public Overridable(T defaultVal, bool allowSoftReset = true)
        {
            _OverrideMaps = new Dictionary<int, Dictionary<string, T>>();
            _DefaultValue = defaultVal;

            AllowSoftReset = allowSoftReset;
        }

        /// <summary>
        /// Root keys pushed by Override and EnableOverride; the top one selects the active map.
        /// </summary>
        readonly Stack<int> _RootKeys = new Stack<int>();

        /// <summary>
        /// Looks up the enclosing keys from the top of KeyStack down in the active map and returns
        /// the first stored value, or the default if none has one. It indexes _OverrideMaps
        /// directly, so it relies on OverrideMap having created the active map first.
        /// </summary>
        private T LastValue
        {
            get 
            {
                var overrideMap = _OverrideMaps[CurrentRootKey];

                AxFunc<string, bool> containsKey = overrideMap.ContainsKey;
                AxFunc<string, T> getValue = (key) => overrideMap[key];

                var values = KeyStack.Where(containsKey).Select(getValue).ToList();

                if(!values.Any())
                    return _DefaultValue;

                return values.First(); 
            }
        }

        /// <summary>
        /// Reading this creates the active root's map if needed and, when the current key has no
        /// entry, seeds it with a converted LastValue, so a new nested key starts from its nearest
        /// ancestor's value.
        /// </summary>
        private Dictionary<string, T> OverrideMap
        {
            get
            {
                if(!_OverrideMaps.ContainsKey(CurrentRootKey))
                    _OverrideMaps[CurrentRootKey] = new Dictionary<string, T>();

                var overrideMap = _OverrideMaps[CurrentRootKey];

                //Ensures this key will have a value by default
                if (!overrideMap.ContainsKey(CurrentKey))
                    overrideMap[CurrentKey] = Convert(LastValue); // copy over last found value
                
                return overrideMap;
            }
        }
        
        public IEnumerable<T> AllOverrides()
        {
            // Flattens the values of every root's map, with no defined order.
            return _OverrideMaps.Values.SelectMany(map => map.Values);
        }

        public int CurrentRootKey
        {
            // Returns -1 when no root key is pushed.
            get { return !_RootKeys.Any() ? -1 : _RootKeys.Peek(); }
        }

        public bool Overridden { get; private set; }
        /// <summary>
        /// When not overridden, reads and writes go to the default; otherwise to the current key's
        /// entry under the top root, which a read may create.
        /// </summary>
        public T Value
        {
            get
            {
                if(!Overridden)
                    return _DefaultValue;

                return OverrideMap[CurrentKey];
            }

            set
            {
                if(Overridden)
                    OverrideMap[CurrentKey] = value;
                else
                    _DefaultValue = value;
            }
        }

        private T Convert(T val)
        {
            if (_Convert != null)
                return _Convert(val);
            return val;
        }

        /// <summary>
        /// Pushes the root key and gives it a new empty map, discarding values stored earlier under
        /// that root; convert replaces the copy function for all roots.
        /// </summary>
        public void Override(OverridableInfo info, AxFunc<T, T> convert = null)
        {
            _Convert = convert;
            Overridden = true;
            _RootKeys.Push(info.RootKey);

            _OverrideMaps[CurrentRootKey] = new Dictionary<string, T>();
        }
        /// <summary>
        /// Without Clear, only the top root key can be disabled, and it is popped. With Clear,
        /// RootKey's map is also removed, and the stack is popped only if RootKey is on top. After
        /// a pop, Overridden stays true while any root key remains.
        /// </summary>
        public void DisableOverride(OverridableInfo info)
        {
            if(!info.Clear && info.RootKey != CurrentRootKey)
                return;

            if(!info.Clear || info.RootKey == CurrentRootKey)
            {
                _RootKeys.Pop();
                Overridden = _RootKeys.Any();
            }

            if(info.Clear)
                _OverrideMaps.Remove(info.RootKey);
        }
        /// <summary>
        /// Pushes the root key again without making a map, so values kept from an earlier override
        /// under it become visible; if that map was removed, OverrideMap creates an empty one on
        /// access.
        /// </summary>
        public void EnableOverride(OverridableInfo info)
        {
            _RootKeys.Push(info.RootKey);
            Overridden = true;
        }
        
        /// <summary>
        /// With useKey, every entry in rootKey's map is reset, and that map must exist. Without it,
        /// nothing happens unless overridden, and otherwise the active root's map is reset after
        /// OverrideMap seeds the current key. Each entry gets its own Convert of the default.
        /// </summary>
        public void ResetAll(int rootKey, bool useKey = false)
        {
            if(!Overridden && !useKey)
                return;

            var overrideMap = useKey ? _OverrideMaps[rootKey] : OverrideMap;

            foreach(var key in overrideMap.Keys.ToList())
                overrideMap[key] = Convert(_DefaultValue);
        }

        /// <summary>
        /// Resets every stored map, whether or not an override is active.
        /// </summary>
        public void ResetAll()
        {
            foreach(var key in _OverrideMaps.Keys.ToList())
                ResetAll(key, true);
        }

        /// <summary>
        /// Runs func on each value in the active root's map, after the current key's entry is
        /// seeded.
        /// </summary>
        public void ApplyAll(int rootKey, AxAction<T> func)
        {
            if(!Overridden)
                return;

            var overrideMap = OverrideMap;

            foreach(var key in overrideMap.Keys)
                func(overrideMap[key]);
        }
        
        /// <summary>
        /// The first matching action wins; HardReset is tested before Reset because Reset is true
        /// for both, so a hard reset ignores AllowSoftReset while a plain Reset needs it.
        /// </summary>
        public void UpdateOverrides(OverridableInfo info, AxFunc<T, T> convert = null)
        {
            if(info.Override)
                Override(info, convert);
            else if(info.Disable)
                DisableOverride(info);
            else if(info.Enable)
                EnableOverride(info);
            else if(info.HardReset)
                ResetAll(info.RootKey);
            else if(info.Reset && AllowSoftReset)
                ResetAll(info.RootKey);
        }
    }

    /// <summary>
    /// Runs a restore action on Dispose and then disposes an optional cascaded IDisposable.
    /// </summary>
    public class Trapper : IDisposable
    {
        private readonly AxAction _TearDown;
        private readonly IDisposable _Cascade;

        public Trapper(AxAction tearDown, IDisposable cascade = null)
        {
            _TearDown = tearDown;
            _Cascade = cascade;
        }

        /// <summary>
        /// If the flag is already set, returns null and changes nothing; otherwise sets it and
        /// returns a Trapper that clears it, so only the outermost guard restores it.
        /// </summary>
        public static Trapper Guard(AxAction<bool> guard, bool currentVal = false)
        {
            if(currentVal)
                return null;

            guard(true);
            return new Trapper(() => guard(false));
        }
        /// <summary>
        /// The inverse of Guard: clears a set flag and restores it on Dispose, returning null when
        /// the flag is already clear.
        /// </summary>
        public static Trapper Block(AxAction<bool> block, bool currentVal)
        {
            if(!currentVal)
                return null;

            block(false);
            return new Trapper(() => block(true));
        }

        /// <summary>
        /// Returns null when old and new are the same reference or Equals finds them equal;
        /// otherwise sets the new value and restores the old one on Dispose. A null old value with
        /// a non-null new one is always set.
        /// </summary>
        public static Trapper TrapVar<T>(AxAction<T> set, T oldVal, T newVal)
        {
            if(ReferenceEquals(oldVal, newVal))
                return null;

            if(oldVal != null && oldVal.Equals(newVal))
                return null;

            set(newVal);
            return new Trapper(() => set(oldVal));
        }
        public void Dispose()
        {
            _TearDown.Invoke();
            if(_Cascade != null )
                _Cascade.Dispose();
        }
    }
    
    public class CompositeTrapper : IDisposable
    {
        private readonly List<IDisposable> _Traps = new List<IDisposable>();

        public CompositeTrapper(params IDisposable[] traps)
        {
            AddTraps(traps);
        }

        /// <summary>
        /// Disposes in reverse order of addition, matching the unwinding of nested using blocks.
        /// </summary>
        public void Dispose()
        {
            foreach(var trap in _Traps.ReverseEnumerable())
                trap.Dispose();
        }
        
        public void AddTraps(IEnumerable<IDisposable> traps)
        {
            // Null traps are skipped, such as those Guard, Block, TrapVar or PushCurrentKey return
            // when nothing changed.
            _Traps.AddRange(traps.WhereNotNull());
        }
        public void AddTrap(IDisposable trap)
        {
            if(trap != null)
                _Traps.Add(trap);
        }
    }
}

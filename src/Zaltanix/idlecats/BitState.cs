/*
 * Holds a fixed-length row of on/off flags inside a UniRx reactive property so subscribers hear
 * about each change. Resize builds a fresh array, but the other mutators edit the current BitArray
 * in place and then force a notification with that same instance. AreAllOn and AreAllOff compare
 * this state index by index against another BitState used as a filter.
 */
using System.Collections;
using UniRx;
using UnityEngine;
using Newtonsoft.Json;

namespace zaltanix.idlecats
{
    public class BitState
    {
        /// <summary>
        /// Subscribers are handed the same BitArray instance after in-place edits, so a reference
        /// kept from an earlier notification already shows the new bits.
        /// </summary>
        public ReactiveProperty<BitArray> active { get; private set; }

        [JsonIgnore]
        public int Count {
            get {
                return active.Value.Length;
            }
        }
    
        public BitState(int count) {
            var empty = new BitArray ( count );
            active = new  ReactiveProperty<BitArray> ( empty );
        }

        public void Resize( int newCount ) {
            if (Count == newCount) {
                return;
            }

            var countBefore = Count;
            var oldActive = new BitArray (active.Value);

            var newActive = new BitArray ( newCount );

            // Keeps the flags at indices within both sizes; growth adds false bits, shrinking
            // drops the high ones. Observers hear only the finished array.
            for (int i = 0, min = Mathf.Min( countBefore, newCount ); i < min; ++i ) {
                newActive.Set( i, oldActive.Get(i) );
            }

            active.SetValueAndForceNotify ( newActive );
        }

        public void SetActiveDirect( int act, bool on ) {
            // Returns without notifying when the bit already holds the requested value. An index
            // outside the array throws from BitArray.
            if (active.Value.Get (act) == on)
                return; // same

            active.Value.Set (act, on);
            // A forced notify is needed because the reference is unchanged, and a plain assignment
            // of an equal value would not notify.
            active.SetValueAndForceNotify (active.Value);
        }

        public bool GetActiveDirect( int act ) {
            return active.Value.Get ( act );
        }

        public void ToggleActiveDirect( int act ) {
            // Unlike SetActiveDirect, toggling always changes the bit, so it always notifies.
            active.Value.Set (act, !active.Value.Get (act));
            active.SetValueAndForceNotify (active.Value);
        }

        public void Clear() {
            // Notifies even when every flag was already off.
            active.Value.SetAll (false);
            active.SetValueAndForceNotify (active.Value);
        }

        // filter
        public bool AreAllOn ( BitState onFilter ) {
            // The loop runs over this state's Count and reads the filter at each index, so the
            // filter must be at least as long. Example: this [1,0,1] with filter [1,0,0] gives
            // true, and with filter [0,1,0] gives false at index 1.
            for (int i = 0; i < Count; ++i ) {
                // if active in filter, but inactive in our array;
                if (onFilter.GetActiveDirect ( i ) && !GetActiveDirect ( i ))
                    return false;
            }

            return true;
        }

        // filter
        public bool AreAllOff ( BitState offFilter ) {
            // Example: this [1,0,1] with filter [0,1,0] gives true, and with filter [0,0,1] gives
            // false at index 2.
            for (int i = 0; i < Count; ++i ) {
                    // if active in filter, but active in our array;
                    if (offFilter.GetActiveDirect ( i ) && GetActiveDirect ( i ))
                        return false;
            }

            return true;
        }

        public override string ToString ()
        {
            string output = "[";
            // Example: flags on, off, on give "[1,0,1]", and a zero-length state gives "[]".
            for (int i = 0; i < Count; ++i)
            {
                output += "" + (GetActiveDirect (i) ? "1" : "0");
                if (i < Count - 1)
                {
                    output += ",";
                }
            }

            output += "]";
            return output;
        }
    }
}

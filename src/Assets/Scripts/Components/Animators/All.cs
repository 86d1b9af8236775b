using System.Collections;
using WelmeVex.Helpers;

namespace WelmeVex.Components.Animators
{
    /// <summary>
    /// Steps every queued enumerator side by side each frame and keeps running while any of them
    /// still advances.
    /// </summary>
    public class All : QueueEnumerator
    {
        public override object Current
        {
            get
            {
                // Current is the first non-null Current in queue order.
                object current = null;

                for( int i = 0; i < Queue.Count; i++ )
                {
                    if( Queue[i].Current is IEnumerator )
                    {
                        current = current ?? Queue[i].Current;
                    }
                    else
                    {
                        current = current ?? Queue[i].Current;
                    }
                }
                
                return current;
            }
        }

        public override bool MoveNext()
        {
            base.MoveNext();//This is why I don't want to use an IEnumerator. This logic would have too many overrides, which wouldn't be a problem but it makes it even easier to mess up.

            bool res = false;
            for( int i = 0; i < Queue.Count; i++ )
            {
                // MoveNext is evaluated before the || so that every enumerator steps, even after
                // an earlier one returned true.
                res = MoveNext( Queue[i] ) || res;
            }
            if( !res )
            {
                IsRunning = false;
            }
            return res;
        }
    }
}

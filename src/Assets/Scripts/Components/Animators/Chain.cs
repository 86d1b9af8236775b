using System.Collections;

namespace WelmeVex.Components.Animators
{
    /// <summary>
    /// Runs the queued enumerators one after another. Only the entry at QueueIndex is stepped on
    /// each call.
    /// </summary>
    public class Chain : QueueEnumerator
    {
        protected int QueueIndex;
        
        public override object Current
        {
            get
            {
                // Past the last entry, Current is null. Otherwise it unwraps one level of nested
                // enumerator.
                if(QueueIndex < Queue.Count)
                {
                    IEnumerator enumerator = Queue[QueueIndex];

                    if( enumerator.Current is IEnumerator )
                    {
                        return( enumerator.Current as IEnumerator ).Current;
                    }
                    else
                    {
                        return enumerator.Current;
                    }
                }
                
                return null;
            }
        }

        public override bool MoveNext()
        {
            base.MoveNext();//This is why I don't want to use an IEnumerator. This logic would have too many overrides, which wouldn't be a problem but it makes it even easier to mess up.
            
            if( QueueIndex < Queue.Count )
            {
                // The step that finishes an entry still returns true, so each hand-over costs a
                // frame, and the chain reports its end one call after the last entry finishes.
                bool result = MoveNext( Queue[QueueIndex] );

                if( !result )
                {
                    QueueIndex++;

                    // The next entry is reset only if it implements IResettable. C# iterator
                    // methods throw on Reset, so those are left alone.
                    if( ( QueueIndex < Queue.Count ) && ( Queue[QueueIndex] is IResettable ) )
                    {
                        Queue[QueueIndex].Reset();
                    }
                }

                return true;
            }
            else
            {
                IsRunning = false;

                return false;
            }
        }

        public override void Reset()
        {
            this.QueueIndex = 0;

            // base.Reset is called last because IsRunning changed causing the previous Update cycle to continue in another
            // animation which in turn means that player or child animations would break.
            base.Reset();
        }
    }
}

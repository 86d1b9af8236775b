/*
 * Base for enumerators that step a list of child enumerators supplied through Run, in an order
 * each subclass decides. The Run overloads clear the list through Reset and then append the
 * children, each larger overload building on the smaller one. MoveNext(enumerator) advances nested
 * enumerators first: when a child's Current is itself an IEnumerator, that inner one is stepped,
 * and the child only moves on once the inner one reports it is finished.
 */
using System.Collections;
using System.Collections.Generic;
using WelmeVex.Helpers;

namespace WelmeVex.Components.Animators
{
    public abstract class QueueEnumerator : CustomEnumerator
    {
        protected List<IEnumerator> Queue = new List<IEnumerator>( 4 );
        
        protected virtual bool MoveNext( IEnumerator enumerator )
        {
            bool isRunning = false;

            if( enumerator.Current is IEnumerator )
            {
                // Recursive, so nesting of any depth is followed down to the innermost running
                // enumerator.
                isRunning = MoveNext( enumerator.Current as IEnumerator );
            }

            if( !isRunning )
            {
                isRunning |= enumerator.MoveNext();
            }

            return isRunning;
        }

        public override void Reset()
        {
            base.Reset();

            this.Queue.Clear();
        }

        public IEnumerator Run( IEnumerator a, IEnumerator b )
        {
            this.Reset();
            
            this.Queue.Add( a );
            this.Queue.Add( b );

            return this;
        }

        public IEnumerator Run( IEnumerator a, IEnumerator b, IEnumerator c )
        {
            this.Run( a, b );
            
            this.Queue.Add( c );
            
            return this;
        }

        public IEnumerator Run( IEnumerator a, IEnumerator b, IEnumerator c, IEnumerator d )
        {
            this.Run( a, b, c );
            
            this.Queue.Add( d );
            
            return this;
        }
    }
}

/*
 * Runs a list of mixed steps as one IEnumerator that Unity coroutines can drive. An IEnumerator
 * item runs until it finishes, and a Func<IEnumerator> is called and its enumerator is run. An
 * Action runs immediately, and the runner moves on within the same MoveNext. A YieldInstruction is
 * exposed through Current for one step. Items of any other type are skipped. TaskRunner<T> and
 * TaskRunner<T,U> add delegate forms that receive Context, and Context plus Arg. Their Await and
 * Call helpers return the delegate unchanged, which forces a lambda in the list into the delegate
 * type that ExecuteItem checks for. Run resets the position, so one runner can be started again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace WelmeVex.Helpers {

public class TaskRunner : IEnumerator
{
    public List<object> QueueList;

    protected int QueueIndex;
    protected object CurrentItem;

    protected IEnumerator CurrentEnumerator;

    public TaskRunner(List<object> list)
    {
        QueueList = list;
    }

    public static Func<IEnumerator> Await (Func<IEnumerator> task)
    {
        return task;
    }

    public static Action Call(Action task)
    {
        return task;
    }

    public object Current
    {
        get { 
            // After a YieldInstruction item, CurrentEnumerator is null and CurrentItem still holds
            // the instruction, so it is returned for that one step.
            var item = CurrentEnumerator ?? CurrentItem;
            var enumerator = item as IEnumerator;
            if (enumerator != null)
            {
                // Unwraps one level of nesting: if the running enumerator yielded another
                // enumerator, the inner one's Current is returned.
                return (enumerator.Current is IEnumerator) ? (enumerator.Current as IEnumerator).Current : enumerator.Current;
            }
            else if (CurrentItem is YieldInstruction) {
                return CurrentItem;
            } 
            else 
            {
                return null;
            }
        }
    }

    public bool MoveNext()
    {
        if (QueueIndex < QueueList.Count)
        {
            // An enumerator set by ExecuteItem is not advanced until the next MoveNext call, so
            // its first step begins one iteration after it is picked up.
            if (CurrentEnumerator != null)
            {
                var next = CurrentEnumerator.MoveNext();
                if (!next)
                {
                    CurrentEnumerator = null;
                    QueueIndex ++;
                    // A finished enumerator moves straight on to the next item in the same call,
                    // so no extra frame passes between steps.
                    return MoveNext();
                }
                else
                {
                    return true;
                }
            }
            else
            {
                CurrentItem = QueueList[QueueIndex];
                return ExecuteItem(CurrentItem);
            }
        }
        return false;
    }

    protected virtual bool ExecuteItem(object item)
    {
        if (item is IEnumerator)
        { 
            CurrentEnumerator = item as IEnumerator;
            return true;                    
        } 
        else if (item is Func<IEnumerator>) 
        {
            CurrentEnumerator = (item as Func<IEnumerator>)();
            return true;
        }
        else if (item is Action)
        {
            (item as Action)();
        } 
        else if (item is YieldInstruction) 
        {
            QueueIndex ++;
            return true;
        }
        // Actions and unrecognised items, including null, reach this point. Recursing here runs
        // consecutive actions back to back without yielding.
        QueueIndex ++;
        return MoveNext();
    }

    public void Reset()
    {
        CurrentItem = null;
        CurrentEnumerator = null;
        QueueIndex = 0;
    }

    /// <summary>
    /// Returns this runner after resetting it, so the caller hands it to StartCoroutine or iterates
    /// it directly.
    /// </summary>
    public IEnumerator Run()
    {
        Reset();
        return this;
    }
}

public class TaskRunner<T> : TaskRunner
{
    public T Context;

    public TaskRunner(T context, List<object> list) : base(list)
    {
        Context = context;
    }
    
    public static Func<T, IEnumerator> Await (Func<T, IEnumerator> task)
    {
        return task;
    }

    public static Action<T> Call(Action<T> task)
    {
        return task;
    }

    protected override bool ExecuteItem(object item)
    {
        // Actions receive Context. A matched Action<T> still falls through to the base, which does
        // not recognise it, so it just advances to the next item.
        if (item is Func<T, IEnumerator>) {
            CurrentEnumerator = (item as Func<T, IEnumerator>)(Context);
            return true;
        }    
        else if (item is Action<T>) {
            (item as Action<T>)(Context);
        }
        return base.ExecuteItem(item);                
    }
}

public class TaskRunner<T, U> : TaskRunner<T>
{
    /// <summary>
    /// Set by Run(U); Func&lt;T,U,IEnumerator&gt; and Action&lt;T,U&gt; items receive it along with
    /// Context.
    /// </summary>
    public U Arg;

    public TaskRunner(T context, List<object> list) : base(context, list)
    {
    }
    
    public static Func<T, U, IEnumerator> Await (Func<T, U, IEnumerator> task)
    {
        return task;
    }

    public static Action<T, U> Call(Action<T, U> task)
    {
        return task;
    }

    protected override bool ExecuteItem(object item)
    {
        if (item is Func<T, U, IEnumerator>) {
            CurrentEnumerator = (item as Func<T, U, IEnumerator>)(Context, Arg);
            return true;
        }    
        else if (item is Action<T, U>) {
            (item as Action<T, U>)(Context, Arg);
        }
        return base.ExecuteItem(item);      
    }

    public IEnumerator Run(U arg)
    {
        // Reset happens inside Run() first, then the argument is stored for the steps to read.
        Run();
        Arg = arg;
        return this;
    }
}

}

// Stand-in for the RSG C-Sharp-Promise library (namespace RSG): Promise, Promise<T>, IPromise, IPromise<T>, PromiseState,
// with the Then / Catch / All / Resolve / Reject / CurState forms the code calls.
// The executor runs at once; handlers added to a settled promise run at once; an exception thrown by a handler
// rejects the promise that handler's call returned; a rejection may carry a null exception.
using System;
using System.Collections.Generic;
using System.Linq;

namespace RSG
{
    public enum PromiseState
    {
        Pending,
        Rejected,
        Resolved
    }

    public interface IPromise
    {
        IPromise Then(Action onResolved);
        IPromise Then(Func<IPromise> onResolved);
        IPromise<ConvertedT> Then<ConvertedT>(Func<IPromise<ConvertedT>> onResolved);
        IPromise Catch(Action<Exception> onRejected);
    }

    public interface IPromise<PromisedT>
    {
        IPromise Then(Action<PromisedT> onResolved);
        IPromise Then(Action<PromisedT> onResolved, Action<Exception> onRejected);
        IPromise<ConvertedT> Then<ConvertedT>(Func<PromisedT, IPromise<ConvertedT>> onResolved);
        IPromise<PromisedT> Catch(Action<Exception> onRejected);
    }

    /// <summary>The state and handler lists both promise kinds share.</summary>
    public abstract class PromiseBase<PromisedT>
    {
        private readonly List<Action<PromisedT>> _ResolveHandlers = new List<Action<PromisedT>>();
        private readonly List<Action<Exception>> _RejectHandlers = new List<Action<Exception>>();
        private PromisedT _Value;
        private Exception _Error;

        public PromiseState CurState { get; private set; }

        protected void Settle(PromiseState aState, PromisedT aValue, Exception aError)
        {
            // This stub throws InvalidOperationException on a second settle; the RSG library
            // throws its own PromiseStateException here, so a catch written for that type will not
            // match this stub.
            if (CurState != PromiseState.Pending)
                throw new InvalidOperationException("Attempt to settle a promise that is already " + CurState);
            CurState = aState;
            _Value = aValue;
            _Error = aError;
            Action<PromisedT>[] theResolveHandlers = _ResolveHandlers.ToArray();
            Action<Exception>[] theRejectHandlers = _RejectHandlers.ToArray();
            _ResolveHandlers.Clear();
            _RejectHandlers.Clear();
            if (aState == PromiseState.Resolved)
                foreach (Action<PromisedT> theHandler in theResolveHandlers) theHandler(aValue);
            else
                foreach (Action<Exception> theHandler in theRejectHandlers) theHandler(aError);
        }

        /// <summary>
        /// Runs aOnResolved or aOnRejected when this promise settles (at once if it has); an exception
        /// either throws rejects aResult.
        /// </summary>
        protected void AddHandlers<ResultT>(PromiseBase<ResultT> aResult, Action<PromisedT> aOnResolved, Action<Exception> aOnRejected)
        {
            Action<PromisedT> theResolve = v => Guard(aResult, () => aOnResolved(v));
            Action<Exception> theReject = e => Guard(aResult, () => aOnRejected(e));
            if (CurState == PromiseState.Resolved) theResolve(_Value);
            else if (CurState == PromiseState.Rejected) theReject(_Error);
            else
            {
                _ResolveHandlers.Add(theResolve);
                _RejectHandlers.Add(theReject);
            }
        }

        private static void Guard<ResultT>(PromiseBase<ResultT> aResult, Action aHandler)
        {
            try
            {
                aHandler();
            }
            catch (Exception e)
            {
                if (aResult.CurState == PromiseState.Pending) aResult.Settle(PromiseState.Rejected, default(ResultT), e);
            }
        }

        protected static void Run(Action<Exception> aReject, Action aExecutor)
        {
            try
            {
                aExecutor();
            }
            catch (Exception e)
            {
                aReject(e);
            }
        }
    }

    public class Promise : PromiseBase<object>, IPromise
    {
        public Promise() { }

        public Promise(Action<Action, Action<Exception>> resolver)
        {
            Run(Reject, () => resolver(Resolve, Reject));
        }

        public void Resolve() { Settle(PromiseState.Resolved, null, null); }

        public void Reject(Exception ex) { Settle(PromiseState.Rejected, null, ex); }

        public IPromise Then(Action onResolved)
        {
            Promise theResult = new Promise();
            AddHandlers(theResult, v => { onResolved(); theResult.Resolve(); }, theResult.Reject);
            return theResult;
        }

        public IPromise Then(Func<IPromise> onResolved)
        {
            Promise theResult = new Promise();
            AddHandlers(theResult, v => onResolved().Then(theResult.Resolve).Catch(theResult.Reject), theResult.Reject);
            return theResult;
        }

        public IPromise<ConvertedT> Then<ConvertedT>(Func<IPromise<ConvertedT>> onResolved)
        {
            Promise<ConvertedT> theResult = new Promise<ConvertedT>();
            AddHandlers(theResult, v => onResolved().Then(theResult.Resolve).Catch(theResult.Reject), theResult.Reject);
            return theResult;
        }

        /// <summary>The returned promise resolves once onRejected has handled a rejection.</summary>
        public IPromise Catch(Action<Exception> onRejected)
        {
            Promise theResult = new Promise();
            AddHandlers(theResult, v => theResult.Resolve(), e => { onRejected(e); theResult.Resolve(); });
            return theResult;
        }

        /// <summary>Resolves when every promise has resolved (at once for none); rejects with the first rejection.</summary>
        public static IPromise All(IEnumerable<IPromise> promises)
        {
            IPromise[] thePromises = promises.ToArray();
            Promise theResult = new Promise();
            int theRemaining = thePromises.Length;
            if (theRemaining == 0) theResult.Resolve();
            foreach (IPromise thePromise in thePromises)
            {
                thePromise
                    .Then(() => { if (--theRemaining == 0 && theResult.CurState == PromiseState.Pending) theResult.Resolve(); })
                    .Catch(e => { if (theResult.CurState == PromiseState.Pending) theResult.Reject(e); });
            }
            return theResult;
        }
    }

    public class Promise<PromisedT> : PromiseBase<PromisedT>, IPromise<PromisedT>
    {
        public Promise() { }

        public Promise(Action<Action<PromisedT>, Action<Exception>> resolver)
        {
            Run(Reject, () => resolver(Resolve, Reject));
        }

        public void Resolve(PromisedT value) { Settle(PromiseState.Resolved, value, null); }

        public void Reject(Exception ex) { Settle(PromiseState.Rejected, default(PromisedT), ex); }

        public IPromise Then(Action<PromisedT> onResolved)
        {
            Promise theResult = new Promise();
            AddHandlers(theResult, v => { onResolved(v); theResult.Resolve(); }, theResult.Reject);
            return theResult;
        }

        /// <summary>After onRejected has run, the returned promise is rejected with the same exception.</summary>
        public IPromise Then(Action<PromisedT> onResolved, Action<Exception> onRejected)
        {
            Promise theResult = new Promise();
            AddHandlers(theResult, v => { onResolved(v); theResult.Resolve(); }, e => { onRejected(e); theResult.Reject(e); });
            return theResult;
        }

        public IPromise<ConvertedT> Then<ConvertedT>(Func<PromisedT, IPromise<ConvertedT>> onResolved)
        {
            Promise<ConvertedT> theResult = new Promise<ConvertedT>();
            AddHandlers(theResult, v => onResolved(v).Then(theResult.Resolve).Catch(theResult.Reject), theResult.Reject);
            return theResult;
        }

        /// <summary>The returned promise resolves with the value, or with default once onRejected has handled a rejection.</summary>
        public IPromise<PromisedT> Catch(Action<Exception> onRejected)
        {
            Promise<PromisedT> theResult = new Promise<PromisedT>();
            AddHandlers(theResult, theResult.Resolve, e => { onRejected(e); theResult.Resolve(default(PromisedT)); });
            return theResult;
        }
    }
}

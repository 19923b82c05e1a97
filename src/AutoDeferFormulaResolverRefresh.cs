using System;
using System.Linq;
using NationalInstruments.Core;
using NationalInstruments.SourceModel;

namespace NationalInstruments.PatternBasedDigital.Model
{
    /// <summary>
    /// Suppresses the resolution of formulas that are being changed so that:
    /// 	- Formula owners don't see a change in the resolved value of their properties.
    /// 		- This preserves the undo and redo transaction order.
    /// 	- Formulas that depend on formulas being changed don't see a change in the resolved value.
    /// 		- Otherwise we'd be recursively sending add and remove change notifications.
    /// 
    /// Tests show that you get 2 change notifications when you add or remove an equation and a 
    /// third change notification if the formula was being referenced by another equation.
    /// 
    /// Usage: Inside of the using block, mutate the formulas directly.
    /// </summary>
    public sealed class AutoDeferFormulaResolverRefresh : IDisposable
    {
        /// <summary>
        /// The constructor sticks its arms into the guts of the formula manager to defer (freeze) the FormulaManager.
        /// The dispose puts the FormulaManager back to normal.
        /// </summary>
        public AutoDeferFormulaResolverRefresh()
        {
            // Each instance adds exactly one defer level to the shared resolver. Resolution stays
            // deferred until the matching Dispose removes it.
            FormulaManager.Resolver.IncrementDeferRefresh();
        }

        public void Dispose()
        {
            // Each call removes one level with no guard, so call Dispose once per instance.
            // Otherwise the count is no longer balanced.
            FormulaManager.Resolver.DecrementDeferRefresh();
        }
    }

    /// <summary>
    /// Combines BeginTransaction(), if the editor transaction manager is enabled, with AutoDeferFormulaResolverRefresh.
    /// In addition, subverts the asynchronous synchronization that occurs between:
    /// 	- The SourceModel assembly, which keeps the transaction open until Applying Changes in the model transaction scope has finished.
    /// 	- The Transactions assembly which stops cross-assembly synchronization callbacks until the model transaction scope has completed.
    /// 	.
    /// If you need to abort the transaction, mark a flag and don't call Commit().
    /// </summary>
    public sealed class BeginTransactionAndCommitWithAutoDeferFormulaResolverRefresh : IDisposable
    {
        /// <summary>
        /// The transactionRecruiter and activeTransaction are retained in the event that this object is used within
        /// the using scope delimited by its begin and end transaction calls. This occurs in Startup when you are doing editor setup.
        /// </summary>
        private readonly ITransactionRecruiter _transactionRecruiter;
        private readonly IActiveTransaction _activeTransaction;

        /// <summary>
        /// Optional. This is a local class defined identifier that would not clash with anything inside of a pattern file.
        /// </summary>
        private const string IncrementDeferPropertyName = @"IncrementDeferFormulaResolverRefresh";
        private const string DecrementDeferPropertyName = @"DecrementDeferFormulaResolverRefresh";

        /// <summary>
        /// Optional. This is different from the Commit() method of the IActiveTransaction object because it uses a local completed member variable 
        /// to make sure that we can only complete the transaction once, no matter what.
        /// </summary>
        private bool _completed;

        /// <summary>
        /// The constructor sticks its arms into the guts of the formula manager to defer (freeze) the FormulaManager.
        /// The dispose puts the FormulaManager back to normal.
        /// </summary>
        public BeginTransactionAndCommitWithAutoDeferFormulaResolverRefresh(Element modelElement, string description, TransactionPurpose transactionType)
        {
            // The defer level is taken even when there is no transaction manager.
            // CompleteTransactionIfNeeded removes it in both cases.
            FormulaManager.Resolver.IncrementDeferRefresh();

            // Without a transaction manager, _activeTransaction stays null. Completion then only
            // removes the defer level and commits nothing.
            if (modelElement.TransactionManager != null)
            {
                _transactionRecruiter = modelElement.TransactionRecruiter;
                _activeTransaction = modelElement.TransactionManager.BeginTransaction(description, transactionType);

                // This transaction item guarantees that all changes enlisted after it are valid if the Decrement comes earlier than the code that runs on the FormulaManager change event.
                _transactionRecruiter.EnlistNonPersistedEditorChange(IncrementDeferPropertyName, this, this,
                    static (o, reason) =>
                    {
                        // On redo (Apply) this re-adds the defer level that was held when the item
                        // was first enlisted, and Undo removes it. Other callback reasons are
                        // ignored.
                        switch (reason)
                        {
                            case TransactionItemCallbackReason.Apply:
                                FormulaManager.Resolver.IncrementDeferRefresh();
                                break;
                            case TransactionItemCallbackReason.Undo:
                                FormulaManager.Resolver.DecrementDeferRefresh();
                                break;
                        }
                    });
            }
        }

        /// <summary>
        /// Completes the transaction by restoring the FormulaManager to the normal state, maybe committing the active transaction, and disposing the active transaction.
        /// </summary>
        /// <param name="forCommit"></param>
        private void CompleteTransactionIfNeeded(bool forCommit)
        {
            // We need to make sure that we only do completion processing once. If you have sync code contention, you could get multiple dispose calls from multiple threads.
            // We need to prevent that from happening.
            if (!_completed)
            {
                // The flag is set before any other step, so a repeated or re-entrant Commit or
                // Dispose skips completion and never decrements twice.
                _completed = true;

                // We always do this as soon as we complete processing.
                FormulaManager.Resolver.DecrementDeferRefresh();

                // This is null when the element had no transaction manager, and then the decrement
                // above is the only completion step.
                if (_activeTransaction != null)
                {
                    // We always do this as we are beginning to commit or alternatively, before the transaction is disposed without being committed.
                    _transactionRecruiter.EnlistNonPersistedEditorChange(DecrementDeferPropertyName, this, this,
                        static (o, reason) =>
                        {
                            // This mirrors the begin item. Undo runs items in reverse, so this
                            // re-adds the level first and the begin item removes it last. The
                            // resolver stays deferred while the items in between are undone, and
                            // the net count is zero.
                            switch (reason)
                            {
                                case TransactionItemCallbackReason.Undo:
                                    FormulaManager.Resolver.IncrementDeferRefresh();
                                    break;
                                case TransactionItemCallbackReason.Apply:
                                    FormulaManager.Resolver.DecrementDeferRefresh();
                                    break;
                            }
                        });
        
                    // An optional performance improvement is to not commit the transaction if it only contains our dummy transaction items.
                    // A commit to the model will fire OnChange() events and a commit will also open the ConfigTransaction in the runtime environment, even if it takes no action.
                    if (forCommit)
                    {
                        // Commit only when something other than the two defer marker items was
                        // enlisted. Otherwise the transaction is disposed uncommitted, so no
                        // OnChange events fire.
                        if (_activeTransaction.Transactions.Any(static x => x.PropertyName != IncrementDeferPropertyName && x.PropertyName != DecrementDeferPropertyName))
                        {
                            _activeTransaction.Commit();
                        }
                    }

                    // If Undo/Redo helps you find a bug, it is here.
                    // 1. Changes can be enlisted after a transaction has been committed, undone, and disposed are here.
                    // 2. In addition, enlisting a change just before your commit can cause a confusing result. For example, if you enlist a change after modifying a property, and fail to
                    //	  commit, then the transaction is disposed and undone, the earlier enlisted change will be undone causing the undone state to be inconsistent. The
                    //	  enlistment takes a transaction item callback 2nd set of code that will play when Undoing the transaction and making it consistent. If your enlisted change
                    //	  was done after the last commit for a transaction scope, the transaction will be partially committed, undone, and disposed and partially undone
                    //	  resulting in an inconsistent undo that never gets committed.
                    _activeTransaction.Dispose();
                }
            }
        }

        /// <summary>
        /// Has no effect after Dispose or after an earlier Commit, because _completed is already
        /// set.
        /// </summary>
        public void Commit()
        {
            CompleteTransactionIfNeeded(true);
        }

        /// <summary>
        /// Without a prior Commit, this disposes the transaction uncommitted. After Commit it does
        /// nothing.
        /// </summary>
        public void Dispose()
        {
            CompleteTransactionIfNeeded(false);
        }
    }
}

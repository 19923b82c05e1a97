// Stand-in for the host editor's document framework (NationalInstruments.SourceModel): transactions that record the changes made while they are open
// and report them when committed (no undo/redo: every edit has already changed its state when it enlists).
using System;
using System.Collections.Generic;

namespace NationalInstruments.SourceModel
{
    /// <summary>
    /// An open transaction.
    /// </summary>
    public interface IActiveTransaction : IDisposable
    {
        /// <summary>
        /// Gets the changes recorded so far.
        /// </summary>
        IEnumerable<TransactionItem> Transactions { get; }

        /// <summary>
        /// Commits the recorded changes.
        /// </summary>
        void Commit();

        /// <summary>
        /// Commits the recorded changes without an undo step.
        /// </summary>
        void CommitAndDiscardUnsafely();
    }

    /// <summary>
    /// Data of <see cref="TransactionManager.TransactionStateChanged"/>.
    /// </summary>
    public class TransactionEventArgs : EventArgs
    {
        public TransactionEventArgs(IEnumerable<TransactionItem> transactions, TransactionChangeReason reason)
        {
            Transactions = transactions;
            Reason = reason;
        }

        /// <summary>
        /// Gets the changes.
        /// </summary>
        public IEnumerable<TransactionItem> Transactions { get; }

        /// <summary>
        /// Gets why they are reported.
        /// </summary>
        public TransactionChangeReason Reason { get; }
    }

    /// <summary>
    /// Opens transactions on a document and reports their changes when the outermost one is committed.
    /// </summary>
    public class TransactionManager
    {
        private readonly List<ActiveTransaction> _open = new List<ActiveTransaction>();

        /// <summary>
        /// Raised when a transaction's changes are committed.
        /// </summary>
        public event EventHandler<TransactionEventArgs> TransactionStateChanged;

        /// <summary>
        /// Gets or sets whether edits may happen outside the user's transactions.
        /// </summary>
        public bool BackgroundEditsAllowed { get; set; } = true;

        /// <summary>
        /// Opens a transaction; changes are recorded in the innermost open one.
        /// </summary>
        public IActiveTransaction BeginTransaction(string name, TransactionPurpose purpose)
        {
            var transaction = new ActiveTransaction(this);
            _open.Add(transaction);
            return transaction;
        }

        /// <summary>
        /// Runs <paramref name="action"/> in a transaction that is committed without an undo step.
        /// </summary>
        public void TransactTopLevelAndDiscard(string name, Action action)
        {
            using (var transaction = BeginTransaction(name, TransactionPurpose.NonUser))
            {
                action();
                transaction.CommitAndDiscardUnsafely();
            }
        }

        /// <summary>
        /// Records a change in the innermost open transaction; without one nothing is recorded.
        /// </summary>
        public void Record(TransactionItem item)
        {
            if (_open.Count > 0)
            {
                _open[_open.Count - 1].Items.Add(item);
            }
        }

        private void Commit(ActiveTransaction transaction)
        {
            int index = _open.IndexOf(transaction);
            if (index > 0)
            {
                _open[index - 1].Items.AddRange(transaction.Items);
            }
            else if (index == 0)
            {
                TransactionStateChanged?.Invoke(this, new TransactionEventArgs(transaction.Items.ToArray(), TransactionChangeReason.Transaction));
            }

            transaction.Items.Clear();
        }

        private void Close(ActiveTransaction transaction)
        {
            _open.Remove(transaction);
        }

        private sealed class ActiveTransaction : IActiveTransaction
        {
            private readonly TransactionManager _manager;

            public ActiveTransaction(TransactionManager manager)
            {
                _manager = manager;
            }

            public List<TransactionItem> Items { get; } = new List<TransactionItem>();

            public IEnumerable<TransactionItem> Transactions => Items;

            public void Commit() => _manager.Commit(this);

            public void CommitAndDiscardUnsafely() => _manager.Commit(this);

            public void Dispose() => _manager.Close(this);
        }
    }
}

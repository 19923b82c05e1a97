// Stand-in for the host editor's document framework (NationalInstruments.SourceModel): the enums of the transaction system.
namespace NationalInstruments.SourceModel
{
    /// <summary>
    /// Why a transaction is made.
    /// </summary>
    public enum TransactionPurpose
    {
        User,
        NonUser,
    }

    /// <summary>
    /// Why an enlisted change's callback is called.
    /// </summary>
    public enum TransactionItemCallbackReason
    {
        Apply,
        Undo,
        Redo,
        Undone,
        Redone,
        UndoLastChange,
        RedoLastChange,
    }

    /// <summary>
    /// Why a transaction manager reports changes.
    /// </summary>
    public enum TransactionChangeReason
    {
        Transaction,
        Undo,
        Redo,
    }

    /// <summary>
    /// How a component's owner changed.
    /// </summary>
    public enum OwnerComponentChangeType
    {
        Add,
        Remove,
    }
}
